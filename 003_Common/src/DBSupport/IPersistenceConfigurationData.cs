using System.Reflection;

namespace Common.DBSupport
{
    /// <summary>
    /// Named NHibernate configurations built in code (properties and by-code mappings).
    /// </summary>
    public interface IPersistenceConfigurationData
    {
        NHibernate.Cfg.Configuration GetConfiguration(string dbConfigName);

        void SetProperty(string propertyName, string propertyValue, string dbConfigName = "");

        void AddAssembly(Assembly assembly, string dbConfigName = "", bool? autoimport = null);

        void SchemaExport(bool useStdOut = false, bool execute = true, bool justDrop = false, string dbConfigName = "");
    }
}
