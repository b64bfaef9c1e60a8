/*
 * Reads the structure of a database into a Schema object: its tables, their columns, primary keys
 * and foreign keys. Analyse opens one connection from the named provider factory and passes it,
 * with the Schema it fills, through four steps in a fixed order. Tables must come first, because
 * the column step keeps only columns of tables already found. Columns must come next, because the
 * key step finds each key column in a table's Columns dictionary. The primary key step runs after
 * the column step and rebuilds each PrimaryKeyName, so it replaces whatever the column step wrote
 * there.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using DatabaseToCode.Schema;

namespace DatabaseToCode
{
    public class DatabaseAnalyser
    {
        public string ProviderName { get; set; }
        public string ConnectionString { get; set; }

        /// <summary>
        /// Only stores the two values; nothing connects until Analyse runs.
        /// </summary>
        public DatabaseAnalyser(string providerName, string connectionString)
        {
            this.ProviderName = providerName;
            this.ConnectionString = connectionString;
        }

        public DatabaseToCode.Schema.Schema Analyse()
        {
            var result = new DatabaseToCode.Schema.Schema();

            // The factory is looked up by its invariant provider name, and the same factory also
            // makes the data adapter and commands in AnalyzeColumns.
            var factory = DbProviderFactories.GetFactory(this.ProviderName);
            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();
                
                // The order of these calls matters; see the overview at the top of the file.
                AnalyzeTables(result, connection);
                AnalyzeColumns(result, factory, connection);
                AnalyzePrimaryKeys(result, connection);
                AnalyzeForeignKeys(result, connection);
                connection.Close();
            }

            return result;
        }

        private static void AnalyzeColumns(DatabaseToCode.Schema.Schema schema, DbProviderFactory factory, DbConnection connection)
        {
            // The Where clause drops columns of tables that AnalyzeTables did not add, such as
            // those of views, so later lookups by table name find an entry.
            var columns = connection.GetSchema("COLUMNS")
                .AsEnumerable()
                .Where(row => schema.Tables.ContainsKey(row.Field<String>("TABLE_NAME")))
                .Select(row => new
                {
                    TableName = row.Field<String>("TABLE_NAME"),
                    ColumnName = row.Field<String>("COLUMN_NAME"),
                    DatabaseType = row.Field<String>("DATA_TYPE"),
                    MaxLength = row.Field<Int32?>("CHARACTER_MAXIMUM_LENGTH"),
                    AllowsNull = row.Field<String>("IS_NULLABLE").Equals("YES"),
                    Ordinal = row.Field<Int32>("ORDINAL_POSITION")
                });

            columns.ToList().ForEach(c =>
            {
                // Columns are keyed by their raw name, while Name gets brackets, so a column "Unit
                // Price" becomes "[Unit Price]".
                schema.Tables[c.TableName]
                .Columns.Add(c.ColumnName, new Column
                {
                    Name = String.Format("[{0}]", c.ColumnName),
                    DisplayName = c.ColumnName,
                    DatabaseType = c.DatabaseType,
                    MaxLength = c.MaxLength,
                    AllowsNull = c.AllowsNull,
                    Ordinal = c.Ordinal
                });

                //Initialize PrimaryKeyName
                schema.Tables[c.TableName].PrimaryKeyName = string.Empty;
            });

            
            var adapter = factory.CreateDataAdapter();
            // A short sample query per table supplies the .NET type of each column, which the
            // INFORMATION_SCHEMA rows do not give.
            schema.Tables.ToList().ForEach(kv =>
            {
                var command = factory.CreateCommand();
                command.Connection = connection;
                // A closing bracket in the name is doubled so the name stays one quoted
                // identifier: "a]b" becomes "[a]]b]".
                command.CommandText = string.Format("SELECT TOP 5 * FROM [{0}] ", kv.Key.Replace("]", "]]"));
                adapter.SelectCommand = command;
                var table = new DataTable();
                adapter.Fill(table);

                foreach (DataColumn column in table.Columns)
                {
                    // IsKey is taken from the column's Unique flag here, and AnalyzePrimaryKeys
                    // later only sets it to true, never back to false.
                    schema.Tables[kv.Key].Columns[column.ColumnName].IsKey = column.Unique;
                    // If several columns are unique, the last one seen wins, but
                    // AnalyzePrimaryKeys overwrites this value afterwards in any case.
                    if(column.Unique)schema.Tables[kv.Key].PrimaryKeyName = column.ColumnName;
                    schema.Tables[kv.Key].Columns[column.ColumnName].ManagedType = column.DataType;
                }
            });
        }

        /// <summary>
        /// Adds one Table to the schema for each row of the "Tables" schema collection whose type
        /// is not VIEW.
        /// </summary>
        private static void AnalyzeTables(DatabaseToCode.Schema.Schema schema, DbConnection connection)
        {
            var tables = connection.GetSchema("Tables")
                .AsEnumerable()
                .Where(row => !row.Field<String>("TABLE_TYPE").Equals("VIEW"))
                .Select(row => new
                {
                    TableName = row.Field<String>("TABLE_NAME")
                });

            tables.ToList().ForEach(r =>
            {
                // Tables are keyed by the raw table name, so Dictionary.Add throws if two rows
                // share a name. The bracketed Name of "Orders" is "[Orders]".
                schema.Tables.Add(r.TableName, new Table
                {
                    Name = String.Format("[{0}]", r.TableName),
                    DisplayName = r.TableName
                });
            });
        }

        private static void AnalyzePrimaryKeys(DatabaseToCode.Schema.Schema schema, DbConnection connection)
        {
            var command = connection.CreateCommand();
            // Each row gives one column of one primary key constraint, ordered by its position
            // within that key.
            command.CommandText = @"select 
	                tc.CONSTRAINT_NAME,
	                tc.CONSTRAINT_SCHEMA,
	                tc.TABLE_NAME as TableName,
	                kcu.COLUMN_NAME as ColumnName,
	                kcu.ORDINAL_POSITION
                from INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc
                inner join INFORMATION_SCHEMA.KEY_COLUMN_USAGE kcu 
	                on kcu.CONSTRAINT_NAME = tc.CONSTRAINT_NAME
                where tc.CONSTRAINT_TYPE='PRIMARY KEY'
                order by tc.CONSTRAINT_NAME, tc.TABLE_NAME, kcu.ORDINAL_POSITION";

            command.Connection = connection;
            // The finally block disposes the command even when reading fails or a name lookup
            // throws.
            try
            {
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Both lookups throw if the table or column is not already in the schema,
                        // which is why the column step must run first.
                        schema.Tables[(string)reader["TableName"]]
                            .Columns[(string)reader["ColumnName"]].IsKey = true;
                    }
                    reader.Close();
                }
            }
            finally
            {
                command.Dispose();
            }

            // For a key made of OrderId and LineNo, PrimaryKeyName becomes "OrderId,LineNo". A
            // table with no key column gets the empty string from an empty join.
            schema.Tables.ToList().ForEach(t =>
            {
                t.Value.PrimaryKeyName = String.Join(",", t.Value.Columns.Where(c => c.Value.IsKey).Select(c => c.Value.FieldName));
            });
        }

        private static void AnalyzeForeignKeys(DatabaseToCode.Schema.Schema schema, DbConnection connection)
        {
            var command = connection.CreateCommand();
            // Each row links one referencing column to the column it points to, through the unique
            // constraint that the foreign key references. The join to COLUMNS supplies whether the
            // referencing column allows null.
            command.CommandText = @"select 
	                tc.CONSTRAINT_NAME,
	                tc.CONSTRAINT_SCHEMA,
	                tc.TABLE_NAME,
	                kcu.COLUMN_NAME,
	                c.IS_NULLABLE,
	                kcu2.TABLE_NAME as CONSTRAINT_TABLE_NAME,
	                kcu2.COLUMN_NAME as CONSTRAINT_COLUMN_NAME, 
	                rc.DELETE_RULE
                from INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc
                inner join INFORMATION_SCHEMA.KEY_COLUMN_USAGE kcu
	                on tc.CONSTRAINT_NAME = kcu.CONSTRAINT_NAME
                inner join INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS rc
	                on rc.CONSTRAINT_NAME = tc.CONSTRAINT_NAME
                inner join INFORMATION_SCHEMA.KEY_COLUMN_USAGE kcu2
	                on rc.UNIQUE_CONSTRAINT_NAME = kcu2.CONSTRAINT_NAME
                inner join INFORMATION_SCHEMA.COLUMNS c
	                on kcu.TABLE_NAME = c.TABLE_NAME and c.COLUMN_NAME = kcu.COLUMN_NAME
                where tc.CONSTRAINT_TYPE='FOREIGN KEY'
                order by tc.CONSTRAINT_NAME, tc.TABLE_NAME, kcu.COLUMN_NAME, kcu2.TABLE_NAME, kcu2.COLUMN_NAME";
            command.Connection = connection;
            try
            {
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Foreign keys are keyed by constraint name in the schema's ForeignKeys
                        // dictionary.
                        schema.ForeignKeys.Add((string)reader["CONSTRAINT_NAME"], new ForeignKey()
                            {
                                Name = (string)reader["CONSTRAINT_NAME"],
                                Table = (string)reader["TABLE_NAME"],
                                Column = (string)reader["COLUMN_NAME"],
                                ConstraintTable = (string)reader["CONSTRAINT_TABLE_NAME"],
                                ConstraintColumn = (string)reader["CONSTRAINT_COLUMN_NAME"],
                                WillCascadeOnDelete = ((string)reader["DELETE_RULE"]).ToUpper().Equals("CASCADE"),
                                HasOptional = ((string)reader["IS_NULLABLE"]).ToUpper().Equals("YES")
                            });
                    }
                    reader.Close();
                }
            }
            finally
            {
                command.Dispose();
            }
        }
    }
}
