/*
 * Checks how a loaded schema is queried. Each table's description must run and return its columns
 * and every row, even for names that need quoting. REGEXP must work on the connection, and blobs
 * must come back as BinaryData with a detected image type or none. Cells must keep their stored
 * types, and QueryResultModel's record count must be worded right. Load builds query.db in the
 * test folder and returns the schema of that single loaded file.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using DatabaseViewer.Core;
using ViewerWindows;
using Xunit;

/// <summary>
/// Opening a table, REGEXP, image types and the row count that a query tab shows.
/// </summary>
public sealed class QueryTests : TestFolder
{
    SchemaContext Load(string sql, params object[] values)
    {
        string path = CreateDatabase("query.db", sql, values);
        return new DatabaseLoader().LoadDatabases(new List<string> { path }).Single().Schema;
    }

    [Fact]
    public void OpenTableRunsItsDescriptionEvenWithSpacesAndQuotesInNames()
    {
        // The second table's name and first column hold a space and a double quote, written
        // doubled inside SQL quotes, so the stored names are odd " table and my "col.
        SchemaContext schema = Load(
            "CREATE TABLE plain (id INTEGER, label TEXT);" +
            "CREATE TABLE \"odd \"\" table\" (\"my \"\"col\" TEXT, other INTEGER);" +
            "INSERT INTO plain VALUES (1, @p0), (2, @p1);" +
            "INSERT INTO \"odd \"\" table\" VALUES (@p2, 7);",
            "one", "two", "x");

        foreach (TableInfo table in schema.Tables)
        {
            // Comparing each result's columns and row count with the loaded TableInfo shows that
            // DescribeTable quotes the names well enough for SQLite to accept them.
            DataTable result = DatabaseLoader.RunQuery(schema.GetConnection(), DatabaseLoader.DescribeTable(table));

            Assert.Equal(table.Columns.Select(c => c.Name), result.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(table.RecordCount, result.Rows.Count);
        }
        DataTable odd = DatabaseLoader.RunQuery(schema.GetConnection(), DatabaseLoader.DescribeTable(schema.Tables.Single(t => t.Name == "odd \" table")));
        Assert.Equal("x", odd.Rows[0]["my \"col"]);
    }

    [Fact]
    public void RegexpKeepsOnlyMatchingRows()
    {
        SchemaContext schema = Load("CREATE TABLE words (w TEXT); INSERT INTO words VALUES (@p0), (@p1), (@p2);", "apple", "banana", "cherry");

        using (var command = new SQLiteCommand("SELECT w FROM words WHERE w REGEXP @pattern ORDER BY w", schema.GetConnection()))
        {
            // SQLite has no built-in REGEXP function, so this passes only if one is bound to the
            // connection. The pattern matches banana by its leading b and cherry by its trailing
            // y, and apple by neither.
            command.Parameters.AddWithValue("@pattern", "^b|y$");
            using (var reader = command.ExecuteReader())
            {
                var words = new List<string>();
                while (reader.Read())
                {
                    words.Add(reader.GetString(0));
                }
                Assert.Equal(new[] { "banana", "cherry" }, words);
            }
        }
    }

    [Fact]
    public void BlobsCarryTheirImageType()
    {
        SchemaContext schema = Load(
            "CREATE TABLE blobs (id INTEGER, data BLOB); INSERT INTO blobs VALUES (1, @p0), (2, @p1), (3, @p2), (4, @p3);",
            new byte[] { 0x89, 0x50, 0x4E, 0x47 }, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 }, new byte[] { 0x01, 0x02, 0x03, 0x04 }, new byte[] { 0x89 });

        DataTable table = DatabaseLoader.RunQuery(schema.GetConnection(), "SELECT data FROM blobs ORDER BY id");

        var blobs = table.Rows.Cast<DataRow>().Select(r => (BinaryData)r["data"]).ToList();
        Assert.Equal(ImageType.Png, blobs[0].Signature.ImageType);
        Assert.Equal(ImageType.Jpeg, blobs[1].Signature.ImageType);
        // Other bytes, and a blob shorter than every signature, match none.
        Assert.Null(blobs[2].Signature);
        Assert.Null(blobs[3].Signature);
    }

    [Fact]
    public void NullAndDateCellsAreReadAsTheirColumnTypes()
    {
        SchemaContext schema = Load(
            "CREATE TABLE events (id INTEGER, at DATETIME, note TEXT); INSERT INTO events VALUES (1, @p0, NULL), (2, @p1, 'x'), (3, @p2, 'y');",
            "2024-01-02 03:04:05", 1700000000L, 2460000.5);

        // The description is joined to ORDER BY with no space, so this works only while
        // DescribeTable's text ends in whitespace.
        DataTable table = DatabaseLoader.RunQuery(schema.GetConnection(), DatabaseLoader.DescribeTable(schema.Tables.Single()) + "ORDER BY id");

        // One DATETIME column holds a text, an integer and a real value, and each comes back as
        // that stored type rather than converted to a date.
        Assert.Equal(new object[] { "2024-01-02 03:04:05", 1700000000L, 2460000.5 }, table.Rows.Cast<DataRow>().Select(r => r["at"]));
        Assert.Equal(System.DBNull.Value, table.Rows[0]["note"]);
    }

    [Fact]
    public void RowCountNamesTheRecords()
    {
        var model = new QueryResultModel();
        // With no Data set, the count reads as zero.
        Assert.Equal("0 records", model.RowCount);

        var table = new DataTable();
        table.Columns.Add("n", typeof(int));
        table.Rows.Add(1);
        // Data takes a DataView, which follows later changes to its table, so the count below
        // rises to 3 without Data being set again; only a count of 1 uses the singular "record".
        model.Data = table.DefaultView;
        Assert.Equal("1 record", model.RowCount);

        table.Rows.Add(2);
        table.Rows.Add(3);
        Assert.Equal("3 records", model.RowCount);
    }
}
