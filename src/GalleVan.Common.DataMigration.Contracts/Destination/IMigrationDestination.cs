using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context;

namespace GalleVan.Common.DataMigration.Contracts.Destination
{
    /// <summary>
    /// A migration destination.
    /// </summary>
    public interface IMigrationDestination
    {
        /// <summary>
        /// Gets the kind of the destination.
        /// </summary>
        MigrationDestinationType DestinationType { get; }

        /// <summary>
        /// Gets the destination context.
        /// </summary>
        DestinationContext DestinationContext { get; }

        /// <summary>
        /// Gets the kind of the migration.
        /// </summary>
        MigrationType MigrationType { get; }
    }
}
