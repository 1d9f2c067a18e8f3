using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.Domain.Contracts.Quantitation.Methods;
using GalleVan.Common.Domain.Contracts.Enums;
using GalleVan.Common.Domain.Quantitation.Methods;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO
{
    /// <summary>
    /// The quantitation methods of the projects in the database.
    /// </summary>
    public static class QuantitationMethodDao
    {
        private const string Table = "quantitation_method";

        private sealed class Helper : XmlHelperBase<IQuantitationMethod, QuantitationMethod>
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
        public static IQuantitationMethod Get(NpgsqlConnection connection, string project, string name)
        {
            return Helper.DeserializeContent(ContentTable.Get(connection, Table, project, name));
        }

        /// <summary>
        /// Writes the item under its name; an added item is inserted.
        /// </summary>
        public static void Create(NpgsqlConnection connection, string project, IQuantitationMethod quantitationMethod, EntityState state)
        {
            if (state == EntityState.Added)
            {
                ContentTable.Insert(connection, Table, project, quantitationMethod.Name, Helper.SerializeContent(quantitationMethod));
            }
        }

        /// <summary>
        /// Gives an item named with the first free &lt;name&gt;(N) of the project.
        /// </summary>
        public static IQuantitationMethod GenerateNewName(NpgsqlConnection connection, string project, string name)
        {
            return new QuantitationMethod { Name = ContentTable.GenerateNewName(connection, Table, project, name) };
        }
    }
}
