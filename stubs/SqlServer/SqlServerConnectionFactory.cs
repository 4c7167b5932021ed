// Stand-in for SQL Server: connections are SQLite connections.
using System.Data.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;

namespace SqlServer
{
    public class SqlServerConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new SQLiteConnection(nameOrConnectionString);
        }
    }
}
