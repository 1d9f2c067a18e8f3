using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.Domain.Contracts.Quantitation.Results;
using GalleVan.Common.Domain.Contracts.Enums;
using GalleVan.Common.Domain.Quantitation.Results;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO
{
    /// <summary>
    /// The quantitation results of the projects in the database.
    /// </summary>
    public static class QuantitationResultDao
    {
        private const string Table = "quantitation_result";

        private sealed class Helper : XmlHelperBase<IQuantitationResult, QuantitationResult>
        {
        }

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
        public static IQuantitationResult Get(NpgsqlConnection connection, string project, string name)
        {
            return Helper.DeserializeContent(ContentTable.Get(connection, Table, project, name));
        }

        /// <summary>
        /// Writes the item under its name; an added item is inserted.
        /// </summary>
        public static void Create(NpgsqlConnection connection, string project, IQuantitationResult quantitationResult, EntityState state)
        {
            if (state == EntityState.Added)
            {
                ContentTable.Insert(connection, Table, project, quantitationResult.Name, Helper.SerializeContent(quantitationResult));
            }
        }

        /// <summary>
        /// Gives an item named with the first free &lt;name&gt;(N) of the project.
        /// </summary>
        public static IQuantitationResult GenerateNewName(NpgsqlConnection connection, string project, string name)
        {
            return new QuantitationResult { Name = ContentTable.GenerateNewName(connection, Table, project, name) };
        }
    }
}
