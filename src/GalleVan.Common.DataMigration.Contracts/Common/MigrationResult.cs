using System;
using System.Collections.Generic;

namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Default implementation of <see cref="IMigrationResult" />.
    /// </summary>
    public class MigrationResult : IMigrationResult
    {
        /// <summary>
        /// Creates a result for the item with the specified locator.
        /// </summary>
        /// <param name="itemLocator">Item locator.</param>
        public MigrationResult(string itemLocator)
        {
            // The locator is fixed here. IsMigrated starts false until a loader sets it, and
            // Errors starts empty, so HasErrors is false.
            ItemLocator = itemLocator;
        }

        /// <inheritdoc/>
        public string ItemLocator { get; }

        /// <inheritdoc/>
        public bool IsMigrated { get; set; }

        /// <inheritdoc/>
        public string ActualMigrationItemName { get; set; }

        /// <inheritdoc/>
        public List<Tuple<string, string, string>> Errors { get; } = new List<Tuple<string, string, string>>();

        /// <inheritdoc/>
        public bool HasErrors => Errors.Count > 0;
    }
}
