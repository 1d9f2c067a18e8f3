namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Kind of an item that is migrated.
    /// </summary>
    public enum MigrationType
    {
        /// <summary>
        /// The example program parses these names from its arguments, so renaming a member changes
        /// the accepted input.
        /// </summary>
        Project,
        LcMethod,
        MsMethod,
        QuantitationMethod,
        QuantitationResult,
        BatchTemplate,
        RunBatch,
        TuneBatch,
        Sample,
        SampleWithRunBatch,
        TuneBatchSample,
        SignalData
    }
}
