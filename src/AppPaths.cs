using System;
using System.IO;

/// <summary>
/// Useful application directory utilities
/// </summary>
public static class AppPaths
{
    private static string _applicationDirName = "DatabaseViewer";
    private static string _configDirName = "config";
    private static string _styleDirName = "styles";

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

        string configDir = GetCacheFolder();
        if (!Directory.Exists(configDir))
        {
            Directory.CreateDirectory(configDir);
        }

        string stylesFolder = GetLogFolder();
        if (!Directory.Exists(stylesFolder))
        {
            Directory.CreateDirectory(stylesFolder);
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
    /// Gets the cache folder
    /// </summary>
    public static string GetCacheFolder()
    {
        return GetBaseFolder() + Path.DirectorySeparatorChar + _configDirName;
    }

    /// <summary>
    /// Gets the log folder
    /// </summary>
    public static string GetLogFolder()
    {
        return GetCacheFolder() + Path.DirectorySeparatorChar + _styleDirName;
    }
}
