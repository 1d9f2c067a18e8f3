/*
 * Chooses the transformer for a source and destination context pair. FileSource to PostgreSQL gets
 * a FileToPostgreSqlTransformer, and PostgreSql to FileSystem gets a PostgreSqlToFileTransformer.
 */
using GalleVan.Common.DataMigration.Contracts.Destination.Context;
using GalleVan.Common.DataMigration.Contracts.Source.Context;
using GalleVan.Common.DataMigration.Contracts.Transformer;

namespace GalleVan.Common.DataMigration.Implementation.Transformer
{
   public class TransformerFactory
   {
      public static TransformerBase Create(SourceContext sourceContext, DestinationContext destinationContext)
      {
         if (sourceContext.SourceType == Contracts.Common.MigrationSourceType.FileSource
             && destinationContext.DestinationType == Contracts.Common.MigrationDestinationType.PostgreSQL)
         {
            return new FileToPostgreSqlTransformer(sourceContext, destinationContext);
         }

         if (sourceContext.SourceType == Contracts.Common.MigrationSourceType.PostgreSql
             && destinationContext.DestinationType == Contracts.Common.MigrationDestinationType.FileSystem)
         {
            return new PostgreSqlToFileTransformer(sourceContext, destinationContext);
         }


         // Every other pair, such as a file source with a FileSystem destination, gets null, so
         // callers must check the result before calling Transform.
         return null;
      }
   }
}
