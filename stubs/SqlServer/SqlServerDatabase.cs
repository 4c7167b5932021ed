// Stand-in for SQL Server: creates a database file from the embedded schema
// (src/Database/GISGMP.sql); the inline table-valued functions in it are kept, not executed.
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using IS.DaldeNia.Platform.DAL.Common;

namespace SqlServer
{
    public static class SqlServerDatabase
    {
        /// <summary>
        /// Creates the database file anew and returns its connection string.
        /// </summary>
        public static string Create(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
            var connectionString = "Data Source=" + path + ";DateTimeFormat=InvariantCulture;DateTimeFormatString=" + UnitOfWorkBase.DateTimeFormat + ";DateTimeKind=Unspecified";
            string schema;
            using (var stream = typeof(SqlServerDatabase).Assembly.GetManifestResourceStream("GISGMP.sql"))
            using (var reader = new StreamReader(stream))
                schema = reader.ReadToEnd();
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                foreach (var statement in Regex.Split(schema, @"^\s*GO\s*$", RegexOptions.Multiline))
                {
                    if (string.IsNullOrWhiteSpace(statement) || TSqlCommandInterceptor.KeepFunction(statement))
                        continue;
                    using (var command = new SQLiteCommand(TSqlCommandInterceptor.Rewrite(statement), connection))
                        command.ExecuteNonQuery();
                }
            }
            return connectionString;
        }
    }
}
