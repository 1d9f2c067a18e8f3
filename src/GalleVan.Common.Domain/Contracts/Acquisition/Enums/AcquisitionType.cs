namespace GalleVan.Common.Domain.Contracts.Acquisition.Enums
{
    /// <summary>
    /// How a sample was acquired.
    /// </summary>
    public enum AcquisitionType
    {
        Batch,
        RunBatch,
        Diagnostics
    }
}
