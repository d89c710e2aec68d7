using System;
using System.IO;

/// <summary>
/// Useful application directory utilities
/// </summary>
public static class AppPaths
{
    private static string _applicationDirName = "DatabaseViewer";
    private static string _configDirName = "config";
    private static string _tempDirName = "styles";

    /// <summary>
    /// Creates all application directories
    /// </summary>
    public static void EnsureDirectories()
    {
        // Folders are created parent first, because each path is built on top of the one before
        // it.
        string baseDir = GetBaseFolder();
        if (!Directory.Exists(baseDir))
        {
            Directory.CreateDirectory(baseDir);
        }

        string configDir = GetConfigFolder();
        if (!Directory.Exists(configDir))
        {
            Directory.CreateDirectory(configDir);
        }

        string tempDir = GetTempFolder();
        if (!Directory.Exists(tempDir))
        {
            Directory.CreateDirectory(tempDir);
        }
    }

    /// <summary>
    /// Gets the base folder
    /// </summary>
    public static string GetBaseFolder()
    {
        // The path is joined with the directory separator character; for example,
        // base\config\styles ends up nested three levels below local app data.
        return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + _applicationDirName;
    }

    /// <summary>
    /// Gets the config folder
    /// </summary>
    public static string GetConfigFolder()
    {
        return GetBaseFolder() + Path.DirectorySeparatorChar + _configDirName;
    }

    /// <summary>
    /// Gets the folder that holds the temporary copies
    /// </summary>
    public static string GetTempFolder()
    {
        return GetConfigFolder() + Path.DirectorySeparatorChar + _tempDirName;
    }
}
