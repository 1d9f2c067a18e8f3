using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.Domain.Contracts.Acquisition.Batch;
using GalleVan.Common.Domain.Contracts.Enums;
using GalleVan.Common.Domain.Acquisition.Batches;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO
{
    /// <summary>
    /// The batch templates of the projects in the database.
    /// </summary>
    public static class TemplateBatchDao
    {
        private const string Table = "template_batch";

        private static readonly TemplateBatchXmlHelper Helper = new TemplateBatchXmlHelper();

        /// <summary>
        /// Tells if the project holds an item of that name.
        /// </summary>
        public static bool Exist(NpgsqlConnection connection, string project, string name)
        {
            return ContentTable.Exist(connection, Table, project, name);
        }

        /// <summary>
        /// Reads the item of that name.
        /// </summary>
        public static ITemplateBatch Get(NpgsqlConnection connection, string project, string name)
        {
            return Helper.Deserialize(ContentTable.Get(connection, Table, project, name));
        }

        /// <summary>
        /// Writes the item under its name; an added item is inserted.
        /// </summary>
        public static void Create(NpgsqlConnection connection, string project, ITemplateBatch templateBatch, EntityState state)
        {
            if (state == EntityState.Added)
            {
                ContentTable.Insert(connection, Table, project, templateBatch.Name, Helper.Serialize(templateBatch));
            }
        }

        /// <summary>
        /// Gives an item named with the first free &lt;name&gt;(N) of the project.
        /// </summary>
        public static ITemplateBatch GenerateNewName(NpgsqlConnection connection, string project, string name)
        {
            return new TemplateBatch { Name = ContentTable.GenerateNewName(connection, Table, project, name) };
        }
    }
}
