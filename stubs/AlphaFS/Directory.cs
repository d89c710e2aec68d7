// Stand-in for AlphaFS's Alphaleonis.Win32.Filesystem.Directory, compiled only when the build does
// not run on Windows: the package calls Win32, which is not there. It holds the one member that
// FileScanner calls and hands it on to System.IO.Directory.
using System.IO;

namespace Alphaleonis.Win32.Filesystem
{
    public static class Directory
    {
        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return System.IO.Directory.GetFiles(path, searchPattern, searchOption);
        }
    }
}
