/*
 * Holds one named server endpoint as a .NET configuration element, keeping name, address and port
 * in the element's property bag so they can be read from or written to a config section; the port
 * is kept as text and read back with a numeric fallback.
 */
using System.Configuration;
using System.ComponentModel;

namespace Common
{
    [DisplayName("Info")]
    public class ServerInfo : ConfigurationElement
    {

        public ServerInfo(string name, string ip, uint port)
        {
            Name = name;
            // The port is stored as its decimal text, so 9000 becomes "9000".
            Port = port.ToString();
            Address = ip;

        }

        public override string ToString()
        {
            // Gives text like "main host:9000", and Port here already has the fallback applied.
            return Name + " " + Address + ":" + Port;
        }

        public ServerInfo()
        {
        }

        [ConfigurationProperty("name", IsRequired = false, IsKey = true)]
        [DisplayName("Nome:")]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }
        [ConfigurationProperty("Address", IsRequired = false)]
        [DisplayName("Endereço:")]

        public string Address
        {
            get { return (string)this["Address"]; }
            set { this["Address"] = value; }
        }
        [ConfigurationProperty("Port", IsRequired = false)]
        [DisplayName("Porta:")]
        public string Port
        {
            get
            {
                // A missing, empty or non-numeric value such as "abc" makes the getter return
                // "8080" instead of the stored text.
                if (int.TryParse((string)this["Port"],out int a) )
                    return (string)this["Port"];
                else
                    return "8080";
            }
            set { this["Port"] = value; }
        }

        public override int GetHashCode()
        {
            return 100;
        }

    }
}
