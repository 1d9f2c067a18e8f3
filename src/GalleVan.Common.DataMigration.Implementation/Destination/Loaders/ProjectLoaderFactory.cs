using System;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination;
using GalleVan.Common.DataMigration.Contracts.Destination.Loaders;
using GalleVan.Common.DataMigration.Implementation.Destination.Loaders.FileLoader;
using GalleVan.Common.DataMigration.Implementation.Destination.Loaders.PostgreSqlLoader;

namespace GalleVan.Common.DataMigration.Implementation.Destination.Loaders
{
    /// <summary>
    /// Factory class for creating project Loader objects.
    /// </summary>
    public class ProjectLoaderFactory
    {
        /// <summary>
        /// Creates a project Loader object.
        /// </summary>
        /// <param name="migrationDestination">Migration destination information.</param>
        /// <returns>Loader base instance.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Exception if type not available.</exception>
        public static LoaderBase Create(IProjectMigrationDestination migrationDestination)
        {
            // Only FileSystem and PostgreSQL destinations have a loader; any other DestinationType
            // throws ArgumentOutOfRangeException with no parameter name or message.
            switch (migrationDestination.DestinationType)
            {
                case MigrationDestinationType.FileSystem:
                    // Each loader is given the same destination object whose type selected it.
                    return new FileProjectLoader(migrationDestination);

                case MigrationDestinationType.PostgreSQL:
                    return new PostgreSqlProjectLoader(migrationDestination);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
