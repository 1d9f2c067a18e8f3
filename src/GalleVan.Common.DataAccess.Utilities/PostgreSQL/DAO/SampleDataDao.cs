/*
 * Stores rows in the sample_data table and finds them either by project, batch and name or by
 * unique name. Both lookups go through Find and Read, which return the matching row with the
 * highest id, or null. Exist turns that into a bool, and Get throws InvalidOperationException when
 * nothing matches. Create writes one row and maps null optional fields to SQL NULL. The shared
 * column list fixes the ordinals Read uses.
 */
using System;
using GalleVan.Common.Domain.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO
{
    /// <summary>
    /// The sample data and device data of the projects in the database.
    /// </summary>
    public static class SampleDataDao
    {
        /// <summary>
        /// Read addresses these columns by position 0 to 8, and Create's VALUES list follows the
        /// same order, so adding or reordering a column means changing all three.
        /// </summary>
        private const string Columns = "sample_data_header_id, project, batch_name, name, header_name, unique_name, device_name, sample_guid, content";

        /// <summary>
        /// Tells if the batch of the project holds data of that name.
        /// </summary>
        public static bool Exist(NpgsqlConnection connection, string project, string batchName, string name)
        {
            return Find(connection, project, batchName, name) != null;
        }

        /// <summary>
        /// Tells if data of that unique name exist.
        /// </summary>
        public static bool Exist(NpgsqlConnection connection, string uniqueName)
        {
            return Find(connection, uniqueName) != null;
        }

        /// <summary>
        /// Reads the data of that name in the batch of the project.
        /// </summary>
        public static ISampleData Get(NpgsqlConnection connection, string project, string batchName, string name)
        {
            // Unlike Exist, a missing row is an error here rather than a false result.
            return Find(connection, project, batchName, name) ?? throw new InvalidOperationException($"No sample data '{name}' in batch '{batchName}' of project '{project}'.");
        }

        /// <summary>
        /// Reads the data of that unique name.
        /// </summary>
        public static ISampleData Get(NpgsqlConnection connection, string uniqueName)
        {
            return Find(connection, uniqueName) ?? throw new InvalidOperationException($"No sample data '{uniqueName}'.");
        }

        /// <summary>
        /// Inserts the data.
        /// </summary>
        public static void Create(NpgsqlConnection connection, ISampleData sampleData)
        {
            using (var command = new NpgsqlCommand(
                       $"INSERT INTO sample_data ({Columns}) " +
                       "VALUES (@header, @project, @batch, @name, @headerName, @unique, @device, @guid, @content)", connection))
            {
                // The header id, batch, header name, device and content may be null and are stored
                // as NULL. Project, name, unique name and GUID are passed as they are.
                command.Parameters.AddWithValue("header", (object)sampleData.SampleDataHeaderId ?? DBNull.Value);
                command.Parameters.AddWithValue("project", sampleData.ProjectName);
                command.Parameters.AddWithValue("batch", (object)sampleData.BatchName ?? DBNull.Value);
                command.Parameters.AddWithValue("name", sampleData.Name);
                command.Parameters.AddWithValue("headerName", (object)sampleData.HeaderName ?? DBNull.Value);
                command.Parameters.AddWithValue("unique", sampleData.UniqueName);
                command.Parameters.AddWithValue("device", (object)sampleData.DeviceName ?? DBNull.Value);
                command.Parameters.AddWithValue("guid", sampleData.SampleGuid);
                command.Parameters.AddWithValue("content", (object)sampleData.Content ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        private static ISampleData Find(NpgsqlConnection connection, string project, string batchName, string name)
        {
            // A NULL batch_name and a null batchName both become an empty string (through COALESCE
            // and ??), so they match each other. A null project or name matches only rows stored
            // with empty strings. When several rows match, the one with the highest id is
            // returned.
            using (var command = new NpgsqlCommand($"SELECT {Columns} FROM sample_data WHERE project = @project AND COALESCE(batch_name, '') = @batch AND name = @name ORDER BY id DESC LIMIT 1", connection))
            {
                command.Parameters.AddWithValue("project", project ?? string.Empty);
                command.Parameters.AddWithValue("batch", batchName ?? string.Empty);
                command.Parameters.AddWithValue("name", name ?? string.Empty);
                return Read(command);
            }
        }

        private static ISampleData Find(NpgsqlConnection connection, string uniqueName)
        {
            // Unique names are not assumed distinct; among duplicates, the row with the highest id
            // wins.
            using (var command = new NpgsqlCommand($"SELECT {Columns} FROM sample_data WHERE unique_name = @unique ORDER BY id DESC LIMIT 1", connection))
            {
                command.Parameters.AddWithValue("unique", uniqueName ?? string.Empty);
                return Read(command);
            }
        }

        private static ISampleData Read(NpgsqlCommand command)
        {
            using (var reader = command.ExecuteReader())
            {
                // An empty result gives null, which Exist and Get depend on.
                if (!reader.Read())
                {
                    return null;
                }

                // Nullable columns are checked with IsDBNull before reading. Content is taken as
                // raw bytes by casting the field value.
                return new SampleData
                {
                    SampleDataHeaderId = reader.IsDBNull(0) ? (long?)null : reader.GetInt64(0),
                    ProjectName = reader.GetString(1),
                    BatchName = reader.IsDBNull(2) ? null : reader.GetString(2),
                    Name = reader.GetString(3),
                    HeaderName = reader.IsDBNull(4) ? null : reader.GetString(4),
                    UniqueName = reader.GetString(5),
                    DeviceName = reader.IsDBNull(6) ? null : reader.GetString(6),
                    SampleGuid = reader.GetGuid(7),
                    Content = reader.IsDBNull(8) ? null : (byte[])reader[8]
                };
            }
        }
    }
}
