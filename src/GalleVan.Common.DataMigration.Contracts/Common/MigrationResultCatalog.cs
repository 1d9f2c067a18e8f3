/*
 * String constants naming the item kinds, from LC methods to samples, used as catalog keys for
 * migration errors.
 */
namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Catalogs of the migration errors.
    /// </summary>
    public static class MigrationResultCatalog
    {
        public const string LcMethod = "LcMethod";
        public const string MsMethod = "MsMethod";
        public const string QuantitationMethod = "QuantitationMethod";
        public const string QuantitationResult = "QuantitationResult";
        public const string BatchTemplate = "BatchTemplate";
        public const string RunBatch = "RunBatch";
        public const string TuneBatch = "TuneBatch";
        public const string Sample = "Sample";
    }
}
