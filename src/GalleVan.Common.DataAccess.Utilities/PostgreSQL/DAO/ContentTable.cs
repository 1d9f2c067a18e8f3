/*
 * Reads and writes rows of (project, name, content) tables on an open connection, where the caller
 * picks the table for each item kind. Exist and Get look a row up by project and name, Insert adds
 * one, and GenerateNewName calls Exist repeatedly to find an unused suffixed name.
 */
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO
{
    /// <summary>
    /// Rows (project, name, content) of an item kind's table.
    /// </summary>
    internal static class ContentTable
    {
        internal static bool Exist(NpgsqlConnection connection, string table, string project, string name)
        {
            using (var command = new NpgsqlCommand($"SELECT 1 FROM {table} WHERE project = @project AND name = @name", connection))
            {
                // A null project or name is sent as the empty string, so it matches only rows
                // stored with an empty value.
                command.Parameters.AddWithValue("project", project ?? string.Empty);
                command.Parameters.AddWithValue("name", name ?? string.Empty);
                // ExecuteScalar gives null when no row matches, so any match yields true.
                return command.ExecuteScalar() != null;
            }
        }

        internal static string Get(NpgsqlConnection connection, string table, string project, string name)
        {
            using (var command = new NpgsqlCommand($"SELECT content FROM {table} WHERE project = @project AND name = @name", connection))
            {
                command.Parameters.AddWithValue("project", project ?? string.Empty);
                command.Parameters.AddWithValue("name", name ?? string.Empty);
                // A missing row or a null content makes the cast give null, which ends in
                // InvalidOperationException.
                return command.ExecuteScalar() as string ?? throw new System.InvalidOperationException($"No {table} '{name}' in project '{project}'.");
            }
        }

        internal static void Insert(NpgsqlConnection connection, string table, string project, string name, string content)
        {
            using (var command = new NpgsqlCommand($"INSERT INTO {table} (project, name, content) VALUES (@project, @name, @content)", connection))
            {
                command.Parameters.AddWithValue("project", project);
                command.Parameters.AddWithValue("name", name);
                command.Parameters.AddWithValue("content", content);
                command.ExecuteNonQuery();
            }
        }

        internal static string GenerateNewName(NpgsqlConnection connection, string table, string project, string name)
        {
            var index = 1;
            // Counting starts at 1, and the bare name is never checked. For example, if "Std(1)"
            // and "Std(2)" exist, the loop stops at 3 and the method returns "Std(3)".
            while (Exist(connection, table, project, $"{name}({index})"))
            {
                index++;
            }

            return $"{name}({index})";
        }
    }
}
