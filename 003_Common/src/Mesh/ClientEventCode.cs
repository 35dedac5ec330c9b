/*
 * Holds one client code mapping: a radio, a partition ID, a partition event number and an inverted
 * flag, set together by the four-argument constructor or one by one after the empty one.
 */
namespace Common.Mesh
{
    public class ClientEventCode
    {
        /// <summary>
        /// ID fills ClientCodePartitionID and Inverted fills ClientCodePartEventInverted.
        /// </summary>
        public ClientEventCode(int ID, int ClientCodePartitionEvent, bool Inverted, Radio rd)
        {
            Radio = rd;
            ClientCodePartEventInverted = Inverted;
            this.ClientCodePartitionEvent = ClientCodePartitionEvent;
            ClientCodePartitionID = ID;
        }

        public ClientEventCode()
        {

        }

        public virtual Radio Radio { get; set; }
        public virtual int ClientCodePartitionID { get; set; }
        public virtual int ClientCodePartitionEvent { get; set; }
        public virtual bool ClientCodePartEventInverted { get; set; }
    }
}
