namespace BelvoTro.Utilities
{
    /// <summary>
    /// A SQL database connection.
    /// </summary>
    public abstract class SqlDatabase
    {
        public abstract bool IsConnected { get; }

        /// <summary>
        /// Opens the database at path, closing any open one first.
        /// </summary>
        public abstract void Connect(string path);
    }
}
