using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract class AbstractDAO<T> where T : class
    {
        protected UnitOfWorkBase _unitOfWork;

        protected AbstractDAO(UnitOfWorkBase unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        protected DbSet<T> DbSet
        {
            get { return _unitOfWork.DbSet<T>(); }
        }

        protected virtual IQueryable<T> DbSetView
        {
            get { return DbSet; }
        }

        /// <summary>
        /// Adds a new entity to the unit of work; it is stored by the next save.
        /// </summary>
        public virtual T Create()
        {
            return DbSet.Add(DbSet.Create());
        }

        /// <summary>
        /// The row whose Id is id, read through DbSetView.
        /// </summary>
        public virtual T GetById(long id)
        {
            var row = Expression.Parameter(typeof(T));
            return DbSetView.FirstOrDefault(Expression.Lambda<Func<T, bool>>(Expression.Equal(Expression.Property(row, "Id"), Expression.Constant(id)), row));
        }

        public virtual void Delete(long id)
        {
            DbSet.Remove(DbSet.Find(id));
        }

        public virtual void DeleteAndCommit(long id)
        {
            Delete(id);
            _unitOfWork.SaveChanges();
        }

        public List<T> GetAll()
        {
            return DbSetView.ToList();
        }

        /// <summary>
        /// One page of a query: ordered by sort (by Id without one), from the row start, limit rows.
        /// </summary>
        public static string GetPaging(string sql, int start, int limit, string sort)
        {
            return sql + " ORDER BY " + (string.IsNullOrWhiteSpace(sort) ? "Id" : sort) +
                   " OFFSET " + start + " ROWS FETCH NEXT " + limit + " ROWS ONLY";
        }
    }
}
