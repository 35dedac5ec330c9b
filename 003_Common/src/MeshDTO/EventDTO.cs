/*
 * Serializable record of one received event: its source, account, zone, partition, event code and
 * extra number. The receive time is also exposed as a date part and a time of day.
 */
using System;

namespace Common.MeshDTO
{
    [Serializable]
    public class EventDTO
    {
        public EventDTO() { }

        public virtual DateTime ReceivedDate
        {
            get
            {
                return Received.Date;
            }
        }

        public virtual TimeSpan ReceivedTime
        {
            get
            {
                // Truncates to whole seconds, so 09:15:42.900 reads as 09:15:42.
                return new TimeSpan(Received.Hour, Received.Minute, Received.Second);
            }
        }

        public virtual DateTime Received { get; set; }
        public virtual CommunicationSource Source { get; set; }
        public virtual string Account { get; set; }
        public virtual int Zone { get; set; }
        public virtual string EventCode { get; set; }
        public virtual int Partition { get; set; }
        public virtual string ExtraNumber { get; set; }
    }
}
