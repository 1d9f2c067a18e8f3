namespace GalleVan.Common.Domain.Contracts.Quantitation.Methods
{
    /// <summary>
    /// A quantitation method.
    /// </summary>
    public interface IQuantitationMethod
    {
        /// <summary>
        /// Gets or sets the method name.
        /// </summary>
        string Name { get; set; }
    }
}
