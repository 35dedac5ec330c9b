/*
 * Holds the configured ServerInfo entries: the configuration system builds each entry through
 * CreateNewElement and keys it by its Name, and callers read entries by position or add and clear
 * them.
 */
using System.Configuration;

namespace Common
{
    /// <summary>The NMServer instances a client can log in to (SystemConfigSection.ServerInfoCollection), keyed by name.</summary>
    public class ServerInfoCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ServerInfo();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // A null Name becomes the empty key.
            return ((ServerInfo)element).Name ?? "";
        }

        public ServerInfo this[int index]
        {
            get { return (ServerInfo)BaseGet(index); }
        }

        public void Add(ServerInfo server)
        {
            BaseAdd(server);
        }

        public void Clear()
        {
            BaseClear();
        }
    }
}
