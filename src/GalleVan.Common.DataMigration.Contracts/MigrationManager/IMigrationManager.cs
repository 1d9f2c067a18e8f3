using System;
using System.Collections.Generic;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context;
using GalleVan.Common.DataMigration.Contracts.Source.Context;

namespace GalleVan.Common.DataMigration.Contracts.MigrationManager
{
    /// <summary>
    /// Migrates the items of a source to a destination.
    /// </summary>
    public interface IMigrationManager
    {
        /// <summary>
        /// Tells if items can be migrated from the source to the destination.
        /// </summary>
        bool CanMigrate(SourceContext sourceContext, DestinationContext destinationContext);

        /// <summary>
        /// Migrates every item of the source context to the destination.
        /// </summary>
        List<IMigrationResult> Migrate(SourceContext sourceContext, DestinationContext destinationContext);

        /// <summary>
        /// Raised before the first item with the number of items.
        /// </summary>
        event Action<int> Start;

        /// <summary>
        /// Raised after each migrated item with its result.
        /// </summary>
        event Action<IMigrationResult> InProgress;

        /// <summary>
        /// Raised when the migration of an item throws.
        /// </summary>
        event Action<Exception> Error;

        /// <summary>
        /// Raised after the last item.
        /// </summary>
        event Action Complete;
    }
}
