using System;
using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;

namespace GalleVan.Common.Domain.Acquisition.Batches
{
    /// <summary>
    /// Identity of a batch.
    /// </summary>
    public class BatchItem : IBatchItem
    {
        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the elements that are not modelled.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements { get; set; }
    }
}
