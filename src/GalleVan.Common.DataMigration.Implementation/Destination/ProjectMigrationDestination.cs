/*
 * Wraps a project destination context so migration code can read its destination type, context and
 * project name through the IProjectMigrationDestination contract. Type and context are read from
 * the wrapped object on each access, while the project name is copied once at construction.
 */
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination;
using GalleVan.Common.DataMigration.Contracts.Destination.Context;
using GalleVan.Common.DataMigration.Contracts.Destination.Context.Project;

namespace GalleVan.Common.DataMigration.Implementation.Destination
{
    public class ProjectMigrationDestination: IProjectMigrationDestination
    {
        public ProjectMigrationDestination(ProjectDestinationContext destinationContext)
        {
            ProjectDestinationContext = destinationContext;
            // ProjectName has a private setter and is set only here, so reassigning the context's
            // ProjectName after construction is not seen through this property.
            ProjectName = ProjectDestinationContext.ProjectName;
        }

        /// <inheritdoc/>
        public MigrationDestinationType DestinationType => ProjectDestinationContext.DestinationType;

        /// <inheritdoc/>
        public DestinationContext DestinationContext => ProjectDestinationContext;

        /// <inheritdoc cref="IMigrationDestination" />
        public ProjectDestinationContext ProjectDestinationContext { get; }
        
        /// <inheritdoc/>
        public MigrationType MigrationType => MigrationType.Project;

        /// <summary>
        /// Name of the destination project.
        /// </summary>
        public string ProjectName {  get; private set; }
    }
}
