namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Kind of an item that is migrated.
    /// </summary>
    public enum MigrationType
    {
        Project,
        LcMethod,
        MsMethod,
        QuantitationMethod,
        QuantitationResult,
        TemplateBatch,
        RunBatch,
        TuneBatch,
        Sample,
        SampleWithRunBatch,
        TuneBatchSample,
        SignalData,

        BatchTemplate = TemplateBatch,
        Batch = TemplateBatch,
        TEMPLATE_BATCH = TemplateBatch,
        SampleData = Sample,
        LC_METHOD = LcMethod,
        MS_METHOD = MsMethod,
        QUANTITATION_METHOD = QuantitationMethod,
        QUANTITATION_RESULT = QuantitationResult,
        RUN_BATCH = RunBatch,
        VALIDATION_RESULT = Sample
    }
}
