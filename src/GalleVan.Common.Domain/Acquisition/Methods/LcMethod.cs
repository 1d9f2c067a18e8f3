using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Contracts.Acquisition.LcMethod;

namespace GalleVan.Common.Domain.Acquisition.Methods
{
    /// <summary>
    /// An LC method; the parameters it doesn't model are kept as they were read.
    /// </summary>
    [XmlRoot("LcMethod")]
    public class LcMethod : ILcMethod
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
