/*
 * Runs one migration item through three stages: extract from the source, transform, then load into
 * the destination. The constructor builds the extractor from the source context, the transformer
 * from both contexts and the loader from the destination context, and each stage is kept in a
 * field for later calls. Migrate passes a shared result object to the extractor and the loader so
 * both can record outcomes. It stops early when a stage yields null. Dispose releases the
 * extractor and loader.
 */
using System;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context;
using GalleVan.Common.DataMigration.Contracts.Destination.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Destination.Loaders;
using GalleVan.Common.DataMigration.Contracts.Migrator;
using GalleVan.Common.DataMigration.Contracts.Source.Context;
using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;
using GalleVan.Common.DataMigration.Contracts.Source.Extractors;
using GalleVan.Common.DataMigration.Contracts.Transformer;
using GalleVan.Common.DataMigration.Implementation.Destination;
using GalleVan.Common.DataMigration.Implementation.Destination.Loaders;
using GalleVan.Common.DataMigration.Implementation.Source;
using GalleVan.Common.DataMigration.Implementation.Source.Extractors;
using GalleVan.Common.DataMigration.Implementation.Transformer;

namespace GalleVan.Common.DataMigration.Implementation.Migrator
{
    /// <summary>
    /// Migrator. It uses extractor, transformer, and loader to do migration.
    /// </summary>
    public class Migrator : IMigrator, IDisposable
    {
        /// <summary>
        /// Stage objects created once in the constructor and reused by every Migrate call.
        /// </summary>
        private ExtractorBase _extractor;
        private TransformerBase _transformer;
        private LoaderBase _loader;

        // To detect redundant calls
        private bool _disposed;

        public Migrator(ProjectSourceContext sourceContext, ProjectDestinationContext destinationContext)
        {
            CreateExtractor(sourceContext);

            // Extractor creation sits outside the try, since if it throws there is nothing yet to
            // release; only later failures need cleanup.
            try
            {
                CreateTransformer(sourceContext, destinationContext);

                CreateLoader(destinationContext);
            }
            catch
            {
                // Releases the extractor already built when transformer or loader creation fails,
                // then rethrows the original exception with its stack intact.
                Dispose();
                throw;
            }

            // Passes the source context's quantitation-only setting on to the destination context,
            // so both sides share the same setting.
            destinationContext.MigrateQuantitationResultOnly = sourceContext.MigrateQuantitationResultOnly;
        }

        /// <summary>
        /// Migrate source project to destination project.
        /// </summary>
        /// <param name="input">The source project</param>
        public IMigrationResult Migrate(MigrationInputItem input)
        {
            // Created before extraction so the extractor can record into it; it is returned on
            // every path, including early exits.
            var result = new MigrationResult(input.ItemLocator);

            var sourceData = Extract(input, result);

            // A null from extraction ends the run: nothing is transformed or loaded, and the
            // result holds whatever the extractor recorded.
            if (sourceData == null)
            {
                return result;
            }

            var destinationData = Transform(sourceData);

            // A null from the transformer likewise skips loading and returns the result unchanged.
            if (destinationData == null)
            {
                return result;
            }

            // The loader writes its outcome into the same result object that the extractor used.
            Load(destinationData, result);

            return result;
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // Guard flag makes repeated Dispose calls harmless; a second call returns at once.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Null-conditional calls cover a constructor failure that left the loader unset.
                _extractor?.Dispose();

                _loader?.Dispose();

                // Clearing the fields drops the references to the released stages once they are
                // disposed.
                _extractor = null;

                _loader = null;
            }

            _disposed = true;
        }

        private void CreateExtractor(ProjectSourceContext sourceContext)
        {
            var migrationSource = new ProjectMigrationSource(sourceContext);

            _extractor = ProjectExtractorFactory.Create(migrationSource);
        }

        private void CreateTransformer(SourceContext sourceContext, DestinationContext destinationContext)
        {
            _transformer = TransformerFactory.Create(sourceContext, destinationContext);
        }

        private void CreateLoader(ProjectDestinationContext destinationContext)
        {
            var projectDestination = new ProjectMigrationDestination(destinationContext);

            _loader = ProjectLoaderFactory.Create(projectDestination);
        }

        private IMigrationData Extract(MigrationInputItem input, IMigrationResult migrationResult)
        {
            return _extractor.Extract(input, migrationResult);
        }

        private IMigrationData Transform(IMigrationData sourceData)
        {
            return _transformer.Transform(sourceData);
        }

        private void Load(IMigrationData destinationData, IMigrationResult migrationResult)
        {
            _loader.Load(destinationData, migrationResult);
        }
    }
}
