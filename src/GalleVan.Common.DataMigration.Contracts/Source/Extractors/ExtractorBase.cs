using System;
using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Source.Extractors
{
    /// <summary>
    /// Reads items from a migration source.
    /// </summary>
    public abstract class ExtractorBase : IDisposable
    {
        /// <summary>
        /// Creates an extractor for the specified source.
        /// </summary>
        /// <param name="migrationSource">Migration source.</param>
        protected ExtractorBase(IMigrationSource migrationSource)
        {
            MigrationSource = migrationSource;
        }

        /// <summary>
        /// Gets the migration source.
        /// </summary>
        protected IMigrationSource MigrationSource { get; }

        /// <summary>
        /// Extracts the specified item, or returns null and records the errors.
        /// </summary>
        /// <param name="input">Item to extract.</param>
        /// <param name="migrationResult">Result of the item's migration.</param>
        public abstract IMigrationData Extract(MigrationInputItem input, IMigrationResult migrationResult);

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources of the extractor.
        /// </summary>
        /// <param name="disposing">True to release managed resources.</param>
        protected abstract void Dispose(bool disposing);
    }
}
