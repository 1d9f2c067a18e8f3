using System.Collections.Generic;
using GalleVan.Common.Domain.Acquisition.Samples;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Acquisition.Sample;

namespace GalleVan.Common.Domain.Acquisition.Batches
{
    /// <summary>
    /// Run batch helpers.
    /// </summary>
    public static class RunBatchUtil
    {
        /// <summary>
        /// Makes a run batch named after the batch item, with one queue item per sample item.
        /// </summary>
        /// <param name="batchItem">The batch item.</param>
        /// <param name="sampleItems">The samples of the batch.</param>
        public static IRunBatch GenerateRunBatch(IBatchItem batchItem, List<ISampleItem> sampleItems)
        {
            var runBatch = new RunBatch
            {
                Name = batchItem.Name,
                BatchItem = (BatchItem)batchItem
            };
            foreach (var sampleItem in sampleItems)
            {
                var item = new QueueSampleItem();
                item.WritableQueueSampleItem.SampleItem = new SampleItem
                {
                    Name = sampleItem.Name,
                    Guid = sampleItem.Guid,
                    DataFilePath = $"{batchItem.Name}/{sampleItem.Name}/{sampleItem.Name}.ird"
                };
                runBatch.QueueSampleItems.Add(item);
            }

            return runBatch;
        }

        /// <summary>
        /// Renames the run batch, its batch item and the batch folder in its samples' data file paths.
        /// </summary>
        /// <param name="runBatch">The run batch.</param>
        /// <param name="name">The new name.</param>
        public static void UpdateRunBatchName(IRunBatch runBatch, string name)
        {
            runBatch.UpdateRunBatchName(name);
        }
    }
}
