/*
 * Describes a result column by name and alias, with its CLR type kept behind a get and set method
 * pair rather than a property.
 */
using System;

namespace ViewerWindows
{
    public sealed class ColumnInfo
    {
        private Type clrType;

        public string Name { get; set; }

        public Type GetClrType()
        {
            return clrType;
        }

        public void SetClrType(Type type)
        {
            clrType = type;
        }

        public string Alias { get; set; }
    }
}
