using System.Collections.Generic;
using GalleVan.Common.Domain.Contracts.SmartQueue;

namespace GalleVan.Common.Domain.Contracts.Acquisition.Batch
{
    /// <summary>
    /// A run batch: a batch with the queue of the samples it acquired.
    /// </summary>
    public interface IRunBatch
    {
        /// <summary>
        /// Gets or sets the batch name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets the batch item.
        /// </summary>
        IBatchItem BatchItem { get; }

        /// <summary>
        /// Gets the queued samples.
        /// </summary>
        IEnumerable<IQueueSampleItem> QueueSampleItems { get; }

        /// <summary>
        /// Moves the batch to another project.
        /// </summary>
        void UpdateProjectName(string projectName);

        /// <summary>
        /// Renames the batch, its batch item and the batch folder in its samples' data file paths.
        /// </summary>
        void UpdateRunBatchName(string name);
    }
}
