using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Acquisition.Sample;

namespace GalleVan.Common.Domain.Contracts.Acquisition.DeviceData
{
    /// <summary>
    /// Content of a sample data header (.idh).
    /// </summary>
    public interface ISampleDataHeaderContent
    {
        /// <summary>
        /// Gets the project of the sample.
        /// </summary>
        string ProjectName { get; }

        /// <summary>
        /// Gets or sets the batch of the sample.
        /// </summary>
        IBatchItem BatchItem { get; set; }

        /// <summary>
        /// Gets the sample.
        /// </summary>
        ISampleItem SampleItem { get; }

        /// <summary>
        /// Gets the devices that recorded data for the sample.
        /// </summary>
        IDeviceDataInformations DeviceDataInformations { get; }

        /// <summary>
        /// Moves the sample to another project.
        /// </summary>
        void UpdateProjectName(string projectName);

        /// <summary>
        /// Renames the sample.
        /// </summary>
        void UpdateSampleName(string sampleName);
    }
}
