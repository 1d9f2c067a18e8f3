namespace GalleVan.Common.Domain.Contracts.Acquisition.Batch
{
    /// <summary>
    /// A batch template.
    /// </summary>
    public interface ITemplateBatch
    {
        /// <summary>
        /// Gets or sets the template name.
        /// </summary>
        string Name { get; set; }
    }
}
