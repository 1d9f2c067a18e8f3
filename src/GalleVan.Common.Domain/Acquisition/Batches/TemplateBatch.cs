using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;

namespace GalleVan.Common.Domain.Acquisition.Batches
{
    /// <summary>
    /// A batch template; the content it doesn't model are kept as they were read.
    /// </summary>
    [XmlRoot("TemplateBatch")]
    public class TemplateBatch : ITemplateBatch
    {
        /// <inheritdoc/>
        public string Name { get; set; }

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
    }
}
