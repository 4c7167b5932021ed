/*
 * Points the static UnitOfWork connection string at a database file in the temp folder and opens a
 * unit of work per test instance, disposing it afterwards.
 */
using System;
using System.IO;
using IS.DaldeNia.DAL.Common;
using SqlServer;

namespace IS.DaldeNia.DAL.GISGMP.Tests
{
    /// <summary>
    /// Gives each test class a fresh stand-in database.
    /// </summary>
    public abstract class TestDatabase : IDisposable
    {
        protected readonly UnitOfWork Uow;

        protected TestDatabase()
        {
            UnitOfWork.ConnectionString = SqlServerDatabase.Create(Path.Combine(Path.GetTempPath(), "gisgmp-tests.db"));
            Uow = new UnitOfWork(false);
        }

        public virtual void Dispose()
        {
            Uow.Dispose();
        }
    }
}
