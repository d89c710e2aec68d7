using System.Collections.Generic;

namespace DatabaseViewer
{
    /// <summary>
    /// The schema of the open databases as it is written to JSON: each database with its tables
    /// and their columns.
    /// </summary>
    public sealed class DatabaseManifest
    {
        public List<DatabaseDescriptor> Databases { get; set; }

        public sealed class DatabaseDescriptor
        {
            public string Filename { get; set; }
            public List<TableDescriptor> Tables { get; set; }
        }

        public sealed class TableDescriptor
        {
            public string Name { get; set; }
            public List<ColumnDescriptor> Columns { get; set; }
        }

        public sealed class ColumnDescriptor
        {
            public string Name { get; set; }
            public string DataType { get; set; }
        }
    }
}
