using System;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Criterion;

namespace Common.DBSupport
{
    /// <summary>
    /// Generic version of the repository using a long to for id lookups
    /// </summary>
    /// <typeparam name="T">Entity Type</typeparam>
    public class ReadOnlyRepository<T> : ReadOnlyRepository<T, long> where T : class
    {
        public ReadOnlyRepository(String name) : base(name) { }
        public ReadOnlyRepository() : base() { }
    }
}
