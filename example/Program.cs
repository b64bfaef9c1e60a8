/*
 * Prints what DatabaseAnalyser reports for one database. It registers the provider factory, builds
 * the analyser from a provider name and a connection string, then writes each table with its
 * derived name and key forms, its columns in order, and finally each foreign key.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using DatabaseToCode.ExtensionMethods;

namespace DatabaseToCode.Example
{
    /// <summary>
    /// Analyses the database that the first argument, else CONNECTION_STRING, names and prints its tables, columns
    /// and foreign keys.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The factory is registered before the analyser is built, under the same invariant
            // name the analyser is given below.
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);
            // With no argument and CONNECTION_STRING unset, this is null.
            var connectionString = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CONNECTION_STRING");
            var schema = new DatabaseAnalyser("System.Data.SqlClient", connectionString).Analyse();

            foreach (var table in schema.Tables.Values)
            {
                Console.WriteLine(String.Format("{0}: class {1}, singular {2}, plural {3}, key for view \"{4}\", key for DbContext \"{5}\"",
                    table.Name, table.ClassName, table.ClassName.Singuliarize(), table.ClassName.Plurialize(),
                    table.GetPrimaryKeyForView(), table.GetPrimaryKeyForDbContext()));
                // Columns is keyed by name, so the columns are sorted by Ordinal to print them in
                // table order.
                foreach (var column in table.Columns.Values.OrderBy(c => c.Ordinal))
                {
                    // A null MaxLength prints as empty parentheses, and " key" follows "null"/"not
                    // null" directly; for the tests' Order table this gives "2 [Customer Name]
                    // character varying(40) not null System.String".
                    Console.WriteLine(String.Format("    {0} {1} {2}({3}) {4}{5} {6}",
                        column.Ordinal, column.Name, column.DatabaseType, column.MaxLength,
                        column.AllowsNull ? "null" : "not null", column.IsKey ? " key" : String.Empty, column.ManagedType));
                }
            }

            foreach (var foreignKey in schema.ForeignKeys.Values)
            {
                // The two flags are bools, so they print as True or False.
                Console.WriteLine(String.Format("{0}: {1}.{2} -> {3}.{4}, cascade on delete {5}, optional {6}",
                    foreignKey.Name, foreignKey.Table, foreignKey.Column, foreignKey.ConstraintTable,
                    foreignKey.ConstraintColumn, foreignKey.WillCascadeOnDelete, foreignKey.HasOptional));
            }
        }
    }
}
