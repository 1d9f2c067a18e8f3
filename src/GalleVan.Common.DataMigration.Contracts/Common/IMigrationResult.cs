using System;
using System.Collections.Generic;

namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Outcome of the migration of one item.
    /// </summary>
    public interface IMigrationResult
    {
        /// <summary>
        /// Gets the locator of the migrated item.
        /// </summary>
        string ItemLocator { get; }

        /// <summary>
        /// Gets or sets whether the item was migrated.
        /// </summary>
        bool IsMigrated { get; set; }

        /// <summary>
        /// Gets or sets the name the item got in the destination.
        /// </summary>
        string ActualMigrationItemName { get; set; }

        /// <summary>
        /// Gets the errors as (catalog, error type, message).
        /// </summary>
        List<Tuple<string, string, string>> Errors { get; }

        /// <summary>
        /// Tells if any error was recorded.
        /// </summary>
        bool HasErrors { get; }
    }
}
