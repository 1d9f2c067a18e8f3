namespace GalleVan.Common.Domain.Contracts.Enums
{
    /// <summary>
    /// State of an entity written to the database.
    /// </summary>
    public enum EntityState
    {
        Added
    }
}
