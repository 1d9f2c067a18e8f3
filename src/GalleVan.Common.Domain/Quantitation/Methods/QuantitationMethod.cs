using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Contracts.Quantitation.Methods;

namespace GalleVan.Common.Domain.Quantitation.Methods
{
    /// <summary>
    /// A quantitation method; the parameters it doesn't model are kept as they were read.
    /// </summary>
    [XmlRoot("QuantitationMethod")]
    public class QuantitationMethod : IQuantitationMethod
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
