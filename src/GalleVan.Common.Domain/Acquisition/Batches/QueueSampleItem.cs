using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Acquisition.Samples;
using GalleVan.Common.Domain.Contracts.Acquisition.Sample;
using GalleVan.Common.Domain.Contracts.SmartQueue;

namespace GalleVan.Common.Domain.Acquisition.Batches
{
    /// <summary>
    /// A sample in the queue of a run batch.
    /// </summary>
    public class QueueSampleItem : IQueueSampleItem
    {
        /// <summary>
        /// Gets or sets the writable part of the queue item.
        /// </summary>
        public WritableQueueSampleItem WritableQueueSampleItem { get; set; } = new WritableQueueSampleItem();

        IWritableQueueSampleItem IQueueSampleItem.WritableQueueSampleItem => WritableQueueSampleItem;

        /// <summary>
        /// Gets or sets the elements that are not modelled.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements { get; set; }
    }

    /// <summary>
    /// The writable part of a queue item.
    /// </summary>
    public class WritableQueueSampleItem : IWritableQueueSampleItem
    {
        /// <summary>
        /// Gets or sets the queued sample.
        /// </summary>
        public SampleItem SampleItem { get; set; } = new SampleItem();

        ISampleItem IWritableQueueSampleItem.SampleItem => SampleItem;

        /// <summary>
        /// Gets or sets the elements that are not modelled.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements { get; set; }
    }
}
