using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Destination.Context
{
    /// <summary>
    /// Where the migrated items go.
    /// </summary>
    public abstract class DestinationContext
    {
        /// <summary>
        /// Gets the kind of the destination.
        /// </summary>
        public abstract MigrationDestinationType DestinationType { get; }
    }
}
