/*
 * Runs a project migration item by item and reports progress through events. It first checks the
 * source-to-destination type mapping and that both contexts are project contexts. It then gathers
 * the items to migrate and passes each one to a single migrator in turn. Start is raised with the
 * item count, InProgress after each success, Error after each failure, and Complete at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context;
using GalleVan.Common.DataMigration.Contracts.MigrationManager;
using GalleVan.Common.DataMigration.Contracts.Source.Context;
using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;
using GalleVan.Common.DataMigration.Implementation.Migrator;
using log4net;

namespace GalleVan.Common.DataMigration.Implementation.MigrationManager
{
    public class MigrationManager : IMigrationManager
    {
        /// <summary>
        /// Reference to the logger.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <inheritdoc/>
        public bool CanMigrate(SourceContext sourceContext, DestinationContext destinationContext)
        {
            // Only the source and destination types are compared here, so the contexts' other
            // contents play no part in the check.
            return MigrationSourceToDestinationMappingManager.CanMigrate(sourceContext.SourceType, destinationContext.DestinationType);
        }

        /// <inheritdoc/>
        public List<IMigrationResult> Migrate(SourceContext sourceContext, DestinationContext destinationContext)
        {
            var migrationResult = new List<IMigrationResult>();

            // A rejected pair returns an empty list without raising any event, the same as a run
            // with nothing to migrate.
            if (!CanMigrate(sourceContext, destinationContext) ||
                !(sourceContext is ProjectSourceContext projectSourceContext) ||
                !(destinationContext is ProjectDestinationContext projectDestinationContext))
            {
                return migrationResult;
            }

            var toBeMigratedItems = projectSourceContext.GetAllToBeMigratedItems();

            if (!toBeMigratedItems.Any())
            {
                return migrationResult;
            }

            // With three items to migrate, Start receives 3 even if some of them later fail.
            Start?.Invoke(toBeMigratedItems.Count);

            // One migrator serves every item and is disposed before Complete is raised.
            using (Migrator.Migrator migrator = new Migrator.Migrator(projectSourceContext, projectDestinationContext))
            {
                foreach (var item in toBeMigratedItems)
                {
                    // A failed item is logged and reported through Error but is not added to the
                    // results, and the loop moves on. With 3 items and 1 failure, the returned
                    // list holds 2 results.
                    try
                    {
                        IMigrationResult result = migrator.Migrate(item);
                        migrationResult.Add(result);
                        InProgress?.Invoke(result);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(string.Format(Properties.Resources.FailedToMigrateItem, item.ItemLocator, item.MigrationType), ex);
                        Error?.Invoke(ex);
                    }
                }
            }

            Complete?.Invoke();
            return migrationResult;
        }

        /// <inheritdoc/>
        public event Action<int> Start;

        /// <inheritdoc/>
        public event Action<IMigrationResult> InProgress;

        /// <inheritdoc/>
        public event Action<Exception> Error;

        /// <inheritdoc/>
        public event Action Complete;
    }
}
