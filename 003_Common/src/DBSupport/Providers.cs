/*
 * Caches one NHibernate session factory per name in a process-wide concurrent dictionary and hands
 * out sessions from it. The first request for a name builds its factory from the passed
 * configuration, else from the current PersistenceConfigurationContext's configuration of that
 * name, else from a SessionConfiguration read from its named node. Later requests reuse that
 * factory and ignore whatever configuration or factory they pass. GetNewOrCurrentSession binds one
 * session per factory to its current session context, and that session stays open until
 * DisposeSession closes and unbinds it.
 */
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Context;
using NHibernate.Engine;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Common.DBSupport
{
    public class Providers
    {
        /// <summary>
        /// Lazy with ExecutionAndPublication runs the build once per name even if racing GetOrAdd
        /// calls create several wrappers, since only the stored one is evaluated; a build that
        /// throws is cached, so later calls for that name rethrow.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Lazy<ISessionFactory>> Factories = new ConcurrentDictionary<string, Lazy<ISessionFactory>>();

        public static ISessionFactory GetOrAddSessionFactory(String name, Configuration existingConfiguration = null)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            return Factories.GetOrAdd(name, key => new Lazy<ISessionFactory>(() =>
            {
                // use existing configuration, or create from persistence context if null.
                // this will likely be null when using the TransactionManager as a configuration
                // will exist already.
                Configuration sessionConfiguration = existingConfiguration ??
                    PersistenceConfigurationContext.Current?.GetConfiguration(key) ??
                new SessionConfiguration(key).ConfigureFromNamedNode();

                return sessionConfiguration.BuildSessionFactory();

            }, LazyThreadSafetyMode.ExecutionAndPublication)).Value;
        }

        public static ISessionFactory GetExistingSessionFactory(String name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            var lazyFactory = Factories.FirstOrDefault(x => x.Key == name).Value;
            if (lazyFactory != null)
                return lazyFactory.Value;
            else return null;
        }

        private static ISessionFactory GetOrAddSessionFactory(String name, ISessionFactory existingFactory)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            return Factories.GetOrAdd(name, key => new Lazy<ISessionFactory>(() => existingFactory, LazyThreadSafetyMode.ExecutionAndPublication)).Value;
        }

        public static ISessionFactory InitializeFactory()
        {
            // The cast picks the Configuration overload; a bare null would be ambiguous with the
            // private ISessionFactory overload. With no configuration, the factory comes from the
            // fallback chain.
            return GetOrAddSessionFactory(string.Empty, (Configuration)null);
        }

        public static ISessionFactory InitializeFactory(Configuration configuration, string name = "")
        {
            return GetOrAddSessionFactory(name, configuration);
        }

        public static ISessionFactory InitializeFactory(ISessionFactory sessionFactory, string name = "")
        {
            return GetOrAddSessionFactory(name, sessionFactory);
        }

        public static ISessionFactory GetSessionFactory(String name = "")
        {
            return GetOrAddSessionFactory(name, (Configuration)null);
        }


        public static void ValidateCurrentSessionContext(ISessionFactory factory, string name)
        {
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // The unnamed default factory skips this check, so any kind of current session context
            // is accepted for it.
            if (string.IsNullOrEmpty(name))
                return;

            var sessionFactoryImpl = factory as ISessionFactoryImplementor;
            if (sessionFactoryImpl == null)
            {
                throw new InvalidOperationException("Session factory does not implement ISessionFactoryImplementor");
            }

            if (sessionFactoryImpl.CurrentSessionContext == null)
            {
                throw new InvalidOperationException("No current session context configured.");
            }

            var currentSessionContext = sessionFactoryImpl.CurrentSessionContext as MapBasedSessionContext;

            // Trying to opening new Map-based sessions for multithreading that need to clean up after themselves. if not the app will blow up
            if (currentSessionContext == null)
            {
                // Any subclass of MapBasedSessionContext passes the cast above; other context
                // types are rejected for named factories.
                throw new InvalidOperationException(string.Format("For multiple session factories only map based session context is allowed. The {0} is incorrect",
                     sessionFactoryImpl.CurrentSessionContext.GetType().Name));
            }
        }

        public static ISession GetNewOrCurrentSession(String name = "")
        {
            var factory = GetOrAddSessionFactory(name);

            ValidateCurrentSessionContext(factory, name);

            // bind new session ot factory if one has not been
            if (!CurrentSessionContext.HasBind(factory))
            {
                // The session opened here stays bound and is returned by later calls for this
                // factory until DisposeSession unbinds it.
                CurrentSessionContext.Bind(factory.OpenSession());
            }

            // get the current session
            return factory.GetCurrentSession();
        }

        public static void DisposeSession(String sessionName)
        {
            if (sessionName == null) throw new InvalidOperationException("Session Name is null.");
            // Uses the lookup that never builds a factory, so disposing an unknown name does
            // nothing.
            var factory = GetExistingSessionFactory(sessionName);
            if (factory != null && CurrentSessionContext.HasBind(factory))
            {
                try
                {
                    var current = factory.GetCurrentSession();
                    if (current.IsOpen)
                    {
                        current.Dispose();
                    }
                }
                finally
                {
                    // Unbinding in finally clears the context even when Dispose throws, so the
                    // next GetNewOrCurrentSession opens a fresh session.
                    CurrentSessionContext.Unbind(factory);
                }
            }
        }

        public static ISession GetNewSession(String name = "")
        {
            // This session is not bound to the current session context; the caller owns and
            // disposes it.
            return GetOrAddSessionFactory(name).OpenSession();
        }

        public static IStatelessSession GetNewStatelessSession(String name = "")
        {
            return GetOrAddSessionFactory(name).OpenStatelessSession();
        }
    }


}
