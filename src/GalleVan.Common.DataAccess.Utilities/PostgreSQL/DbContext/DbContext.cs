/*
 * Opens one PostgreSQL connection per instance and runs the embedded schema.sql script on it. The
 * connection string comes from the environment variable, or the localhost default if that is
 * unset. A static flag under a lock makes the script run once per process, and a
 * transaction-scoped advisory lock makes concurrent runs from other processes wait. Dispose closes
 * the connection.
 */
using System;
using System.IO;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DbContext
{
    /// <summary>
    /// Opens the project database named by the GALLEVAN_POSTGRESQL setting and applies its schema.
    /// </summary>
    public class DbContext : IDbContext
    {
        /// <summary>
        /// Name of the setting that holds the connection string.
        /// </summary>
        public const string ConnectionStringSetting = "GALLEVAN_POSTGRESQL";

        private const string DefaultConnectionString = "Host=localhost;Username=postgres;Database=gallevan";

        private static readonly object SchemaLock = new object();

        private static bool _schemaApplied;

        /// <summary>
        /// Opens the connection and applies the schema.
        /// </summary>
        public DbContext()
        {
            var connectionString = Environment.GetEnvironmentVariable(ConnectionStringSetting);
            // An unset or empty variable falls back to the default.
            Connection = new NpgsqlConnection(string.IsNullOrEmpty(connectionString) ? DefaultConnectionString : connectionString);
            Connection.Open();
            ApplySchema(Connection);
        }

        /// <inheritdoc/>
        public NpgsqlConnection Connection { get; }

        /// <inheritdoc/>
        public void Dispose()
        {
            Connection.Dispose();
        }

        private static void ApplySchema(NpgsqlConnection connection)
        {
            lock (SchemaLock)
            {
                if (_schemaApplied)
                {
                    return;
                }

                string schema;
                using (var stream = typeof(DbContext).Assembly.GetManifestResourceStream("schema.sql"))
                using (var reader = new StreamReader(stream))
                {
                    schema = reader.ReadToEnd();
                }

                // The advisory lock is taken inside the transaction, so it is held until Commit
                // and released then.
                using (var transaction = connection.BeginTransaction())
                using (var command = new NpgsqlCommand("SELECT pg_advisory_xact_lock(7364201); " + schema, connection, transaction))
                {
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }

                // Set only after the commit, so if the script throws, the flag stays false and the
                // next DbContext tries again.
                _schemaApplied = true;
            }
        }
    }
}
