/*
 * Holds one database column as read by DatabaseAnalyser, with its database name, its .NET type and
 * whether it allows null or is part of a key.
 */
using System;

namespace DatabaseToCode.Schema
{
    public class Column
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string FieldName
        {
            get
            {
                // "Unit Price" gives the field name "UnitPrice".
                return this.DisplayName.Replace(" ", String.Empty);
            }
        }

        public string DatabaseType { get; set; }
        public Int32? MaxLength { get; set; }
        public Type ManagedType { get; set; }
        public Boolean AllowsNull { get; set; }
        public Boolean IsKey { get; set; }
        public int Ordinal { get; set; }

        /// <summary>
        /// Throws if ManagedType has not been set yet.
        /// </summary>
        public Boolean IsNullableValueType { get { return this.ManagedType.IsValueType && this.AllowsNull; } }
    }
}
