using NHibernate.Cfg;

namespace Common.DBSupport
{
    /// <summary>
    /// An NHibernate configuration with a name: the name of its session factory in Providers.
    /// </summary>
    public class SessionConfiguration : NHibernate.Cfg.Configuration
    {
        public SessionConfiguration(string name)
        {
            Name = name ?? string.Empty;
            // Providers needs a map based session context; the sessions are bound per thread.
            SetProperty(NHibernate.Cfg.Environment.CurrentSessionContextClass, "thread_static");
            // the sessions take part in the callers' TransactionScopes (also under Mono)
            SetProperty(NHibernate.Cfg.Environment.TransactionStrategy, typeof(ScopeTransactionFactory).AssemblyQualifiedName);
        }

        public string Name { get; private set; }

        /// <summary>
        /// Reads the session-factory node of the application config (hibernate-configuration section),
        /// or hibernate.cfg.xml when the config has none. A named configuration needs the node of that name.
        /// </summary>
        public NHibernate.Cfg.Configuration ConfigureFromNamedNode()
        {
            var hibernateConfiguration = ConfigurationProvider.Current.GetConfiguration();
            if (hibernateConfiguration == null || hibernateConfiguration.SessionFactory == null)
                return Configure();

            if (Name != string.Empty && hibernateConfiguration.SessionFactory.Name != Name)
                throw new HibernateConfigException("No session-factory named '" + Name + "' in the application configuration");

            return DoConfigure(hibernateConfiguration.SessionFactory);
        }
    }
}
