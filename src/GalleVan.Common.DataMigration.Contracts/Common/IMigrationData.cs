using System.Collections.Generic;

namespace GalleVan.Common.DataMigration.Contracts.Common
{
    /// <summary>
    /// Named fields of one migrated item.
    /// </summary>
    public interface IMigrationData
    {
        /// <summary>
        /// Gets or sets the value of the field with the specified name.
        /// </summary>
        object this[string key] { get; set; }

        /// <summary>
        /// Gets the field names of this migration data.
        /// </summary>
        IEnumerable<string> FieldNames { get; }

        /// <summary>
        /// Gets the migration type.
        /// </summary>
        MigrationType MigrationType { get; }

        /// <summary>
        /// Tells if a given field name exists in this migration data.
        /// </summary>
        bool ContainsField(string field);
    }
}
