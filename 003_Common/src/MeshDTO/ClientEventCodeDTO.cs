/*
 * Serializable mapping from a client code partition ID to an event number, with an inverted flag.
 */
using System;

namespace Common.MeshDTO
{
    [Serializable]
    public class ClientEventCodeDTO
    {
        public ClientEventCodeDTO(int ID, int ClientCodePartitionEvent, bool Inverted, RadioDTO rd)
        {
            // Constructor arguments are stored under longer names: ID becomes
            // ClientCodePartitionID and Inverted becomes ClientCodePartEventInverted.
            this.ClientCodePartEventInverted = Inverted;
            this.ClientCodePartitionEvent = ClientCodePartitionEvent;
            this.ClientCodePartitionID = ID;
        }
        public ClientEventCodeDTO() { }
        public virtual int ClientCodePartitionID { get; set; }
        public virtual int ClientCodePartitionEvent { get; set; }
        public virtual bool ClientCodePartEventInverted { get; set; }
    }
}
