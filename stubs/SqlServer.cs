// Stand-in for SQL Server's ADO.NET provider, which needs a SQL Server that these machines can't have: a
// PostgreSQL server (stubs/sqlserver.sh) reached through Npgsql, with the T-SQL that the analyser sends
// turned into PostgreSQL's.
using System;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace System.Data.SqlClient
{
    public class SqlClientFactory : DbProviderFactory
    {
        public static readonly SqlClientFactory Instance = new SqlClientFactory();

        public override DbConnection CreateConnection()
        {
            return new NpgsqlConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new NpgsqlDataAdapter();
        }
    }

    /// <summary>
    /// Turns "SELECT TOP n …" into "SELECT … LIMIT n", and a bracketed name, where "]]" stands for "]",
    /// into a double-quoted one.
    /// </summary>
    public class SqlCommand : NpgsqlCommand
    {
        private static readonly Regex top = new Regex(@"^\s*SELECT\s+TOP\s+(\d+)\s+(.*?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex bracketedName = new Regex(@"\[((?:[^\]]|\]\])*)\]");

        public override string CommandText
        {
            get
            {
                return base.CommandText;
            }
            set
            {
                var text = bracketedName.Replace(value, name => String.Format("\"{0}\"", name.Groups[1].Value.Replace("]]", "]").Replace("\"", "\"\"")));
                base.CommandText = top.Replace(text, "SELECT $2 LIMIT $1");
            }
        }
    }
}
