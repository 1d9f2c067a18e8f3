namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Kind of a migration destination.
    /// </summary>
    public enum MigrationDestinationType
    {
        /// <summary>
        /// Returned by FileProjectDestinationContext; PostgreSQL by
        /// PostgreSqlProjectDestinationContext.
        /// </summary>
        FileSystem,
        PostgreSQL
    }
}
