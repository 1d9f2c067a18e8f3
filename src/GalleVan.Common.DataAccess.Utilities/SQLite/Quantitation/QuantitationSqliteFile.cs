using System.IO;
using Microsoft.Data.Sqlite;

namespace GalleVan.Common.DataAccess.Utilities.SQLite.Quantitation
{
    /// <summary>
    /// A quantitation file: an SQLite database with one table that holds the named content as XML.
    /// </summary>
    public static class QuantitationSqliteFile
    {
        /// <summary>
        /// Writes the content to a new database file, replacing any file at the path.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="table">The table name.</param>
        /// <param name="name">The content name.</param>
        /// <param name="xml">The content as XML.</param>
        public static void Save(string path, string table, string name, string xml)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            using (var connection = Open(path, SqliteOpenMode.ReadWriteCreate))
            using (var command = connection.CreateCommand())
            {
                command.CommandText = $"CREATE TABLE {table} (Name TEXT NOT NULL, Content TEXT NOT NULL); " +
                                      $"INSERT INTO {table} (Name, Content) VALUES ($name, $content);";
                command.Parameters.AddWithValue("$name", name ?? string.Empty);
                command.Parameters.AddWithValue("$content", xml);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the content of a database file as XML.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <param name="table">The table name.</param>
        public static string Read(string path, string table)
        {
            using (var connection = Open(path, SqliteOpenMode.ReadOnly))
            using (var command = connection.CreateCommand())
            {
                command.CommandText = $"SELECT Content FROM {table} LIMIT 1;";
                return (string)command.ExecuteScalar();
            }
        }

        private static SqliteConnection Open(string path, SqliteOpenMode mode)
        {
            var builder = new SqliteConnectionStringBuilder { DataSource = path, Mode = mode, Pooling = false };
            var connection = new SqliteConnection(builder.ToString());
            connection.Open();
            return connection;
        }
    }
}
