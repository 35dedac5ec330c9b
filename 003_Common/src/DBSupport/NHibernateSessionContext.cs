using System;
using NHibernate.Context;

namespace Common.DBSupport
{
    /// <summary>
    /// Binds a session of the named session factory to the current thread for the lifetime of
    /// a using block; the repositories created with the same name use it. Dispose closes and unbinds it.
    /// A context opened while a session is already bound leaves that session to its owner.
    /// </summary>
    public class NHibernateSessionContext : IDisposable
    {
        private readonly string name;
        private readonly bool ownsSession;
        private bool disposed;

        public NHibernateSessionContext()
            : this(string.Empty) { }

        public NHibernateSessionContext(string name)
        {
            this.name = name ?? string.Empty;
            ownsSession = !CurrentSessionContext.HasBind(Providers.GetOrAddSessionFactory(this.name));
            Providers.GetNewOrCurrentSession(this.name);
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (ownsSession)
                Providers.DisposeSession(name);
        }
    }
}
