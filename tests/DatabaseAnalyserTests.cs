/*
 * Builds a small schema over a live connection, runs DatabaseAnalyser on it and checks the report.
 * The schema has two tables joined by a cascading foreign key, a table with no key and a view. The
 * setup DDL is PostgreSQL with double-quoted names, sent through the connection's own command.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using Xunit;

namespace DatabaseToCode.Tests
{
    /// <summary>
    /// Runs against the database that CONNECTION_STRING names: run the tests through stubs/sqlserver.sh.
    /// </summary>
    public class DatabaseAnalyserTests
    {
        [Fact]
        public void AnalysesTablesColumnsAndKeys()
        {
            var connectionString = Environment.GetEnvironmentVariable("CONNECTION_STRING");
            Assert.False(String.IsNullOrEmpty(connectionString), "CONNECTION_STRING is unset: run the tests through stubs/sqlserver.sh");
            // The factory is registered before Analyse runs, under the invariant name passed to
            // DatabaseAnalyser.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);
            using (var connection = SqlClientFactory.Instance.CreateConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                var command = connection.CreateCommand();
                // The drops let the test rerun on the same database: the view goes first because
                // it depends on Order, and OrderLine is dropped with Order, which it references.
                command.CommandText = @"DROP VIEW IF EXISTS ""OrderView"";
                    DROP TABLE IF EXISTS ""OrderLine"", ""Order"", ""Note"";
                    CREATE TABLE ""Order"" (""Id"" int PRIMARY KEY, ""Customer Name"" varchar(40) NOT NULL, ""Placed"" timestamp);
                    CREATE TABLE ""OrderLine"" (""Id"" int, ""Code"" varchar(10), PRIMARY KEY (""Id"", ""Code""),
                        ""OrderId"" int CONSTRAINT ""FK_OrderLine_Order"" REFERENCES ""Order"" ON DELETE CASCADE);
                    CREATE TABLE ""Note"" (""Text"" text);
                    CREATE VIEW ""OrderView"" AS SELECT ""Id"" FROM ""Order"";";
                command.ExecuteNonQuery();
            }

            var schema = new DatabaseAnalyser("System.Data.SqlClient", connectionString).Analyse();

            // Only tables appear, so OrderView is absent, and the keys are unbracketed; the sorted
            // set makes the check independent of dictionary order.
            Assert.Equal(new[] { "Note", "Order", "OrderLine" }, new SortedSet<string>(schema.Tables.Keys));
            var order = schema.Tables["Order"];
            // Name is bracketed even though the dictionary key is not.
            Assert.Equal("[Order]", order.Name);
            Assert.Equal("Id", order.PrimaryKeyName);
            var customerName = order.Columns["Customer Name"];
            Assert.Equal("[Customer Name]", customerName.Name);
            Assert.Equal("Customer Name", customerName.DisplayName);
            // The type name is the server's own, here PostgreSQL's name for varchar.
            Assert.Equal("character varying", customerName.DatabaseType);
            Assert.Equal(40, customerName.MaxLength);
            Assert.False(customerName.AllowsNull);
            // Ordinals count from 1: Id is 1, Customer Name is 2.
            Assert.Equal(2, customerName.Ordinal);
            Assert.Equal(typeof(String), customerName.ManagedType);
            Assert.False(customerName.IsKey);
            Assert.True(order.Columns["Id"].IsKey);
            // A timestamp column has no length, so MaxLength is null, and without NOT NULL it
            // allows null.
            Assert.Null(order.Columns["Placed"].MaxLength);
            Assert.True(order.Columns["Placed"].AllowsNull);
            Assert.Equal(typeof(DateTime), order.Columns["Placed"].ManagedType);
            // A composite key is joined with a comma and no space, in declared order.
            Assert.Equal("Id,Code", schema.Tables["OrderLine"].PrimaryKeyName);
            // A table without a key gives an empty string, not null.
            Assert.Equal(String.Empty, schema.Tables["Note"].PrimaryKeyName);

            var foreignKey = Assert.Single(schema.ForeignKeys.Values);
            Assert.Equal("FK_OrderLine_Order", foreignKey.Name);
            // The foreign key's table and column names are unbracketed, unlike Table.Name.
            Assert.Equal("OrderLine", foreignKey.Table);
            Assert.Equal("OrderId", foreignKey.Column);
            Assert.Equal("Order", foreignKey.ConstraintTable);
            // REFERENCES "Order" with no column list targets that table's primary key, Id.
            Assert.Equal("Id", foreignKey.ConstraintColumn);
            // ON DELETE CASCADE shows here; HasOptional is true where OrderId, declared without
            // NOT NULL, allows null.
            Assert.True(foreignKey.WillCascadeOnDelete);
            Assert.True(foreignKey.HasOptional);
        }
    }
}
