/*
 * Describes one relay output by name, event and zone, with an optional timer setting and one
 * stored flag exposed through two complementary properties.
 */
using Common.DBSupport;
using FontAwesome.WPF;

namespace Common.MeshDB
{
    public class Relays : GenericEntity
    {
        public Relays(){} //Explicit constructor

        public Relays(string deviceName,uint eventNumber,uint zoneNumber)
        {
            DeviceName = deviceName;
            Event = eventNumber;
            Zone = zoneNumber;
        }

        public virtual string DeviceName { get; set; }

        public virtual uint Event { get; set; }

        public virtual uint Zone { get; set; }

        public virtual bool? isTimer { get; set; }

        public virtual uint time { get; set; }

        public virtual bool releNA
        {
            get;
            set;
        }

        /// <summary>
        /// isNA and isNF are both views over releNA: setting isNF to true stores false in releNA,
        /// so the two always read as opposites.
        /// </summary>
        public virtual bool isNA
        {
            get { return releNA; }
            set { releNA = value; }
        }

        public virtual bool isNF
        {
            get { return !releNA; }
            set { releNA = !value; }
        }
    }
}
