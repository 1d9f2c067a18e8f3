using System;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Acquisition.Enums;

namespace GalleVan.Common.Domain.Acquisition.Samples
{
    /// <summary>
    /// A stored sample data header.
    /// </summary>
    public class SampleDataHeader : ISampleDataHeader
    {
        /// <inheritdoc/>
        public long Id { get; set; }

        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public string UniqueName { get; set; }

        /// <inheritdoc/>
        public string BatchName { get; set; }

        /// <inheritdoc/>
        public string ProjectName { get; set; }

        /// <inheritdoc/>
        public Guid SampleGuid { get; set; }

        /// <inheritdoc/>
        public AcquisitionType AcquisitionType { get; set; }

        /// <inheritdoc/>
        public ISampleDataHeaderContent Content { get; set; }
    }
}
