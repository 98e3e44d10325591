using System.Data;
using Microsoft.Data.Sqlite;

namespace BelvoTro.Utilities
{
    /// <summary>
    /// A SQLite database file (or ":memory:") through Microsoft.Data.Sqlite.
    /// </summary>
    public class SQLiteDB : SqlDatabase
    {
        private SqliteConnection _connection;

        public override bool IsConnected => _connection != null && _connection.State == ConnectionState.Open;

        public override void Connect(string path)
        {
            _connection?.Dispose();
            _connection = null;
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            connection.Open();
            _connection = connection;
        }
    }
}
