using System.Collections.Generic;

namespace GalleVan.Common.Domain.Contracts.Acquisition.DeviceData
{
    /// <summary>
    /// A device that recorded data for a sample, beside the mass spectrometer.
    /// </summary>
    public interface IDeviceDataInformation
    {
        /// <summary>
        /// Gets the device name.
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Gets the index of the device's data file.
        /// </summary>
        int FileIndex { get; }
    }

    /// <summary>
    /// The devices that recorded data for a sample.
    /// </summary>
    public interface IDeviceDataInformations
    {
        /// <summary>
        /// Gets the devices.
        /// </summary>
        IReadOnlyList<IDeviceDataInformation> DeviceDataInformation { get; }
    }
}
