using System;
using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Destination.Loaders
{
    /// <summary>
    /// Writes items to a migration destination.
    /// </summary>
    public abstract class LoaderBase : IDisposable
    {
        /// <summary>
        /// Creates a loader for the specified destination.
        /// </summary>
        /// <param name="destination">Migration destination.</param>
        protected LoaderBase(IMigrationDestination destination)
        {
            Destination = destination;
        }

        /// <summary>
        /// Gets the migration destination.
        /// </summary>
        protected IMigrationDestination Destination { get; }

        /// <summary>
        /// Loads the specified data to the destination and records the outcome.
        /// </summary>
        /// <param name="destinationData">Data to load.</param>
        /// <param name="migrationResult">Result of the item's migration.</param>
        public abstract void Load(IMigrationData destinationData, IMigrationResult migrationResult);

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources of the loader.
        /// </summary>
        /// <param name="disposing">True to release managed resources.</param>
        protected abstract void Dispose(bool disposing);
    }
}
