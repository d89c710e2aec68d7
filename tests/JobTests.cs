/*
 * Runs the four jobs end to end against real SQLite files made in each test's own folder. The jobs
 * are loading files into schema objects, scanning a folder for databases, running a query whose
 * binary cells come back typed, and exporting the schema as JSON. Each test builds its databases
 * through CreateDatabase and checks only what the loader, scanner, query runner or exporter hand
 * back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using DatabaseViewer.Core;
using Newtonsoft.Json.Linq;
using ViewerWindows;
using Xunit;

/// <summary>
/// One test for each job: open a file, scan a folder, run a query, export the schema.
/// </summary>
public sealed class JobTests : TestFolder
{
    static readonly byte[] PngBytes = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

    /// <summary>
    /// Puts one row in files and two in notes, so the record counts checked after loading are 1 and
    /// 2; the files row holds PngBytes for the query test.
    /// </summary>
    string CreateFilesDatabase(string name)
    {
        return CreateDatabase(name,
            "CREATE TABLE files (id INTEGER PRIMARY KEY, name TEXT, content BLOB);" +
            "CREATE TABLE notes (body TEXT);" +
            "INSERT INTO files (name, content) VALUES (@p0, @p1);" +
            "INSERT INTO notes VALUES (@p2), (@p3);",
            "logo.png", PngBytes, "first", "second");
    }

    [Fact]
    public void OpenFileReadsTablesCountsAndColumns()
    {
        string path = CreateFilesDatabase("one.db");

        // The second path names no file, and the single result shows the loader drops it instead
        // of failing the whole load.
        var databases = new DatabaseLoader().LoadDatabases(new List<string> { path, Path.Combine(Folder, "missing.db") });

        DatabaseFile database = Assert.Single(databases);
        Assert.Equal("one.db", database.Filename);
        Assert.Equal(path, database.Path);
        TableInfo files = database.Schema.Tables.Single(t => t.Name == "files");
        Assert.Equal(1, files.RecordCount);
        Assert.Equal(new[] { "id", "name", "content" }, files.Columns.Select(c => c.Name));
        // Alias carries each column's declared type, in declared order.
        Assert.Equal(new[] { "INTEGER", "TEXT", "BLOB" }, files.Columns.Select(c => c.Alias));
        Assert.Equal(2, database.Schema.Tables.Single(t => t.Name == "notes").RecordCount);
    }

    [Fact]
    public void ScanFolderFindsDatabasesWithAndWithoutSubfolders()
    {
        CreateFilesDatabase("top.db");
        Directory.CreateDirectory(Path.Combine(Folder, "sub"));
        CreateFilesDatabase(Path.Combine("sub", "nested.db"));
        // A zero-byte file is added so the counts below show it is not reported: without
        // subfolders only top.db is found, and with them top.db and sub/nested.db, giving 2.
        File.WriteAllBytes(Path.Combine(Folder, "empty.db"), new byte[0]);

        Assert.Single(new FileScanner(CancellationToken.None).FindDatabaseFiles(Folder, false));
        Assert.Equal(2, new FileScanner(CancellationToken.None).FindDatabaseFiles(Folder, true).Count);
        // An already-cancelled token makes the scan throw rather than return a partial list.
        Assert.Throws<OperationCanceledException>(() => new FileScanner(new CancellationToken(true)).FindDatabaseFiles(Folder, true));
    }

    [Fact]
    public void RunQueryReadsRowsAndBlobsAfterTheFileIsGone()
    {
        string path = CreateFilesDatabase("one.db");
        SchemaContext schema = new DatabaseLoader().LoadDatabases(new List<string> { path }).Single().Schema;
        // Deleting the source before the query shows that the schema's connection no longer needs
        // the original path.
        File.Delete(path);

        DataTable table = DatabaseLoader.RunQuery(schema.GetConnection(), "SELECT name, content FROM files");

        DataRow row = Assert.Single(table.Rows.Cast<DataRow>());
        Assert.Equal("logo.png", row["name"]);
        var blob = Assert.IsType<BinaryData>(row["content"]);
        Assert.Equal(PngBytes, blob.Data);
        Assert.Equal("PNG", blob.Signature.Name);
        // Hex puts a dash between bytes, the form Globals.HexByteDelimiter describes.
        Assert.Equal("89-50-4E", blob.Signature.Hex);
        Assert.Equal("PNG", blob.Signature.FirstExtension);
    }

    [Fact]
    public void ExportSchemaWritesTablesAndColumnsSortedByName()
    {
        string path = CreateDatabase("export.db", "CREATE TABLE zeta (b TEXT, a INTEGER); CREATE TABLE alpha (c REAL);");
        var databases = new DatabaseLoader().LoadDatabases(new List<string> { path });
        string json = Path.Combine(Folder, "schema.json");

        AppUtilities.ExportSchemaToJson(databases, json);

        JToken database = JObject.Parse(File.ReadAllText(json))["Databases"].Single();
        Assert.Equal("export.db", (string)database["Filename"]);
        // zeta is created first but alpha comes out first, so tables are sorted by name; zeta is
        // therefore at index 1 below, and its columns come back as a then b, against their
        // declared order b then a.
        Assert.Equal(new[] { "alpha", "zeta" }, database["Tables"].Select(t => (string)t["Name"]));
        JToken zeta = database["Tables"][1];
        Assert.Equal(new[] { "a", "b" }, zeta["Columns"].Select(c => (string)c["Name"]));
        Assert.Equal(new[] { "INTEGER", "TEXT" }, zeta["Columns"].Select(c => (string)c["DataType"]));
    }
}
