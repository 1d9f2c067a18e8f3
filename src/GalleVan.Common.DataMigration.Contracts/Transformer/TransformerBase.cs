using GalleVan.Common.DataMigration.Contracts.Common;
using GalleVan.Common.DataMigration.Contracts.Destination.Context;
using GalleVan.Common.DataMigration.Contracts.Source.Context;

namespace GalleVan.Common.DataMigration.Contracts.Transformer
{
    /// <summary>
    /// Turns extracted data into the form that the destination loads.
    /// </summary>
    public abstract class TransformerBase
    {
        /// <summary>
        /// Creates a transformer between the specified source and destination.
        /// </summary>
        /// <param name="sourceContext">Source context.</param>
        /// <param name="destinationContext">Destination context.</param>
        protected TransformerBase(SourceContext sourceContext, DestinationContext destinationContext)
        {
            // Both contexts are stored as given, without a null check. They can't be replaced
            // later, since the properties have no setters.
            SourceContext = sourceContext;
            DestinationContext = destinationContext;
        }

        /// <summary>
        /// Gets the source context.
        /// </summary>
        protected SourceContext SourceContext { get; }

        /// <summary>
        /// Gets the destination context.
        /// </summary>
        protected DestinationContext DestinationContext { get; }

        /// <summary>
        /// Transforms the specified data, or returns null when it can't.
        /// </summary>
        /// <param name="migrationData">Extracted data.</param>
        public abstract IMigrationData Transform(IMigrationData migrationData);
    }
}
