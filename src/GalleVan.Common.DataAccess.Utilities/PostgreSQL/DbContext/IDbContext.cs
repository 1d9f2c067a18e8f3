using System;
using Npgsql;

namespace GalleVan.Common.DataAccess.Utilities.PostgreSQL.DbContext
{
    /// <summary>
    /// An open connection to the project database.
    /// </summary>
    public interface IDbContext : IDisposable
    {
        /// <summary>
        /// Gets the open connection.
        /// </summary>
        NpgsqlConnection Connection { get; }
    }
}
