using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

// The loader empties the shared temp folder after each load, so loads must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A temporary folder for one test, with the application folders created as the start creates them.
/// </summary>
public abstract class TestFolder : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

    protected TestFolder()
    {
        Directory.CreateDirectory(Folder);
        AppPaths.EnsureDirectories();
    }

    /// <summary>
    /// Creates a database file in the folder and runs the SQL on it, with the values bound as @p0, @p1, ...
    /// </summary>
    protected string CreateDatabase(string name, string sql, params object[] values)
    {
        string path = Path.Combine(Folder, name);
        using (var connection = new SQLiteConnection("Data Source=" + path))
        {
            connection.Open();
            using (var command = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                command.ExecuteNonQuery();
            }
        }
        return path;
    }

    public void Dispose()
    {
        Directory.Delete(Folder, true);
    }
}
