// Stand-in for SQL Server: EF6 runs on SQLite (System.Data.SQLite) instead, and the command
// interceptor turns the few T-SQL forms the project's SQL uses into SQLite's.
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace SqlServer
{
    public class SqlServerConfiguration : DbConfiguration
    {
        public SqlServerConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetDefaultConnectionFactory(new SqlServerConnectionFactory());
            AddInterceptor(new TSqlCommandInterceptor());
        }
    }
}
