using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Globalization;
using System.Linq;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Unit of work over an EF6 context. Tables are named "<Entity>Set", keys are "Id"; the
    /// database is never created or migrated by EF.
    /// </summary>
    public abstract class UnitOfWorkBase : DbContext
    {
        /// <summary>
        /// The one format in which dates are written, as parameters and as literals.
        /// </summary>
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        protected UnitOfWorkBase(string connectionString)
            : base(connectionString)
        {
            Configuration.ProxyCreationEnabled = false;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Types().Configure(x => x.ToTable(x.ClrType.Name + "Set"));
        }

        public DbSet<T> DbSet<T>() where T : class
        {
            return Set<T>();
        }

        public IEnumerable<T> ExecuteQuery<T>(string sql, params object[] args)
        {
            return Database.SqlQuery<T>(sql, args ?? new object[0]).ToList();
        }

        public IEnumerable<T> ExecuteQueryWithoutBuildQuery<T>(string sql)
        {
            return Database.SqlQuery<T>(sql).ToList();
        }

        public int ExecuteCommand(string sql, params object[] args)
        {
            return Database.ExecuteSqlCommand(sql, args ?? new object[0]);
        }

        /// <summary>
        /// Puts the values into the query as SQL literals, for queries that are run without
        /// parameters.
        /// </summary>
        public string BuildQueryString(string sql, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, sql, (args ?? new object[0]).Select(ToLiteral).ToArray());
        }

        private static object ToLiteral(object value)
        {
            if (value == null)
                return "NULL";
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString(DateTimeFormat, CultureInfo.InvariantCulture) + "'";
            if (value is string)
                return "'" + ((string)value).Replace("'", "''") + "'";
            if (value is bool)
                return (bool)value ? "1" : "0";
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Saves without EF validation of the entities.
        /// </summary>
        public int SaveChangesWithoutCheck()
        {
            var validate = Configuration.ValidateOnSaveEnabled;
            Configuration.ValidateOnSaveEnabled = false;
            try
            {
                return SaveChanges();
            }
            finally
            {
                Configuration.ValidateOnSaveEnabled = validate;
            }
        }
    }
}
