/*
 * String keys naming the fields of migration data. They cover an item's name and project, the
 * serialized content of each item kind, and the run batch, sample and sample data fields.
 */
namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Field names of the migration data.
    /// </summary>
    public static class ParameterNames
    {
        public const string Name = "Name";
        public const string Project = "Project";
        public const string LcMethodContent = "LcMethodContent";
        public const string MsMethodContent = "MsMethodContent";
        public const string QuantitationMethodContent = "QuantitationMethodContent";
        public const string QuantitationResultContent = "QuantitationResultContent";
        public const string TemplateBatchContent = "TemplateBatchContent";
        public const string RunBatchContent = "RunBatchContent";
        public const string DependentSampleDataContent = "DependentSampleDataContent";
        public const string RunBatchName = "RunBatchName";
        public const string SampleName = "SampleName";
        public const string SampleDataType = "SampleDataType";
        /// <summary>
        /// Data and header have separate keys, so a sample carries them as two fields.
        /// </summary>
        public const string SampleDataContent = "SampleDataContent";
        public const string SampleHeaderContent = "SampleHeaderContent";
    }
}
