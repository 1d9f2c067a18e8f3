using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Source.Context.Project
{
    /// <summary>
    /// A file project (folders, files and .3qexport packages) as migration source.
    /// </summary>
    public class FileProjectSourceContext : ProjectSourceContext
    {
        /// <inheritdoc/>
        public override MigrationSourceType SourceType => MigrationSourceType.FileSource;
    }
}
