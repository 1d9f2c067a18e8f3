namespace GalleVan.Common.Domain.Contracts.Acquisition.DeviceData
{
    /// <summary>
    /// Kind of sample data.
    /// </summary>
    public enum SampleDataType
    {
        RunBatch,
        TuningRun,
        MassSpec
    }
}
