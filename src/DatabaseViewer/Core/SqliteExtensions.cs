using System;
using System.Data.SQLite;

namespace DatabaseViewer.Core
{
    /// <summary>
    /// Helpers for SQLite connections.
    /// </summary>
    public static class SqliteExtensions
    {
        /// <summary>
        /// Binds a function to one connection, under the name, argument count and kind given by
        /// the SQLiteFunctionAttribute on its class.
        /// </summary>
        public static void RegisterSqliteFunction(SQLiteConnection connection, SQLiteFunction function)
        {
            var attribute = (SQLiteFunctionAttribute)Attribute.GetCustomAttribute(function.GetType(), typeof(SQLiteFunctionAttribute));
            connection.BindFunction(attribute, function);
        }
    }
}
