namespace GalleVan.Common.Domain.Contracts.Acquisition.LcMethod
{
    /// <summary>
    /// An LC method.
    /// </summary>
    public interface ILcMethod
    {
        /// <summary>
        /// Gets or sets the method name.
        /// </summary>
        string Name { get; set; }
    }
}
