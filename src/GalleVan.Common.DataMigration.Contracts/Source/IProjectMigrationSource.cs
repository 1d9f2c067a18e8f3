using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;

namespace GalleVan.Common.DataMigration.Contracts.Source
{
    /// <summary>
    /// A project as migration source.
    /// </summary>
    public interface IProjectMigrationSource : IMigrationSource
    {
        /// <summary>
        /// Gets the project source context.
        /// </summary>
        ProjectSourceContext ProjectSourceContext { get; }

        /// <summary>
        /// Gets the name of the source project.
        /// </summary>
        string ProjectName { get; }
    }
}
