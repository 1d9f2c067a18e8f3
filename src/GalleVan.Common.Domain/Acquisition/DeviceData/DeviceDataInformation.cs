using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;

namespace GalleVan.Common.Domain.Acquisition.DeviceData
{
    /// <summary>
    /// A device that recorded data for a sample.
    /// </summary>
    public class DeviceDataInformation : IDeviceDataInformation
    {
        /// <inheritdoc/>
        public string DeviceName { get; set; }

        /// <inheritdoc/>
        public int FileIndex { get; set; }

        /// <summary>
        /// Gets or sets the elements that are not modelled.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] OtherElements { get; set; }
    }

    /// <summary>
    /// The devices that recorded data for a sample.
    /// </summary>
    public class DeviceDataInformations : IDeviceDataInformations
    {
        /// <summary>
        /// Gets or sets the devices.
        /// </summary>
        [XmlElement("DeviceDataInformation")]
        public List<DeviceDataInformation> DeviceDataInformation { get; set; } = new List<DeviceDataInformation>();

        IReadOnlyList<IDeviceDataInformation> IDeviceDataInformations.DeviceDataInformation => DeviceDataInformation;
    }
}
