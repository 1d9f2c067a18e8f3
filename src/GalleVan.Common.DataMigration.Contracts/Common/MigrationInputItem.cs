namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// One item to be migrated: its kind and where to find it in the source.
    /// </summary>
    public class MigrationInputItem
    {
        /// <summary>
        /// Creates an input item.
        /// </summary>
        /// <param name="migrationType">Kind of the item.</param>
        /// <param name="itemLocator">File path for a file source, item name for a database source.</param>
        public MigrationInputItem(MigrationType migrationType, string itemLocator)
        {
            MigrationType = migrationType;
            ItemLocator = itemLocator;
        }

        /// <summary>
        /// Gets the kind of the item.
        /// </summary>
        public MigrationType MigrationType { get; }

        /// <summary>
        /// Gets the locator of the item.
        /// </summary>
        public string ItemLocator { get; }
    }
}
