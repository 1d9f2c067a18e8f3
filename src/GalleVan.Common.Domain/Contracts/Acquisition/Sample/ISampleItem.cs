using System;

namespace GalleVan.Common.Domain.Contracts.Acquisition.Sample
{
    /// <summary>
    /// Identity of a sample and its data file.
    /// </summary>
    public interface ISampleItem
    {
        /// <summary>
        /// Gets or sets the sample name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the sample identifier.
        /// </summary>
        Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the path of the sample's data file.
        /// </summary>
        string DataFilePath { get; set; }
    }
}
