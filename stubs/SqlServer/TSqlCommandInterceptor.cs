// Stand-in for SQL Server: rewrites, in each command, only the T-SQL forms that the project's SQL
// uses into SQLite's: TOP n, ISNULL, string concatenation with '%', OFFSET … FETCH NEXT, the dbo.
// prefix, and calls of the schema's inline table-valued functions. Readers answer a missing
// column as SQL Server's do.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServer
{
    public class TSqlCommandInterceptor : IDbCommandInterceptor
    {
        private static readonly Dictionary<string, KeyValuePair<string[], string>> Functions = new Dictionary<string, KeyValuePair<string[], string>>();

        private static readonly Regex FunctionDefinition = new Regex(
            @"^\s*CREATE\s+FUNCTION\s+dbo\.(\w+)\s*\(([^)]*)\)\s*RETURNS\s+TABLE\s+AS\s+RETURN\s*\((.*)\)\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Keeps the body of a CREATE FUNCTION statement instead of executing it; false for any
        /// other statement.
        /// </summary>
        public static bool KeepFunction(string statement)
        {
            var match = FunctionDefinition.Match(statement);
            if (!match.Success)
                return false;
            var parameters = match.Groups[2].Value.Split(',').Select(x => x.Trim().Split(' ')[0]).ToArray();
            Functions[match.Groups[1].Value] = new KeyValuePair<string[], string>(parameters, match.Groups[3].Value);
            return true;
        }

        public static string Rewrite(string sql)
        {
            sql = Regex.Replace(sql, @"dbo\.(\w+)\s*\(([^)]*)\)", m =>
            {
                KeyValuePair<string[], string> function;
                if (!Functions.TryGetValue(m.Groups[1].Value, out function))
                    return m.Value;
                var arguments = m.Groups[2].Value.Split(',');
                var body = function.Value;
                for (int i = 0; i < function.Key.Length; i++)
                    body = Regex.Replace(body, Regex.Escape(function.Key[i]) + @"\b", arguments[i].Trim().Replace("$", "$$"));
                return "(" + body + ")";
            });
            sql = Regex.Replace(sql, @"\bdbo\.", string.Empty, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            // Only a + right before a '%' literal becomes ||; any other + between strings is left
            // as it is, and SQLite evaluates it as numeric addition where SQL Server concatenates.
            sql = Regex.Replace(sql, @"\+\s*'%'", "|| '%'");
            sql = Regex.Replace(sql, @"\bOFFSET\s+(\d+)\s+ROWS\s+FETCH\s+NEXT\s+(\d+)\s+ROWS\s+ONLY", "LIMIT $2 OFFSET $1", RegexOptions.IgnoreCase);
            // Only the first TOP is rewritten, and its LIMIT is appended to the end of the whole
            // command, whereas SQL Server limits the SELECT that holds the TOP.
            var top = Regex.Match(sql, @"\bTOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
            if (top.Success)
                sql = sql.Remove(top.Index, top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value;
            return sql;
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            command.CommandText = Rewrite(command.CommandText);
        }

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            command.CommandText = Rewrite(command.CommandText);
        }

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            if (interceptionContext.Result != null)
                interceptionContext.Result = new SqlServerDataReader(interceptionContext.Result);
        }

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            command.CommandText = Rewrite(command.CommandText);
        }

        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
    }
}
