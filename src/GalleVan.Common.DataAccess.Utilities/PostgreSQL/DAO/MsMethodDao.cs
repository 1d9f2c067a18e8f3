using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.Domain.Contracts.Acquisition.MsMethod;
using GalleVan.Common.Domain.Contracts.Enums;
using GalleVan.Common.Domain.Acquisition.Methods;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO
{
    /// <summary>
    /// The MS methods of the projects in the database.
    /// </summary>
    public static class MsMethodDao
    {
        private const string Table = "ms_method";

        private static readonly MsMethodXmlHelper Helper = new MsMethodXmlHelper();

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
        public static IMsMethod Get(NpgsqlConnection connection, string project, string name)
        {
            return Helper.Deserialize(ContentTable.Get(connection, Table, project, name));
        }

        /// <summary>
        /// Writes the item under its name; an added item is inserted.
        /// </summary>
        public static void Create(NpgsqlConnection connection, string project, IMsMethod msMethod, EntityState state)
        {
            if (state == EntityState.Added)
            {
                ContentTable.Insert(connection, Table, project, msMethod.Name, Helper.Serialize(msMethod));
            }
        }

        /// <summary>
        /// Gives an item named with the first free &lt;name&gt;(N) of the project.
        /// </summary>
        public static IMsMethod GenerateNewName(NpgsqlConnection connection, string project, string name)
        {
            return new MsMethod { Name = ContentTable.GenerateNewName(connection, Table, project, name) };
        }
    }
}
