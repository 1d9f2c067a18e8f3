using GalleVan.Common.Domain.Contracts.Acquisition.Sample;

namespace GalleVan.Common.Domain.Contracts.SmartQueue
{
    /// <summary>
    /// A sample in the queue of a run batch.
    /// </summary>
    public interface IQueueSampleItem
    {
        /// <summary>
        /// Gets the writable part of the queue item.
        /// </summary>
        IWritableQueueSampleItem WritableQueueSampleItem { get; }
    }

    /// <summary>
    /// The writable part of a queue item.
    /// </summary>
    public interface IWritableQueueSampleItem
    {
        /// <summary>
        /// Gets the queued sample.
        /// </summary>
        ISampleItem SampleItem { get; }
    }
}
