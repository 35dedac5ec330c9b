/*
 * Pairs a partition number with a client code and an events flag, and lists the partition options
 * zero through eight as an int-backed enum.
 */
namespace Common.Mesh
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
        /// <summary>
        /// The code is upper-cased both when stored and when read, so "ab12" comes back as "AB12";
        /// null stays null.
        /// </summary>
        public virtual string ClientCode { get { return _ClientCode?.ToUpper() ?? _ClientCode; } set { _ClientCode = value?.ToUpper() ?? value; } }
        public virtual bool EventsRadio { get; set; }
    }

    public enum ClientCodePartitionOptions : int
    {
        Partition0 = 0,
        Partition1 = 1,
        Partition2 = 2,
        Partition3 = 3,
        Partition4 = 4,
        Partition5 = 5,
        Partition6 = 6,
        Partition7 = 7,
        Partition8 = 8
    }
}
