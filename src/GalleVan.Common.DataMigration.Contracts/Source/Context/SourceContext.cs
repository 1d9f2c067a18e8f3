using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Source.Context
{
    /// <summary>
    /// Where the migrated items come from.
    /// </summary>
    public abstract class SourceContext
    {
        /// <summary>
        /// Gets the kind of the source.
        /// </summary>
        public abstract MigrationSourceType SourceType { get; }
    }
}
