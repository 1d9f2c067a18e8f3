using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Acquisition.Samples;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Acquisition.Sample;

namespace GalleVan.Common.Domain.Acquisition.DeviceData
{
    /// <summary>
    /// Content of a sample data header (.idh); the content it doesn't model is kept as it was read.
    /// </summary>
    [XmlRoot("SampleDataHeader")]
    public class SampleDataHeaderContent : ISampleDataHeaderContent
    {
        /// <inheritdoc/>
        public string ProjectName { get; set; }

        /// <summary>
        /// Gets or sets the batch of the sample.
        /// </summary>
        public BatchItem BatchItem { get; set; }

        IBatchItem ISampleDataHeaderContent.BatchItem
        {
            get => BatchItem;
            set => BatchItem = (BatchItem)value;
        }

        /// <summary>
        /// Gets or sets the sample.
        /// </summary>
        public SampleItem SampleItem { get; set; } = new SampleItem();

        ISampleItem ISampleDataHeaderContent.SampleItem => SampleItem;

        /// <summary>
        /// Gets or sets the devices that recorded data for the sample.
        /// </summary>
        public DeviceDataInformations DeviceDataInformations { get; set; } = new DeviceDataInformations();

        IDeviceDataInformations ISampleDataHeaderContent.DeviceDataInformations => DeviceDataInformations;

        /// <summary>
        /// Gets or sets the attributes that are not modelled.
        /// </summary>
        [XmlAnyAttribute]
        public XmlAttribute[] OtherAttributes { get; set; }

        /// <summary>
        /// Gets or sets the elements that are not modelled.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements { get; set; }

        /// <inheritdoc/>
        public void UpdateProjectName(string projectName)
        {
            ProjectName = projectName;
        }

        /// <inheritdoc/>
        public void UpdateSampleName(string sampleName)
        {
            SampleItem.Name = sampleName;
        }
    }
}
