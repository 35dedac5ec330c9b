/*
 * Serializable link between a partition number and its client code, with a flag for radio events.
 * The client code is upper-cased in the same way as the radio account.
 */
using System;

namespace Common.MeshDTO
{
    [Serializable]
    public class ClientCodePartitionDTO
    {
        private string _ClientCode;

        public ClientCodePartitionDTO(int PartitionID, string ClientCode, bool EventsRadio, RadioDTO rd)
        {
            // The parameter names match the properties, so this. is needed to reach them;
            // assigning ClientCode goes through the upper-casing setter.
            this.PartitionID = PartitionID;
            this.ClientCode = ClientCode;
            this.EventsRadio = EventsRadio;
        }
        public ClientCodePartitionDTO() { }


        public virtual int PartitionID { get; set; }
        public virtual string ClientCode { get { return _ClientCode?.ToUpper() ?? _ClientCode; } set { _ClientCode = value?.ToUpper() ?? value; } }
        public virtual bool EventsRadio { get; set; }
    }
}
