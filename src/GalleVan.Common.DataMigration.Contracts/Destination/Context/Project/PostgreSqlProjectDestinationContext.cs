using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Destination.Context.Project
{
    /// <summary>
    /// A PostgreSQL project as migration destination.
    /// </summary>
    public class PostgreSqlProjectDestinationContext : ProjectDestinationContext
    {
        /// <inheritdoc/>
        public override MigrationDestinationType DestinationType => MigrationDestinationType.PostgreSQL;
    }
}
