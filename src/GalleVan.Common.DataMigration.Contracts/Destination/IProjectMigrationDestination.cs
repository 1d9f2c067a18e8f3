using GalleVan.Common.DataMigration.Contracts.Destination.Context;

namespace GalleVan.Common.DataMigration.Contracts.Destination
{
    /// <summary>
    /// A project as migration destination.
    /// </summary>
    public interface IProjectMigrationDestination : IMigrationDestination
    {
        /// <summary>
        /// Gets the project destination context.
        /// </summary>
        ProjectDestinationContext ProjectDestinationContext { get; }

        /// <summary>
        /// Gets the name of the destination project.
        /// </summary>
        string ProjectName { get; }
    }
}
