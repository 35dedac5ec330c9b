using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Criterion;

namespace Common.DBSupport
{
    /// <summary>
    /// Generic version of the repository using a long to for id lookups
    /// </summary>
    /// <typeparam name="T">Entity Type</typeparam>
    public class GenericRepository<T> : GenericRepository<T, long> where T : class
    {
        public GenericRepository(String name) : base(name) { }
        public GenericRepository() : base() { }
    }

    /// <summary>
    /// Base repository for working with a ISession. Assumes POCO entities
    /// </summary>
    /// <typeparam name="T">Entity Type</typeparam>
    public class GenericRepository<T, TId> : ReadOnlyRepository<T, TId> where T : class
    {
        #region Constructors
        public GenericRepository()
            : this(string.Empty) { }

        public GenericRepository(string name)
        {
            SessionName = name;
        }

        #endregion

        #region Repository Members
        public ISession Session
        {
            // get session context that is bound to the current application context from the main thread
            get { return Providers.GetNewOrCurrentSession(SessionName); }
        }

        public virtual void Save(T entity)
        {
            Session.SaveOrUpdate(entity);
        }

        public virtual void Save(IList<T> entities)
        {
            foreach (T e in entities)
            {
                Session.SaveOrUpdate(e);
            }
        }

        public virtual T Merge(T entity)
        {
            return Session.Merge(entity);
        }

        public virtual void Remove(T entity)
        {
            Session.Delete(entity);
        }

        public virtual void Remove(IList<T> entities)
        {
            foreach (T e in entities)
            {
                Session.Delete(e);
            }
        }

        public virtual void Flush()
        {
            Session.Flush();
        }

        public virtual void Evict(T entity)
        {
            Session.Evict(entity);
        }

        public virtual void Evict(IList<T> entities)
        {
            foreach (T e in entities)
            {
                Session.Evict(e);
            }
        }
        #endregion
    }
}
