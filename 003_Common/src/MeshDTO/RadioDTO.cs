/*
 * Serializable state of an ordinary, non-master radio. It extends the shared radio fields with
 * client code and event mappings, a PGM module, per-panel alarm central snapshots and firmware
 * update progress. Both constructors create the same lists and central snapshots; the first also
 * sets the ID, name, position and account.
 */
using Syncfusion.Windows.PropertyGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Common.MeshDTO
{
    /// <summary>
    /// Conteúdo base dos rádios não mestres (converters)
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjects))]
    public class RadioDTO : BaseRadioDTO
    {
        /// <summary>
        /// Lat, Lon and account default to null, and a null account stays null through the
        /// upper-casing setter.
        /// </summary>
        public RadioDTO(MasterRadioDTO parent, uint id, string name, double? lat = null, double? lon = null, string account = null)
            : base()
        {
            RadioID = id;
            Name = name;
            Lat = lat;
            Lon = lon;
            Route = new List<int>();
            RSSI = new List<RSSIInfoDTO>();
            Noise = new List<NoiseInfoDTO>();
            ClientCodePartitions = new List<ClientCodePartitionDTO>();
            ClientEventCodes = new List<ClientEventCodeDTO>();

            // Creates five of the six AlarmCentralDTO properties, each preallocating 128 zones, 19
            // PGMs and 8 partitions. The sixth, declared last, is left null, and so is PGM.
            IntelbrasCentral = new AlarmCentralDTO();
            RadioengeCentral = new AlarmCentralDTO();
            ParadoxCentral = new AlarmCentralDTO();
            JFLCentral = new AlarmCentralDTO();
            CompatecCentral = new AlarmCentralDTO();
            RouteNew = false;

            Account = account;
        }
        public RadioDTO()
            : base()
        {
            Route = new List<int>();
            RSSI = new List<RSSIInfoDTO>();
            Noise = new List<NoiseInfoDTO>();
            ClientCodePartitions = new List<ClientCodePartitionDTO>();
            ClientEventCodes = new List<ClientEventCodeDTO>();

            IntelbrasCentral = new AlarmCentralDTO();
            RadioengeCentral = new AlarmCentralDTO();
            ParadoxCentral = new AlarmCentralDTO();
            JFLCentral = new AlarmCentralDTO();
            CompatecCentral = new AlarmCentralDTO();
            RouteNew = false;
        }

        public DateTime lastE886 { get; set; }
        public DateTime lastE882 { get; set; }

        public virtual DateTime LastPGMEventReceived { get; set; }
        /// <summary>
        /// Neither constructor creates this, so it is null until assigned.
        /// </summary>
        public virtual RadioPGMDTO PGM { get; set; }

        public virtual List<ClientCodePartitionDTO> ClientCodePartitions { get; set; }
        public virtual int RadioPartition { get; set; }

        public virtual DateTime LastPartitionUpdateReceived { get; set; }
        public virtual List<ClientEventCodeDTO> ClientEventCodes { get; set; }
        public virtual int ClientCodeLastMessageType { get; set; }

        /// <summary>
        /// Threshold test on the last message type. 0x55 (85) enables the protocol only, while 0x56
        /// or higher also makes event codes editable.
        /// </summary>
        public virtual bool ClientCodeIsProtocolEnabled { get { return ClientCodeLastMessageType >= 0x55; } }

        public virtual bool ClientCodeIsEventCodeEditable { get { return ClientCodeLastMessageType >= 0x56; } }

        public virtual int Communication { get; set; }

        public virtual AlarmCentralDTO IntelbrasCentral { get; set; }

        public virtual AlarmCentralDTO RadioengeCentral { get; set; }

        public virtual AlarmCentralDTO ParadoxCentral { get; set; }

        public virtual AlarmCentralDTO JFLCentral { get; set; }

        public virtual AlarmCentralDTO CompatecCentral { get; set; }

        public virtual AlarmCentralDTO LorrevioCentral { get; set; }

        public virtual FirmwareUpdateStatus firmwareUpdateStatus { get; set; }

        /// <summary>
        /// Holds a reference to another RadioDTO rather than a numeric ID.
        /// </summary>
        public virtual RadioDTO firmwareToFromID { get; set; }

        public virtual int firmwareUpdatePercentage { get; set; }

        public virtual DateTime LastEventReceivedTime { get; set; }

        public virtual string LastEventReceived { get; set; }
    }
}
