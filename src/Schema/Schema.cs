/*
 * Holds everything DatabaseAnalyser reads: the tables keyed by raw table name and the foreign keys
 * keyed by constraint name.
 */
using System;
using System.Collections.Generic;

namespace DatabaseToCode.Schema
{
    public class Schema
    {
        public Schema()
        {
            this.Tables = new Dictionary<String, Table>();
            this.ForeignKeys = new Dictionary<string, ForeignKey>();
        }

        public string Name { get; set; }

        public Dictionary<String, Table> Tables { get; private set; }

        public Dictionary<String, ForeignKey> ForeignKeys { get; set; }
    }
}
