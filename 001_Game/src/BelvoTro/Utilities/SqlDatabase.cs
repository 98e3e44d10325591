using System.Collections.Generic;
using System.Data;

namespace BelvoTro.Utilities
{
    /// <summary>
    /// A SQL database connection. The SQL text is run as given; values go in as named parameters
    /// ("@name" in the text, "@name" or "name" as key).
    /// </summary>
    public abstract class SqlDatabase
    {
        public abstract bool IsConnected { get; }

        /// <summary>
        /// Opens the database at path, closing any open one first.
        /// </summary>
        public abstract void Connect(string path);

        /// <summary>
        /// The rows the query returns, with one column per result column.
        /// </summary>
        public abstract DataTable ExecuteQuery(string sql, IDictionary<string, object> parameters = null);

        /// <summary>
        /// Runs a statement; returns the number of rows it changed.
        /// </summary>
        public abstract int ExecuteNonQuery(string sql, IDictionary<string, object> parameters = null);
    }
}
