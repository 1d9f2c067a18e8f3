/*
 * Picks the concrete project extractor for a migration source by its SourceType. File sources get
 * a FileProjectExtractor and PostgreSql sources get a PostgreSqlProjectExtractor, and each is
 * built around the same source object.
 */
using System;
using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Source;
using GalleVan.Common.DataMigration.Contracts.Source.Extractors;
using GalleVan.Common.DataMigration.Implementation.Source.Extractors.FileExtractor;
using GalleVan.Common.DataMigration.Implementation.Source.Extractors.PostgreSqlExtractor;

namespace GalleVan.Common.DataMigration.Implementation.Source.Extractors
{
    public class ProjectExtractorFactory
    {
        public static ExtractorBase Create(IProjectMigrationSource migrationSource)
        {
            switch (migrationSource.SourceType)
            {
                case MigrationSourceType.FileSource:
                    return new FileProjectExtractor(migrationSource);
                case MigrationSourceType.PostgreSql:
                    return new PostgreSqlProjectExtractor(migrationSource);
                default:
                    // Any other SourceType value fails here with an ArgumentOutOfRangeException
                    // that carries no parameter name or message.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
