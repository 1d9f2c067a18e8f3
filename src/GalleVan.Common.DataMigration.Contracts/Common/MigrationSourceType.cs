namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Kind of a migration source.
    /// </summary>
    public enum MigrationSourceType
    {
        /// <summary>
        /// FileProjectSourceContext reports FileSource; PostgreSqlProjectSourceContext reports
        /// PostgreSql.
        /// </summary>
        FileSource,
        PostgreSql
    }
}
