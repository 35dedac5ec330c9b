/*
 * Holds a partition number with a client code and an EventsRadio flag; the code is stored and
 * returned upper-cased, and a null code stays null.
 */
namespace Common.MeshDB
{
    public class ClientCodePartition
    {
        private string _ClientCode;

        public ClientCodePartition(int PartitionID, string ClientCode, bool EventsRadio, Radio rd)
        {
            this.PartitionID = PartitionID;
            this.ClientCode = ClientCode;
            this.EventsRadio = EventsRadio;
        }
        public ClientCodePartition() { }


        public virtual int PartitionID { get; set; }
        public virtual string ClientCode { get { return _ClientCode?.ToUpper() ?? _ClientCode; } set { _ClientCode = value?.ToUpper() ?? value; } }
        public virtual bool EventsRadio { get; set; }
    }
}
