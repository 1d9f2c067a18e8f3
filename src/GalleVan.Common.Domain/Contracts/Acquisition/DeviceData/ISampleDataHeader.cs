using System;
using GalleVan.Common.Domain.Contracts.Acquisition.Enums;

namespace GalleVan.Common.Domain.Contracts.Acquisition.DeviceData
{
    /// <summary>
    /// A stored sample data header.
    /// </summary>
    public interface ISampleDataHeader
    {
        /// <summary>
        /// Gets or sets the database identifier.
        /// </summary>
        long Id { get; set; }

        /// <summary>
        /// Gets or sets the sample name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the unique name of the sample.
        /// </summary>
        string UniqueName { get; set; }

        /// <summary>
        /// Gets or sets the batch name.
        /// </summary>
        string BatchName { get; set; }

        /// <summary>
        /// Gets or sets the project name.
        /// </summary>
        string ProjectName { get; set; }

        /// <summary>
        /// Gets or sets the sample identifier.
        /// </summary>
        Guid SampleGuid { get; set; }

        /// <summary>
        /// Gets or sets how the sample was acquired.
        /// </summary>
        AcquisitionType AcquisitionType { get; set; }

        /// <summary>
        /// Gets or sets the header content.
        /// </summary>
        ISampleDataHeaderContent Content { get; set; }
    }
}
