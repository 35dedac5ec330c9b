/*
 * Holds a panel's decoded state: zone, PGM and partition lists pre-filled to fixed lengths, the
 * last message and its time, a password, and vendor-specific model and open-zone data.
 */
using System;
using System.Collections.Generic;

namespace Common.MeshDB
{
    public class AlarmCentral
    {
        // Sized for the largest panel the decoders index: 128 zones (Lorrevio),
        // 19 PGMs (Intelbras) and 17 partitions (JFL).
        private const int maxZones = 128;
        private const int maxPGMs = 19;
        private const int maxPartitions = 17;

        public virtual List<Zone> Zones { get; set; }
        public virtual List<PGM> PGMs { get; set; }
        public virtual List<Partition> Partitions { get; set; }

        public virtual DateTime? LastMessageReceived { get; set; }
        public virtual string LastMessage { get; set; }
        public virtual string Password { get; set; }

        public virtual byte[] JFLModelo { get; set; }
        public virtual string JFLModeloStr { get; set; }
        public virtual bool[] JFLZonesOpen { get; set; }
        public virtual bool[] ParadoxZonesOpen { get; set; }
        public virtual string CompatecHwFwInfo { get; set; }

        /// <summary>
        /// Valid means exactly six characters that int.TryParse accepts. "123456" passes and
        /// "12345" fails, while "-12345" passes because the sign counts as a character.
        /// </summary>
        public virtual bool IsPasswordValid
        {
            get
            {
                int parsedNumber = 0;
                return (Password != null && Password.Length == 6 && int.TryParse(Password, out parsedNumber));
            }
        }

        public AlarmCentral()
        {
            Zones = new List<Zone>();
            PGMs = new List<PGM>();
            Partitions = new List<Partition>();

            // The lists start with 17, 19 and 128 new entries, so index lookups within those
            // bounds work before any decoding.
            for (int i = 0; i < maxPartitions; i++)
                Partitions.Add(new Partition());

            for (int i = 0; i < maxPGMs; i++)
                PGMs.Add(new PGM());

            for (int i = 0; i < maxZones; i++)
                Zones.Add(new Zone());

            // Open-zone flags start all false: 99 entries for JFL and 32 for Paradox.
            JFLZonesOpen = new bool[99];
            ParadoxZonesOpen = new bool[32];
        }
    }
}
