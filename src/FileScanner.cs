/*
 * Finds files under a folder whose leading bytes equal a fixed signature. FindDatabaseFiles first
 * gathers paths through GetFilesFromPath, which checks the constructor's cancellation token at
 * every directory it enters. It then tests each path with IsDatabaseFile and keeps the matches.
 * Unreadable files and unlistable directories are skipped silently, while cancellation propagates
 * as OperationCanceledException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Alphaleonis.Win32.Filesystem;


public sealed class FileScanner
{
    private CancellationToken canceltoken;

    public FileScanner(CancellationToken ct)
    {
        canceltoken = ct;
    }

    private static string sqliteSignature = StringTable.GetString(-24639145);

    /// <summary>
    /// Built once when the type is initialized; its length decides how many header bytes
    /// IsDatabaseFile reads.
    /// </summary>
    private static byte[] sqliteSignatureBytes = AppUtilities.HexToBytes(sqliteSignature);

    public List<string> FindDatabaseFiles(string folder, bool recurse)
    {
        List<string> files = GetFilesFromPath(folder, recurse);

        List<string> signatureMatchedFiles = new List<string>();
        foreach (string s in files)
        {
            try
            {
                // An exception while opening or reading one file drops only that file from the
                // result.
                if (IsDatabaseFile(s))
                    signatureMatchedFiles.Add(s);
            }
            catch
            {
            }
        }
        return signatureMatchedFiles;
    }
    
    public static bool IsDatabaseFile(string file)
    {
        BinaryReader br = new BinaryReader(System.IO.File.OpenRead(file));
        try
        {
            // The length must strictly exceed the signature's, so a file exactly as long as the
            // signature returns false.
            if (br.BaseStream.Length > sqliteSignatureBytes.Length)
            {
                var header = br.ReadBytes(sqliteSignatureBytes.Length);
                return ByteArrayComparer.AreEqual(header, sqliteSignatureBytes);
            }
        } 
        finally
        {
            br.Dispose();
        }
        return false;
    }

    private List<string> GetFilesFromPath(string path, bool recurse)
    {
        List<string> allFiles = new List<string>();
        
        canceltoken.ThrowIfCancellationRequested();
        try
        {
            allFiles = Alphaleonis.Win32.Filesystem.Directory.GetFiles(path, "*.*", SearchOption.TopDirectoryOnly).ToList();

            if (recurse)
            {
                List<string> subDirectories = System.IO.Directory.GetDirectories(path).ToList();
                foreach (string d in subDirectories)
                    allFiles.AddRange(GetFilesFromPath(d, recurse));
            }
        }
        catch (System.Exception ex)
        {
            // Cancellation is rethrown so the caller's task ends canceled; any other error returns
            // the files gathered so far, which is empty if this directory's own listing failed.
            if (ex is System.OperationCanceledException)
                throw;
        }
        return allFiles;
    }
}
