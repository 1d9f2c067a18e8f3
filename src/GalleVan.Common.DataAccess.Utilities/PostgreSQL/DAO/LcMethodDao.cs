using GalleVan.Common.DataAccess.Utilities.Xml;
using GalleVan.Common.Domain.Contracts.Acquisition.LcMethod;
using GalleVan.Common.Domain.Contracts.Enums;
using GalleVan.Common.Domain.Acquisition.Methods;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DAO
{
    /// <summary>
    /// The LC methods of the projects in the database.
    /// </summary>
    public static class LcMethodDao
    {
        private const string Table = "lc_method";

        private static readonly LcMethodXmlHelper Helper = new LcMethodXmlHelper();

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
        public static ILcMethod Get(NpgsqlConnection connection, string project, string name)
        {
            return Helper.Deserialize(ContentTable.Get(connection, Table, project, name));
        }

        /// <summary>
        /// Writes the item under its name; an added item is inserted.
        /// </summary>
        public static void Create(NpgsqlConnection connection, string project, ILcMethod lcMethod, EntityState state)
        {
            if (state == EntityState.Added)
            {
                ContentTable.Insert(connection, Table, project, lcMethod.Name, Helper.Serialize(lcMethod));
            }
        }

        /// <summary>
        /// Gives an item named with the first free &lt;name&gt;(N) of the project.
        /// </summary>
        public static ILcMethod GenerateNewName(NpgsqlConnection connection, string project, string name)
        {
            return new LcMethod { Name = ContentTable.GenerateNewName(connection, Table, project, name) };
        }
    }
}
