using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Source.Context;

namespace GalleVan.Common.DataMigration.Contracts.Source
{
    /// <summary>
    /// A migration source.
    /// </summary>
    public interface IMigrationSource
    {
        /// <summary>
        /// Gets the kind of the migration.
        /// </summary>
        MigrationType MigrationType { get; }

        /// <summary>
        /// Gets the source context.
        /// </summary>
        SourceContext SourceContext { get; }

        /// <summary>
        /// Gets the kind of the source.
        /// </summary>
        MigrationSourceType SourceType { get; }
    }
}
