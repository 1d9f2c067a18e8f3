using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Acquisition.Utilities;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.SmartQueue;

namespace GalleVan.Common.Domain.Acquisition.Batches
{
    /// <summary>
    /// A run batch with its queue of samples; the content it doesn't model is kept as it was read.
    /// </summary>
    [XmlRoot("RunBatch")]
    public class RunBatch : IRunBatch
    {
        /// <inheritdoc/>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the project of the batch.
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// Gets or sets the batch item.
        /// </summary>
        public BatchItem BatchItem { get; set; } = new BatchItem();

        IBatchItem IRunBatch.BatchItem => BatchItem;

        /// <summary>
        /// Gets or sets the queued samples.
        /// </summary>
        [XmlArrayItem("QueueSampleItem")]
        public List<QueueSampleItem> QueueSampleItems { get; set; } = new List<QueueSampleItem>();

        IEnumerable<IQueueSampleItem> IRunBatch.QueueSampleItems => QueueSampleItems;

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
        public void UpdateRunBatchName(string name)
        {
            Name = name;
            BatchItem.Name = name;
            foreach (var queueSampleItem in QueueSampleItems)
            {
                var sampleItem = queueSampleItem.WritableQueueSampleItem.SampleItem;
                sampleItem.DataFilePath = FilePathUtility.ChangeBatchName(sampleItem.DataFilePath, name);
            }
        }
    }
}
