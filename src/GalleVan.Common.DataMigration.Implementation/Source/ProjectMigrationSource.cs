/*
 * Wraps a ProjectSourceContext as an IProjectMigrationSource, and every property reads through to
 * that one context, so nothing is copied at construction.
 */
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Source;
using GalleVan.Common.DataMigration.Contracts.Source.Context;
using GalleVan.Common.DataMigration.Contracts.Source.Context.Project;

namespace GalleVan.Common.DataMigration.Implementation.Source
{
    public class ProjectMigrationSource : IProjectMigrationSource
    {
        /// <summary>
        /// The context is stored without a null check, so a null context surfaces later as a
        /// NullReferenceException on the first property read.
        /// </summary>
        public ProjectMigrationSource(ProjectSourceContext sourceContext)
        {
            ProjectSourceContext = sourceContext;
        }
        public MigrationType MigrationType => ProjectSourceContext.MigrationType;
        public SourceContext SourceContext => ProjectSourceContext;
        public ProjectSourceContext ProjectSourceContext { get;}
        public string ProjectName => ProjectSourceContext.ProjectName;
        /// <summary>
        /// SourceContext is the same object as ProjectSourceContext, so this reads the project
        /// context's own SourceType.
        /// </summary>
        public MigrationSourceType SourceType => SourceContext.SourceType;
    }
}
