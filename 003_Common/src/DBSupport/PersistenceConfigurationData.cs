/*
 * Holds named NHibernate configurations in one static list shared by all instances and builds them
 * up by name. SetProperty and AddAssembly create the configuration for a name on first use and add
 * to it on later calls. AddAssembly also compiles the assembly's code-based class mappings into
 * that configuration. GetConfiguration returns a configuration by name, and SchemaExport runs the
 * schema tool against it inside a transaction scope, so a configuration must already have been set
 * up under that name.
 */
using NHibernate.Cfg;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Transactions;

namespace Common.DBSupport
{
    internal class PersistenceConfigurationData : IPersistenceConfigurationData
    {
        /// <summary>
        /// Names stay unique because an entry is added only after a scan finds no match; the empty
        /// string is the default name.
        /// </summary>
        private static readonly List<SessionConfiguration> configurations = new List<SessionConfiguration>();

        public static int CountConfigurations()
        {
            return configurations.Count;
        }

        public Configuration GetConfiguration(string dbConfigName)
        {
            if (dbConfigName == null) throw new ArgumentNullException("dbConfigName");

            // Returns null when no configuration has that name.
            return configurations.Find(c => c.Name == dbConfigName);
        }

        public void SetProperty(string propertyName, string propertyValue, string dbConfigName = "")
        {
            if (dbConfigName == null) throw new ArgumentNullException("dbConfigName");
            if (propertyName == null) throw new ArgumentNullException("propertyName");

            var found = false;
            foreach (var config in configurations)
            {
                if (config.Name == dbConfigName)
                    found = true;
            }

            if (!found)
                configurations.Add(new SessionConfiguration(dbConfigName));

            // The entry was ensured above, so Find cannot return null here.
            configurations.Find(c => c.Name == dbConfigName).SetProperty(propertyName, propertyValue);
        }

        public void AddAssembly(Assembly assembly, string dbConfigName = "", bool? autoimport = null)
        {
            if (dbConfigName == null) throw new ArgumentNullException("dbConfigName");
            if (assembly == null) throw new ArgumentNullException("assembly");

            var found = false;
            foreach (var config in configurations)
            {
                if (config.Name == dbConfigName)
                    found = true;
            }

            if (!found)
                configurations.Add(new SessionConfiguration(dbConfigName));


            var configuration = configurations.Find(c => c.Name == dbConfigName);
            configuration.AddAssembly(assembly);

            AddMappingsFromNamespace(configuration, assembly, autoimport);
        }

        private void AddMappingsFromNamespace(Configuration configuration, Assembly assembly, bool? autoimport = null)
        {
            var mapper = new ModelMapper();
            // Selects each type whose direct base class is declared in the same namespace as
            // ClassMapping<>, e.g. a class deriving from ClassMapping<Radio>; a class deriving
            // from its own intermediate mapping class is not selected.
            var mappingClasses = assembly.GetTypes().Where(p => (p.BaseType != null) && (p.BaseType.Namespace == typeof(ClassMapping<>).Namespace)).ToList();
            foreach (var mappingClass in mappingClasses)
            {
                mapper.AddMapping(mappingClass);
            }

            var hbm = mapper.CompileMappingForAllExplicitlyAddedEntities();
            // A null argument keeps the compiled mapping's autoimport value; true or false
            // overrides it.
            hbm.autoimport = autoimport != null ? (bool)autoimport : hbm.autoimport;

            configuration.AddMapping(hbm);
        }

        public void SchemaExport(bool useStdOut = false, bool execute = true, bool justDrop = false, string dbConfigName = "")
        {
            if (dbConfigName == null) throw new ArgumentNullException("dbConfigName");

            using (var sessionContext = new NHibernateSessionContext(dbConfigName))
            {
                using (var txn = new TransactionScope())
                {
                    var configuration = GetConfiguration(dbConfigName);
                    if (configuration == null)
                        throw new Exception("No configuration created to use in SchemaExport");

                    new NHibernate.Tool.hbm2ddl.SchemaExport(configuration).Execute(useStdOut, execute, justDrop);

                    // Complete is reached only if the export does not throw; otherwise disposing
                    // the scope rolls back the ambient transaction.
                    txn.Complete();
                }
            }
        }
    }
}
