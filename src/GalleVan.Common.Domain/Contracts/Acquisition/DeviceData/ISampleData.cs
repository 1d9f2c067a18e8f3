using System;

namespace GalleVan.Common.Domain.Contracts.Acquisition.DeviceData
{
    /// <summary>
    /// Stored data of a sample from one device.
    /// </summary>
    public interface ISampleData
    {
        /// <summary>
        /// Gets or sets the identifier of the sample's header.
        /// </summary>
        long? SampleDataHeaderId { get; set; }

        /// <summary>
        /// Gets or sets the sample identifier.
        /// </summary>
        Guid SampleGuid { get; set; }

        /// <summary>
        /// Gets or sets the name of the sample's header.
        /// </summary>
        string HeaderName { get; set; }

        /// <summary>
        /// Gets or sets the batch name.
        /// </summary>
        string BatchName { get; set; }

        /// <summary>
        /// Gets or sets the data name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the project name.
        /// </summary>
        string ProjectName { get; set; }

        /// <summary>
        /// Gets or sets the unique name of the data.
        /// </summary>
        string UniqueName { get; set; }

        /// <summary>
        /// Gets or sets the name of the device that recorded the data.
        /// </summary>
        string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        byte[] Content { get; set; }
    }
}
