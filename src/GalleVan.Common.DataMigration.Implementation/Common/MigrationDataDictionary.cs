using System.Collections.Generic;

using GalleVan.Common.DataMigration.Contracts.Common;

namespace GalleVan.Common.DataMigration.Implementation.Common
{
    /// <summary>
    /// Dictionary-backed implementation of <see cref="IMigrationData" />.
    /// </summary>
    public class MigrationDataDictionary : IMigrationData
    {
        /// <summary>
        /// Column values, indexed by column name.
        /// </summary>
        protected IDictionary<string, object> Values { get; }

        /// <summary>
        /// Creates a new migration data with the specified migration type.
        /// </summary>
        /// <param name="migrationType">Migration type.</param>
        public MigrationDataDictionary(MigrationType migrationType)
        {
            // Uses the default comparer, so field names are case-sensitive.
            Values = new Dictionary<string, object>();
            MigrationType = migrationType;
        }

        /// <summary>
        /// Gets or sets the value of the field with the specified name.
        /// </summary>
        /// <param name="key">Field name.</param>
        /// <returns>Field value.</returns>
        public object this[string key]
        {
            get
            {
                // A missing field yields null instead of throwing, so a stored null looks the same
                // as an absent field; ContainsField tells them apart. A null key still throws.
                Values.TryGetValue(key, out var value);
                return value;
            }
            // Indexer assignment adds or overwrites, so setting an existing field never throws for
            // a duplicate.
            set => Values[key] = value;
        }

        /// <summary>
        /// Gets a list of the field names of this migration data.
        /// </summary>
        /// <value>
        /// List of field names.
        /// </value>
        public IEnumerable<string> FieldNames => Values.Keys;

        /// <summary>
        /// Tells the migration type.
        /// </summary>
        /// <value>
        /// Migration type.
        /// </value>
        public MigrationType MigrationType { get; }

        /// <summary>
        /// Tells if a given field name exists in current migration data.
        /// </summary>
        /// <param name="field">Field name.</param>
        /// <returns>True if the field name exists.</returns>
        public bool ContainsField(string field) => Values.ContainsKey(field);
    }
}
