/*
 * Stores sample headers in sample_data_header, keeping the acquisition type as its enum name and
 * the content as XML from SampleDataHeaderContentXmlHelper. Lookups by project, batch and name or
 * by unique name go through Find and Read, which return the row with the highest id, or null.
 * Exist and Get build on that, and Get throws when nothing matches. Create inserts a row and
 * writes the id the database generates back onto the header. GenerateNewTuningBatchName probes
 * batch names of the project one by one until it finds one that is unused.
 */
using System;
using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Acquisition.Samples;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;
using GalleVan.Common.Domain.Contracts.Acquisition.Enums;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO
{
    /// <summary>
    /// The sample data headers of the projects in the database.
    /// </summary>
    public static class SampleDataHeaderDao
    {
        /// <summary>
        /// Read relies on these ordinals 0 to 7. The id comes first here but is left out of the
        /// insert, where the database assigns it.
        /// </summary>
        private const string Columns = "id, project, batch_name, name, unique_name, sample_guid, acquisition_type, content";

        /// <summary>
        /// Tells if the batch of the project holds a sample of that name.
        /// </summary>
        public static bool Exist(NpgsqlConnection connection, string project, string batchName, string name)
        {
            return Find(connection, project, batchName, name) != null;
        }

        /// <summary>
        /// Tells if a sample of that unique name exists.
        /// </summary>
        public static bool Exist(NpgsqlConnection connection, string uniqueName)
        {
            return Find(connection, uniqueName) != null;
        }

        /// <summary>
        /// Reads the header of the sample of that name in the batch of the project.
        /// </summary>
        public static ISampleDataHeader Get(NpgsqlConnection connection, string project, string batchName, string name)
        {
            return Find(connection, project, batchName, name) ?? throw new InvalidOperationException($"No sample '{name}' in batch '{batchName}' of project '{project}'.");
        }

        /// <summary>
        /// Reads the header of the sample of that unique name.
        /// </summary>
        public static ISampleDataHeader Get(NpgsqlConnection connection, string uniqueName)
        {
            return Find(connection, uniqueName) ?? throw new InvalidOperationException($"No sample '{uniqueName}'.");
        }

        /// <summary>
        /// Inserts the header and sets its <see cref="ISampleDataHeader.Id" />.
        /// </summary>
        public static void Create(NpgsqlConnection connection, ISampleDataHeader sampleDataHeader)
        {
            // RETURNING id makes ExecuteScalar yield the new id. The (long) cast expects it back
            // as a 64-bit integer.
            using (var command = new NpgsqlCommand(
                       "INSERT INTO sample_data_header (project, batch_name, name, unique_name, sample_guid, acquisition_type, content) " +
                       "VALUES (@project, @batch, @name, @unique, @guid, @type, @content) RETURNING id", connection))
            {
                command.Parameters.AddWithValue("project", sampleDataHeader.ProjectName);
                command.Parameters.AddWithValue("batch", (object)sampleDataHeader.BatchName ?? DBNull.Value);
                command.Parameters.AddWithValue("name", sampleDataHeader.Name);
                command.Parameters.AddWithValue("unique", sampleDataHeader.UniqueName);
                command.Parameters.AddWithValue("guid", sampleDataHeader.SampleGuid);
                // The enum is stored by name. Read parses it back with Enum.Parse, which throws
                // for a name that is no longer a member.
                command.Parameters.AddWithValue("type", sampleDataHeader.AcquisitionType.ToString());
                // Null content is stored as NULL, and any other content as serialized XML text.
                command.Parameters.AddWithValue("content", sampleDataHeader.Content == null
                    ? (object)DBNull.Value
                    : SampleDataHeaderContentXmlHelper.Serialize(sampleDataHeader.Content));
                sampleDataHeader.Id = (long)command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Gives a batch item named with the batch name while no header of the project uses it, else with the first free &lt;batch&gt;(N).
        /// </summary>
        public static IBatchItem GenerateNewTuningBatchName(NpgsqlConnection connection, string project, string batchName)
        {
            // The plain batch name is tried first, then name(1), name(2) and so on. For example,
            // with "B" and "B(1)" already used, the loop checks B, B(1) and B(2) and returns
            // "B(2)".
            var name = batchName;
            for (var index = 1; BatchNameUsed(connection, project, name); index++)
            {
                name = $"{batchName}({index})";
            }

            return new BatchItem { Name = name };
        }

        private static bool BatchNameUsed(NpgsqlConnection connection, string project, string batchName)
        {
            // Only header rows count as uses of a batch name, and batch_name is compared with
            // plain equality, without the COALESCE used by Find.
            using (var command = new NpgsqlCommand("SELECT 1 FROM sample_data_header WHERE project = @project AND batch_name = @batch LIMIT 1", connection))
            {
                command.Parameters.AddWithValue("project", project ?? string.Empty);
                command.Parameters.AddWithValue("batch", batchName);
                return command.ExecuteScalar() != null;
            }
        }

        private static ISampleDataHeader Find(NpgsqlConnection connection, string project, string batchName, string name)
        {
            // As with sample data, a NULL batch_name matches a null or empty batchName, and the
            // highest id wins among matches.
            using (var command = new NpgsqlCommand($"SELECT {Columns} FROM sample_data_header WHERE project = @project AND COALESCE(batch_name, '') = @batch AND name = @name ORDER BY id DESC LIMIT 1", connection))
            {
                command.Parameters.AddWithValue("project", project ?? string.Empty);
                command.Parameters.AddWithValue("batch", batchName ?? string.Empty);
                command.Parameters.AddWithValue("name", name ?? string.Empty);
                return Read(command);
            }
        }

        private static ISampleDataHeader Find(NpgsqlConnection connection, string uniqueName)
        {
            // Among duplicate unique names, the row with the highest id is returned.
            using (var command = new NpgsqlCommand($"SELECT {Columns} FROM sample_data_header WHERE unique_name = @unique ORDER BY id DESC LIMIT 1", connection))
            {
                command.Parameters.AddWithValue("unique", uniqueName ?? string.Empty);
                return Read(command);
            }
        }

        private static ISampleDataHeader Read(NpgsqlCommand command)
        {
            using (var reader = command.ExecuteReader())
            {
                // No row gives null, which Exist and Get depend on.
                if (!reader.Read())
                {
                    return null;
                }

                // The content XML is deserialized only when the column is not NULL. A NULL
                // batch_name is read back as null.
                return new SampleDataHeader
                {
                    Id = reader.GetInt64(0),
                    ProjectName = reader.GetString(1),
                    BatchName = reader.IsDBNull(2) ? null : reader.GetString(2),
                    Name = reader.GetString(3),
                    UniqueName = reader.GetString(4),
                    SampleGuid = reader.GetGuid(5),
                    AcquisitionType = Enum.Parse<AcquisitionType>(reader.GetString(6)),
                    Content = reader.IsDBNull(7) ? null : SampleDataHeaderContentXmlHelper.Deserialize(reader.GetString(7))
                };
            }
        }
    }
}
