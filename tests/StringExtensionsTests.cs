/*
 * Checks the helpers that turn schema names into code names.
 */
using DatabaseToCode.ExtensionMethods;
using Xunit;

namespace DatabaseToCode.Tests
{
    public class StringExtensionsTests
    {
        [Fact]
        public void MakesCodeNamesFromSchemaNames()
        {
            Assert.Equal("Categories", "Category".Plurialize());
            // A word already plural, or already singular, comes back unchanged.
            Assert.Equal("People", "People".Plurialize());
            Assert.Equal("Category", "Categories".Singuliarize());
            Assert.Equal("Person", "Person".Singuliarize());
            Assert.Equal("orderLine", "OrderLine".Kamelize());
            Assert.Equal("CustomerName", "Customer Name".Safe());
            // In these cases the first argument is prefixed only when the word equals the last
            // argument, "Order"; "Customer" stays as it is.
            Assert.Equal("ParentOrder", "Order".SafeForeignKeyProperty("Parent", "Order"));
            Assert.Equal("Customer", "Customer".SafeForeignKeyProperty("Parent", "Order"));
        }
    }
}
