using System;
using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Contracts.Acquisition.Sample;

namespace GalleVan.Common.Domain.Acquisition.Samples
{
    /// <summary>
    /// Identity of a sample and its data file.
    /// </summary>
    public class SampleItem : ISampleItem
    {
        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public Guid Guid { get; set; }

        /// <inheritdoc/>
        public string DataFilePath { get; set; }

        /// <summary>
        /// Gets or sets the elements that are not modelled.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements { get; set; }
    }
}
