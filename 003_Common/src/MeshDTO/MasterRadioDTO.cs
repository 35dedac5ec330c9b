/*
 * Serializable state of a master radio, adding to the shared radio fields its connection endpoint,
 * serial settings, protocol and timing values, the radios it serves and the events it received.
 */
using System;
using System.Collections.Generic;

namespace Common.MeshDTO
{
    [Serializable]
    public class MasterRadioDTO : BaseRadioDTO
    {
        /// <summary>
        /// IP and IPPort are public fields, not properties, so code that reflects only over
        /// properties does not see them.
        /// </summary>
        public string IP;
        public int IPPort;

        public virtual DateTime? ConnectionStartedAt { get; set; }
        public virtual uint Protocol { get; set; }
        public virtual int SerialBaud { get; set; }
        public virtual int Speed { get; set; }
        public virtual string MasterPartition { get; set; }
        public virtual uint CommandEvent { get; set; }
        public virtual uint PeriodicTest { get; set; }
        public virtual uint KeepAliveVersion { get; set; }
        /// <summary>
        /// The HashSet uses reference equality, since neither RadioDTO nor BaseRadioDTO overrides
        /// Equals. The same instance is stored once, but two instances with equal content both
        /// stay.
        /// </summary>
        public virtual HashSet<RadioDTO> Radios { get; set; }
        public virtual List<EventDTO> Events { get; set; }
        public virtual bool isActiveInMap { get; set; } //Propriedade básica da MasterRadio.
        public virtual int InterMessageInterval { get; set; }
        public virtual int BatchInterMessageInterval { get; set; }

        public virtual DateTime LastPing { get; set; }
        public virtual DateTime LastEventReceivedTime { get; set; }
        public virtual string LastEventReceived { get; set; }

        public MasterRadioDTO() : base()
        {
            // Creates every collection, including the base-class lists that BaseRadioDTO leaves
            // null.
            Route = new List<int>();
            Radios = new HashSet<RadioDTO>();
            RSSI = new List<RSSIInfoDTO>();
            Noise = new List<NoiseInfoDTO>();
            Events = new List<EventDTO>();
            // Message intervals take their defaults from Communication.Definitions; Speed and
            // SerialBaud start at -1 rather than 0.
            InterMessageInterval = Communication.Definitions.defaultInterMessageInterval;
            BatchInterMessageInterval = Communication.Definitions.defaultBatchInterMessageInterval;
            Speed = -1;
            SerialBaud = -1;

            // Local time at construction, so a new instance's LastPing is its creation time rather
            // than DateTime.MinValue.
            LastPing = DateTime.Now;
        }
    }
}
