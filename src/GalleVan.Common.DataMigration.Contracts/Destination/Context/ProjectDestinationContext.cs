namespace GalleVan.Common.DataMigration.Contracts.Destination.Context
{
    /// <summary>
    /// A project as migration destination.
    /// </summary>
    public abstract class ProjectDestinationContext : DestinationContext
    {
        /// <summary>
        /// Gets or sets the name of the destination project.
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// Gets or sets whether a quantitation result is migrated together with its methods and samples.
        /// </summary>
        public bool MigrateQuantitationResultOnly { get; set; }
    }
}
