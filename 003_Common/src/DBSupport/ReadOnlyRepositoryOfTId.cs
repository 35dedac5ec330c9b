using System;
using System.Linq;
using NHibernate;

namespace Common.DBSupport
{
    /// <summary>
    /// Read access to the entities of type T through the session bound to the current context
    /// (see NHibernateSessionContext).
    /// </summary>
    /// <typeparam name="T">Entity Type</typeparam>
    public class ReadOnlyRepository<T, TId> where T : class
    {
        public ReadOnlyRepository()
            : this(string.Empty) { }

        public ReadOnlyRepository(string name)
        {
            SessionName = name;
        }

        /// <summary>
        /// Name of the session factory (configuration) used; empty for the default one.
        /// </summary>
        public string SessionName { get; set; }

        public virtual IQueryable<T> Find()
        {
            return Providers.GetNewOrCurrentSession(SessionName).Query<T>();
        }
    }
}
