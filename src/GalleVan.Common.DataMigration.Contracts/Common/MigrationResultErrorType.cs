namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Types of the migration errors.
    /// </summary>
    public static class MigrationResultErrorType
    {
        public const string IllegalSource = "IllegalSource";
        public const string ExtractFailed = "ExtractFailed";
        public const string LoadFailed = "LoadFailed";
    }
}
