/*
 * Holds one table with its columns keyed by raw column name, and builds key text used when
 * generating code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DatabaseToCode.Schema
{
    public class Table
    {
        public Table()
        {
            this.Columns = new Dictionary<string, Column>();
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string ClassName
        {
            get
            {
                return this.DisplayName.Replace(" ", String.Empty);
            }
        }


        public Dictionary<String, Column> Columns { get; private set; }

        /// <summary>
        /// Holds key column names joined by commas, or the empty string for a table without a key.
        /// </summary>
        public string PrimaryKeyName { get; set; }

        public string GetPrimaryKeyForView()
        {
            // "OrderId,LineNo" gives "OrderId". A null PrimaryKeyName throws here.
            if (this.PrimaryKeyName.Contains(',')) return this.PrimaryKeyName.Split(new char[] { ',' })[0];
            return this.PrimaryKeyName;
        }

        public string GetPrimaryKeyForDbContext()
        {
            var keys = new List<string>();
            // Two key columns give "t.OrderId, t.LineNo", in the order the Columns dictionary
            // returns them.
            this.Columns.Where(c => c.Value.IsKey).ToList().ForEach(c => { keys.Add("t." + c.Value.FieldName); });
            return String.Join(", ", keys);
        }
    }
}
