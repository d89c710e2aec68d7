/*
 * Describes one loaded database as a tree node: its path, file name and schema.
 */
namespace ViewerWindows
{
    #region public class DatabaseFile 
    public sealed class DatabaseFile
    {
        public DatabaseFile() { IsDatabase = true; }

        public string Path { get; set; }
        public string Filename { get; set; }
        public SchemaContext Schema { get; set; }
        /// <summary>
        /// Only the constructor sets this, so every instance reports true.
        /// </summary>
        public bool IsDatabase { get; private set; }
    }
    #endregion
}
