/*
 * Serializable snapshot of an alarm panel: fixed-size lists of zone, PGM and partition statuses,
 * the last message seen, and a panel password with a format check.
 */
using System;
using System.Collections.Generic;

namespace Common.MeshDTO
{
    [Serializable]
    public class AlarmCentralDTO
    {
        /// <summary>
        /// These constants size the lists built in the constructor: 128 zones, 19 PGMs and 8
        /// partitions.
        /// </summary>
        private const int maxZones = 128;
        private const int maxPGMs = 19;
        private const int maxPartitions = 8;

        public virtual List<ZoneDTO> Zones { get; set; }
        public virtual List<PGMDTO> PGMs { get; set; }
        public virtual List<PartitionDTO> Partitions { get; set; }

        public virtual DateTime? LastMessageReceived { get; set; }
        public virtual string LastMessage { get; set; }
        public virtual string Password { get; set; }

        public virtual bool IsPasswordValid
        {
            get
            {
                int parsedNumber = 0;
                // Valid only for exactly six characters that int.TryParse accepts. '123456'
                // passes, '12345' and '12a456' fail, and null fails before any parse.
                return (Password != null && Password.Length == 6 && int.TryParse(Password, out parsedNumber));
            }
        }

        public AlarmCentralDTO()
        {
            Zones = new List<ZoneDTO>();
            PGMs = new List<PGMDTO>();
            Partitions = new List<PartitionDTO>();

            // Each slot holds a fresh DTO whose Status is its enum's default, so every list has
            // its full length from the start.
            for (int i = 0; i < maxPartitions; i++)
                Partitions.Add(new PartitionDTO());

            for (int i = 0; i < maxPGMs; i++)
                PGMs.Add(new PGMDTO());

            for (int i = 0; i < maxZones; i++)
                Zones.Add(new ZoneDTO());
        }
    }

    [Serializable]
    public class ZoneDTO
    {
        //Versão DTO de Zone. Contém apenas propriedades para serialização.

        public ZoneStatus Status;
    }

    [Serializable]
    public class PGMDTO
    {
        public PGMStatus Status;
    }

    /// <summary>
    /// Status only; unlike the MeshDB classes, there is no color or hint logic here.
    /// </summary>
    [Serializable]
    public class PartitionDTO
    {
        public PartitionStatus Status;
    }
}
