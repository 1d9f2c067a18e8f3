using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Migrator
{
    /// <summary>
    /// Migrates one item through extractor, transformer and loader.
    /// </summary>
    public interface IMigrator
    {
        /// <summary>
        /// Migrates the specified item.
        /// </summary>
        /// <param name="input">Item to migrate.</param>
        IMigrationResult Migrate(MigrationInputItem input);
    }
}
