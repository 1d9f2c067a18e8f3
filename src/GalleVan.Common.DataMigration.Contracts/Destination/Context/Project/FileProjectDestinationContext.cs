using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Contracts.Destination.Context.Project
{
    /// <summary>
    /// A folder as migration destination, written as a file project or as .3qexport packages.
    /// </summary>
    public class FileProjectDestinationContext : ProjectDestinationContext
    {
        /// <inheritdoc/>
        public override MigrationDestinationType DestinationType => MigrationDestinationType.FileSystem;

        /// <summary>
        /// Gets or sets the destination folder.
        /// </summary>
        public string DestinationFolder { get; set; }

        /// <summary>
        /// Gets or sets whether each item is written as a .3qexport package.
        /// </summary>
        public bool IsZipFile { get; set; }

        /// <summary>
        /// Gets or sets whether LC methods are written encrypted.
        /// </summary>
        public bool EncryptLcMethod { get; set; }

        /// <summary>
        /// Gets or sets whether MS methods are written encrypted.
        /// </summary>
        public bool EncryptMsMethod { get; set; }

        /// <summary>
        /// Gets or sets whether quantitation methods are written encrypted.
        /// </summary>
        public bool EncryptQuantitationMethod { get; set; }

        /// <summary>
        /// Gets or sets whether quantitation results are written encrypted.
        /// </summary>
        public bool EncryptQuantitationResult { get; set; }

        /// <summary>
        /// Gets or sets whether sample data are written encrypted.
        /// </summary>
        public bool EncryptSampleData { get; set; }
    }
}
