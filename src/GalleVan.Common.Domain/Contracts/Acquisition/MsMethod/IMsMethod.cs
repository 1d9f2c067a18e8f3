namespace GalleVan.Common.Domain.Contracts.Acquisition.MsMethod
{
    /// <summary>
    /// An MS method.
    /// </summary>
    public interface IMsMethod
    {
        /// <summary>
        /// Gets or sets the method name.
        /// </summary>
        string Name { get; set; }
    }
}
