/*
 * Builds Table and Column objects by hand, with no database, and checks ClassName, the view and
 * DbContext key strings, and IsNullableValueType.
 */
using System;
using DatabaseToCode.Schema;
using Xunit;

namespace DatabaseToCode.Tests
{
    public class TableTests
    {
        [Fact]
        public void GivesTheKeyAndNameFormsOfGeneratedCode()
        {
            var table = new Table { DisplayName = "Order Line", PrimaryKeyName = "Id" };
            Assert.Equal("OrderLine", table.ClassName);
            Assert.Equal("Id", table.GetPrimaryKeyForView());
            table.PrimaryKeyName = "Id,Code";
            // For a composite key the view form keeps only the first name: "Id" from "Id,Code".
            Assert.Equal("Id", table.GetPrimaryKeyForView());

            // The DbContext form reads the key columns, not PrimaryKeyName, so with no columns it
            // is empty.
            Assert.Equal(String.Empty, table.GetPrimaryKeyForDbContext());
            table.Columns.Add("Id", new Column { DisplayName = "Id", IsKey = true });
            table.Columns.Add("Note", new Column { DisplayName = "Note" });
            table.Columns.Add("Line Code", new Column { DisplayName = "Line Code", IsKey = true });
            // Key columns come in insertion order, made safe ("Line Code" becomes LineCode), each
            // prefixed with "t." and joined by ", ", while Note is skipped.
            Assert.Equal("t.Id, t.LineCode", table.GetPrimaryKeyForDbContext());

            Assert.True(new Column { ManagedType = typeof(DateTime), AllowsNull = true }.IsNullableValueType);
            // String is a reference type, so allowing null does not make it a nullable value type.
            Assert.False(new Column { ManagedType = typeof(String), AllowsNull = true }.IsNullableValueType);
        }
    }
}
