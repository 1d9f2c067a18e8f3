using System;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;

namespace GalleVan.Common.Domain.Acquisition.DeviceData
{
    /// <summary>
    /// Stored data of a sample from one device.
    /// </summary>
    public class SampleData : ISampleData
    {
        /// <inheritdoc/>
        public long? SampleDataHeaderId { get; set; }

        /// <inheritdoc/>
        public Guid SampleGuid { get; set; }

        /// <inheritdoc/>
        public string HeaderName { get; set; }

        /// <inheritdoc/>
        public string BatchName { get; set; }

        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public string ProjectName { get; set; }

        /// <inheritdoc/>
        public string UniqueName { get; set; }

        /// <inheritdoc/>
        public string DeviceName { get; set; }

        /// <inheritdoc/>
        public byte[] Content { get; set; }
    }
}
