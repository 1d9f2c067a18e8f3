using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.Domain.Acquisition.Batches;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Enums;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO
{
    /// <summary>
    /// The run batches of the projects in the database.
    /// </summary>
    public static class RunBatchDao
    {
        private const string Table = "run_batch";

        private static readonly RunBatchXmlHelper Helper = new RunBatchXmlHelper();

        /// <summary>
        /// Tells if the project holds a run batch of that name.
        /// </summary>
        public static bool Exist(NpgsqlConnection connection, string project, string name)
        {
            return ContentTable.Exist(connection, Table, project, name);
        }

        /// <summary>
        /// Reads the XML of the run batch of that name.
        /// </summary>
        public static string GetRunBatchContent(NpgsqlConnection connection, string project, string name)
        {
            return ContentTable.Get(connection, Table, project, name);
        }

        /// <summary>
        /// Writes the run batch under its name; an added run batch is inserted.
        /// </summary>
        public static void Create(NpgsqlConnection connection, string project, IRunBatch runBatch, EntityState state)
        {
            if (state == EntityState.Added)
            {
                ContentTable.Insert(connection, Table, project, runBatch.Name, Helper.Serialize(runBatch));
            }
        }

        /// <summary>
        /// Gives a run batch named with the first free &lt;name&gt;(N) of the project.
        /// </summary>
        public static IRunBatch GenerateNewName(NpgsqlConnection connection, string project, string name)
        {
            return new RunBatch { Name = ContentTable.GenerateNewName(connection, Table, project, name) };
        }
    }
}
