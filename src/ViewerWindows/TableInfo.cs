/*
 * Holds a table's name, its columns, its record count and the schema it belongs to, as plain
 * settable properties.
 */
namespace ViewerWindows
{
    public sealed class TableInfo
    {
        private string name;
        private System.Collections.Generic.List<ColumnInfo> columns;
        private long recordCount;
        private SchemaContext schema;

        public TableInfo(SchemaContext Schema, string Name)
        {
            this.Schema = Schema;
            this.Name = Name;
            // Columns starts as an empty list so callers can add to it without a null check.
            // RecordCount stays 0 until set.
            this.Columns = new System.Collections.Generic.List<ColumnInfo>();
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public System.Collections.Generic.List<ColumnInfo> Columns
        {
            get
            {
                return this.columns;
            }
            set
            {
                this.columns = value;
            }
        }

        /// <summary>
        /// A long, so counts beyond the int range fit.
        /// </summary>
        public long RecordCount
        {
            get
            {
                return this.recordCount;
            }
            set
            {
                this.recordCount = value;
            }
        }

        public SchemaContext Schema
        {
            get
            {
                return this.schema;
            }
            set
            {
                this.schema = value;
            }
        }
    }
}
