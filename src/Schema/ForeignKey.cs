/*
 * Holds one foreign key row: the referencing table and column, the table and column it points to,
 * and its delete rule.
 */
using System;

namespace DatabaseToCode.Schema
{
    public class ForeignKey
    {
        public String Name { get; set; }
        public String Table { get; set; }
        public String Column { get; set; }
        public String ConstraintTable { get; set; }
        public String ConstraintColumn { get; set; }
        public Boolean WillCascadeOnDelete { get; set; }
        public Boolean HasOptional { get; set; }
    }
}
