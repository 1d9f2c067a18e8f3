using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Source.Context.Project
{
    /// <summary>
    /// A PostgreSQL project as migration source.
    /// </summary>
    public class PostgreSqlProjectSourceContext : ProjectSourceContext
    {
        /// <inheritdoc/>
        public override MigrationSourceType SourceType => MigrationSourceType.PostgreSql;
    }
}
