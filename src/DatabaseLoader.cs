using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using DatabaseViewer.Core;
using ViewerWindows;

/// <summary>
/// A class used to examine a SQLite database
/// </summary>
public sealed class DatabaseLoader
{
    private CancellationToken _cancellationToken;

    /// <summary>
    /// Initializes a new instance of the <see cref="DatabaseLoader"/> class
    /// </summary>
    public DatabaseLoader()
    {
        _cancellationToken = CancellationToken.None;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DatabaseLoader"/> class
    /// </summary>
    /// <param name="cancellationToken">The token used to cancel the current operation</param>
    public DatabaseLoader(CancellationToken cancellationToken)
    {
        _cancellationToken = cancellationToken;
    }

    /// <summary>
    /// Reads SQLite database files
    /// </summary>
    /// <param name="files">Full file paths to the SQLite databases</param>
    public List<DatabaseFile> LoadDatabases(List<string> files)
    {
        // Every file is copied to a temporary location first, so the original is never opened by
        // SQLite; the copies are deleted in the finally block even when a load fails or is
        // cancelled.
        var fileCache = new TempFileManager();
        var sqliteFiles = new List<DatabaseFile>();
        try
        {
            foreach (string file in files)
            {
                // Cancellation is checked once per file, so a file already being read finishes
                // before the request takes effect.
                _cancellationToken.ThrowIfCancellationRequested();
                // Paths that do not exist are skipped silently, so the result can hold fewer
                // entries than the input list.
                if (File.Exists(file))
                {
                    var connectionPath = fileCache.CopyFileToTemp(file);
                    var dbFile = new DatabaseFile { Filename = Path.GetFileName(file), Path = file };
                    dbFile.Schema = GetSchema(dbFile, connectionPath);
                    sqliteFiles.Add(dbFile);
                }
            }
        }
        finally
        {
            fileCache.CleanUp();
        }

        return sqliteFiles;
    }

    /// <summary>
    /// Creates a schema for the specified database file
    /// </summary>
    /// <param name="file">The database file</param>
    /// <param name="filePath">The full file path to the file</param>
    private static SchemaContext GetSchema(DatabaseFile file, string filePath)
    {
        // The temporary copy is opened read-only and must already exist; FailIfMissing stops
        // SQLite from creating an empty database at that path.
        var fileConnection = new SQLiteConnection(new SQLiteConnectionStringBuilder
        {
            DataSource = filePath,
            FailIfMissing = true,
            ReadOnly = true
        }.ConnectionString);
        try
        {
            fileConnection.Open();
            var schema = new SchemaContext(file);
            using (var cmd = new SQLiteCommand(fileConnection))
            {
                cmd.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
                cmd.CommandType = CommandType.Text;
                using (var read = cmd.ExecuteReader())
                {
                    while (read.Read())
                    {
                        schema.Tables.Add(new TableInfo(schema, read["name"].ToString()));
                    }
                }
            }

            // Get the record counts and the column info
            foreach (var table in schema.Tables)
            {
                using (var cmd = new SQLiteCommand(fileConnection))
                {
                    // Table names come from the file itself, so they are quoted before being put
                    // into the query text.
                    cmd.CommandText = string.Format("select count(*) from {0}", QuoteIdentifier(table.Name));
                    cmd.CommandType = CommandType.Text;
                    using (var read = cmd.ExecuteReader())
                    {
                        // A count query always returns exactly one row, so the result of Read is
                        // not checked.
                        read.Read();
                        table.RecordCount = read.GetInt64(0);
                    }
                }

                using (var cmd = new SQLiteCommand(fileConnection))
                {
                    // The select is only executed to read the result schema; no rows are fetched.
                    cmd.CommandText = string.Format("select * from {0}", QuoteIdentifier(table.Name));
                    cmd.CommandType = CommandType.Text;
                    using (var read = cmd.ExecuteReader())
                    {
                        foreach (DataRow row in read.GetSchemaTable().Rows)
                        {
                            var name = Convert.ToString(row["ColumnName"]);

                            var type = Convert.ToString(row["DataTypeName"]);

                            var dataType = (Type)row["DataType"];

                            var dbcol = new ColumnInfo
                            {
                                Name = name,
                                Alias = type
                            };
                            dbcol.SetClrType(dataType);
                            table.Columns.Add(dbcol);
                        }
                    }
                }
            }

            // The whole database is copied into memory before the file connection is disposed, so
            // later queries keep working after the temporary copy has been deleted in
            // LoadDatabases.
            var memoryConnection = new SQLiteConnection("Data Source=:memory:");

            // Open the memory database
            memoryConnection.Open();

            // Backup the file database to the memory database
            fileConnection.BackupDatabase(memoryConnection, "main", "main", -1, null, 0);

            // The schema keeps the in-memory connection open; it is not disposed here.
            schema.SetConnection(memoryConnection);

            // Register the REGEXP function
            SqliteExtensions.RegisterSqliteFunction(memoryConnection, new RegexFunction());

            return schema;
        }
        finally
        {
            fileConnection.Dispose();
        }
    }

    /// <summary>
    /// Runs a query and reads its result into a table
    /// </summary>
    /// <param name="connection">The connection</param>
    /// <param name="query">The query text</param>
    public static DataTable RunQuery(SQLiteConnection connection, string query)
    {
        using (var cmd = new SQLiteCommand(connection))
        {
            cmd.CommandText = query;
            cmd.CommandType = CommandType.Text;
            using (var read = cmd.ExecuteReader())
            {
                return ReadTable(read);
            }
        }
    }

    /// <summary>
    /// Builds the select text for a table
    /// </summary>
    /// <param name="table">The table</param>
    public static string DescribeTable(TableInfo table)
    {
        // One column per line with a comma after every column except the last, each name quoted.
        // For example, columns a and b give "\"a\"," then "\"b\"".
        var builder = new StringBuilder("SELECT");
        builder.AppendLine();
        int index = 1;
        foreach (var column in table.Columns)
        {
            builder.Append(QuoteIdentifier(column.Name));
            if (index < table.Columns.Count)
            {
                builder.Append(',');
            }

            builder.AppendLine();
            index++;
        }

        builder.AppendLine("FROM");
        builder.AppendLine(QuoteIdentifier(table.Name));
        return builder.ToString();
    }

    /// <summary>
    /// Reads all rows of a reader into a table
    /// </summary>
    /// <param name="reader">The reader</param>
    private static DataTable ReadTable(DbDataReader reader)
    {
        var schemaTable = reader.GetSchemaTable();
        var table = new DataTable();
        var columns = new List<DataColumn>();
        if (schemaTable != null)
        {
            foreach (DataRow row in schemaTable.Rows)
            {
                var name = Convert.ToString(row["ColumnName"]);
                var type = (Type)row["DataType"];
                // Date columns are exposed as the raw value SQLite stores (an integer, a real or
                // text), so the table's column type is object to take whichever ReadValue returns.
                if (type == typeof(DateTime))
                {
                    type = typeof(object);
                }

                // Binary columns are wrapped in BinaryData, which carries the detected file
                // signature used later by the image loader.
                if (type == typeof(byte[]))
                {
                    type = typeof(BinaryData);
                }

                var column = new DataColumn(name, type);
                // Any column may hold NULL in SQLite whatever its declared type, so every column
                // accepts DBNull.
                column.AllowDBNull = true;
                columns.Add(column);
                table.Columns.Add(column);
            }
        }

        while (reader.Read())
        {
            var newRow = table.NewRow();
            for (int i = 0; i < columns.Count; i++)
            {
                newRow[columns[i]] = ReadValue(reader, table.Columns[i].DataType, i);
            }

            table.Rows.Add(newRow);
        }

        return table;
    }

    /// <summary>
    /// Reads a single value from a reader
    /// </summary>
    /// <param name="reader">The reader</param>
    /// <param name="type">The column type</param>
    /// <param name="ordinal">The column index</param>
    private static object ReadValue(DbDataReader reader, Type type, int ordinal)
    {
        if (reader.IsDBNull(ordinal))
        {
            return DBNull.Value;
        }

        // This check must agree with the type mapping in ReadTable, or the DataRow would reject
        // the value's type.
        if (reader.GetFieldType(ordinal) == typeof(DateTime))
        {
            // Read by storage class, as GetValue would parse the value as a date.
            switch (((SQLiteDataReader)reader).GetFieldAffinity(ordinal))
            {
                case TypeAffinity.Double:
                    return reader.GetDouble(ordinal);
                case TypeAffinity.Text:
                    return reader.GetString(ordinal);
                default:
                    return reader.GetInt64(ordinal);
            }
        }

        if (reader.GetFieldType(ordinal) == typeof(byte[]))
        {
            var data = (byte[])reader[ordinal];
            FileSignature signature = FileSignatureRegistry.Instance().Identify(data);
            return new BinaryData { Data = data, Signature = signature };
        }

        return reader[ordinal];
    }

    /// <summary>
    /// Quotes a table name for use in a query
    /// </summary>
    /// <param name="name">The table name</param>
    private static string QuoteIdentifier(string name)
    {
        // Embedded double quotes are doubled, so a name such as a"b becomes "a""b".
        return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// The REGEXP function
    /// </summary>
    /// <remarks>SQLite calls regexp(pattern, value) for "value REGEXP pattern".</remarks>
    [SQLiteFunction(Name = "REGEXP", Arguments = 2, FuncType = FunctionType.Scalar)]
    public sealed class RegexFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            return Regex.IsMatch(Convert.ToString(args[1]), Convert.ToString(args[0]));
        }
    }
}
