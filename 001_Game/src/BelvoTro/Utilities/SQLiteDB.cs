/*
 * Implements SqlDatabase on a single SqliteConnection. Connect opens the connection. Both execute
 * methods build a parameterized command through createCommand, which throws until the connection
 * is open. ExecuteQuery copies every result row into a DataTable whose columns are all typed
 * object, so callers get each value as the provider returns it.
 */
using System;
using System.Collections.Generic;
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
            // The earlier connection is disposed and the field cleared before opening. If Open
            // throws, IsConnected then reports false instead of pointing at the old connection.
            _connection?.Dispose();
            _connection = null;
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            connection.Open();
            _connection = connection;
        }

        public override DataTable ExecuteQuery(string sql, IDictionary<string, object> parameters = null)
        {
            using (SqliteCommand command = createCommand(sql, parameters))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                var table = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                return table;
            }
        }

        public override int ExecuteNonQuery(string sql, IDictionary<string, object> parameters = null)
        {
            using (SqliteCommand command = createCommand(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        private SqliteCommand createCommand(string sql, IDictionary<string, object> parameters)
        {
            if (!IsConnected)
                throw new InvalidOperationException("The database is not connected.");
            SqliteCommand command = _connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                foreach (var pair in parameters)
                {
                    // A key with no prefix gets "@", so "id" and "@id" both bind to @id in the
                    // SQL. Keys starting with "$" or ":" are kept as they are.
                    string name = pair.Key.StartsWith("@") || pair.Key.StartsWith("$") || pair.Key.StartsWith(":") ? pair.Key : "@" + pair.Key;
                    // A null value goes in as DBNull.Value, which ADO.NET parameters need to send
                    // SQL NULL.
                    command.Parameters.AddWithValue(name, pair.Value ?? DBNull.Value);
                }
            }
            return command;
        }
    }
}
