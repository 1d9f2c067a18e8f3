using System.Collections.Generic;
using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Source.Context.Project
{
    /// <summary>
    /// A project as migration source, with the items to be migrated from it.
    /// </summary>
    public abstract class ProjectSourceContext : SourceContext
    {
        private readonly List<MigrationInputItem> _toBeMigratedItems = new List<MigrationInputItem>();

        /// <summary>
        /// Gets or sets the name of the source project.
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// Gets or sets the kind of the migration.
        /// </summary>
        public MigrationType MigrationType { get; set; } = MigrationType.Project;

        /// <summary>
        /// Gets or sets whether a quantitation result is migrated together with its methods and samples.
        /// </summary>
        public bool MigrateQuantitationResultOnly { get; set; }

        /// <summary>
        /// Adds an item to be migrated.
        /// </summary>
        /// <param name="item">The item.</param>
        public void AddToBeMigratedItem(MigrationInputItem item)
        {
            _toBeMigratedItems.Add(item);
        }

        /// <summary>
        /// Gets the items to be migrated, in the order they were added.
        /// </summary>
        public List<MigrationInputItem> GetAllToBeMigratedItems()
        {
            return new List<MigrationInputItem>(_toBeMigratedItems);
        }
    }
}
