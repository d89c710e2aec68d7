/*
 * Holds per-database state: the DatabaseFile, a table list that starts empty, and a SQLite
 * connection that stays null until SetConnection is called. Nothing here opens or disposes the
 * connection.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using ViewerWindows;

public sealed class SchemaContext
{
	List<TableInfo> _tables;
	SQLiteConnection _connection;
	DatabaseFile _database;

	public SchemaContext(DatabaseFile database)
	{
		Database = database;
		Tables = new List<TableInfo>();
	}

	public List<TableInfo> Tables
	{
		get { return _tables; }
		set { _tables = value; }
	}

	public SQLiteConnection GetConnection()
	{
		return _connection;
	}
	public void SetConnection(SQLiteConnection connection)
	{
		_connection = connection;
	}

	public DatabaseFile Database
	{
		get { return _database; }
		set { _database = value; }
	}
}
