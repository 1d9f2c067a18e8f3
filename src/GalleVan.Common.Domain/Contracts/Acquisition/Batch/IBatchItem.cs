using System;

namespace GalleVan.Common.Domain.Contracts.Acquisition.Batch
{
    /// <summary>
    /// Identity of a batch.
    /// </summary>
    public interface IBatchItem
    {
        /// <summary>
        /// Gets or sets the batch name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the batch identifier.
        /// </summary>
        Guid Guid { get; set; }
    }
}
