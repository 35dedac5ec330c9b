/*
 * Holds one mesh radio's state under a MasterRadio parent and derives display strings and status
 * codes from that state. Some getters lazily read the parent's shared Events and Radios
 * collections. Most collection reads and writes take Utils._locker, so they coordinate with other
 * code that uses the same lock. Per-partition client codes and the two partition event settings
 * are stored as list entries, created on first write and edited in place afterwards. The firmware
 * and pin-status getters compare version numbers, event codes and timestamps against fixed
 * thresholds and the parent's test interval to produce codes and labels.
 */
using Syncfusion.Windows.PropertyGrid;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Mesh
{
    /// <summary>
    /// Property-grid controls that honor TypeConverterAttribute consult the ExpandableObjects
    /// converter when they display a Radio.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(ExpandableObjects))]
    public class Radio: BaseRadio
    {
        /// <summary>
        /// Cache for the newest event time. DateTime.MinValue means "not loaded yet", and either
        /// lazy getter may fill it.
        /// </summary>
        private DateTime _LastEventReceivedTime;
        /// <summary>
        /// Cache for the newest event code. Both null and "" count as "not loaded", so assigning ""
        /// forces a rescan on the next read.
        /// </summary>
        private string _LastEventReceived;


        /// <summary>
        /// MasterRd must be set here because the lazy event getters, the firmware strings and
        /// PinStatusStatus all dereference it. Lat and Lon stay null when no coordinates are
        /// supplied.
        /// </summary>
        public Radio(MasterRadio parent, uint id, string name, double? lat = null, double? lon = null, string account = null)
        {
            MasterRd = parent;
            RadioID = id;
            Name = name;
            Lat = lat;
            Lon = lon;

            // Every list starts empty rather than null, so the partition and event-code accessors
            // can query and Add without null checks.
            Route = new List<int>();
            Routes = new List<RouteInfo>();
            RSSI = new List<RSSIInfo>();
            Noise = new List<NoiseInfo>();
            ClientCodePartitions = new List<ClientCodePartition>();
            ClientEventCodes = new List<ClientEventCode>();

            // Of the alarm-central references, only these two are nulled explicitly. The others
            // start at the reference-type default.
            IntelbrasCentral = null;
            RadioengeCentral = null;
            RouteNew = false;
            Account = account;

        }

        /// <summary>
        /// This constructor sets neither MasterRd nor RadioID, so MasterRd must be assigned before
        /// reading anything that scans the parent's events or radios.
        /// </summary>
        public Radio()
        {
            Route = new List<int>();
            Routes = new List<RouteInfo>();
            RSSI = new List<RSSIInfo>();
            Noise = new List<NoiseInfo>();
            ClientCodePartitions = new List<ClientCodePartition>();
            ClientEventCodes = new List<ClientEventCode>();

            IntelbrasCentral = null;
            RadioengeCentral = null;
            RouteNew = false;
            
        }

       
        /// <summary>
        /// StatusFlags is tested bit by bit, and each set bit appends its resource text to the
        /// fixed "OK " prefix with no separator. For example, StatusFlags = 5 sets bits 1 and 4,
        /// giving "OK " + FlagReceivingContactID + FlagLineVoltage. Bits above 4 are ignored.
        /// </summary>
        public virtual string GetStatusFlags
        {
            get
            {
                string msg = "OK ";
                if ((StatusFlags & 1) != 0)
                    msg += Properties.Resources.FlagReceivingContactID;
                if ((StatusFlags & 2) != 0)
                    msg += Properties.Resources.FlagBypassRele;
                if ((StatusFlags & 4) != 0)
                    msg += Properties.Resources.FlagLineVoltage;

                return msg;
            }
        }

        /// <summary>
        /// On the first read, the getter picks this radio's newest event from the parent. It keeps
        /// events whose Zone equals RadioID, orders them by Received and takes the last one. It
        /// then fills both caches together.
        /// </summary>
        public virtual DateTime LastEventReceivedTime
        {
            get
            {
                lock (Utils._locker)
                {
                    if (_LastEventReceivedTime == DateTime.MinValue)
                    {
                        var last = MasterRd.Events.Where(x => x.Zone == RadioID).OrderBy(d => d.Received).LastOrDefault();
                        // When no event matches, the cache stays MinValue and the scan repeats on
                        // every read. PinStatusStatus then treats MinValue as older than any
                        // cutoff.
                        if (last != null)
                        {
                            _LastEventReceivedTime = last.Received;
                            _LastEventReceived = last.EventCode;
                        }
                    }

                    return _LastEventReceivedTime;
                }
            }

            // The setter replaces only the time and does not touch the code cache, so the two
            // caches can describe different events.
            set
            {
                _LastEventReceivedTime = value;
            }
        }




        /// <summary>
        /// This getter uses the same lazy scan as LastEventReceivedTime, but it is triggered by a
        /// null or empty code cache instead of by MinValue.
        /// </summary>
        public virtual string LastEventReceived
        {
            get
            {
                lock (Utils._locker)
                {
                    if (_LastEventReceived == "" || _LastEventReceived == null)
                    {
                        var last = MasterRd.Events.Where(x => x.Zone == RadioID).OrderBy(d => d.Received).LastOrDefault();
                        if (last != null)
                        {
                            // A reload here also overwrites the time cache. A time set earlier
                            // through the setter is therefore replaced whenever the code cache was
                            // empty.
                            _LastEventReceivedTime = last.Received;
                            _LastEventReceived = last.EventCode;
                        }
                    }

                    return _LastEventReceived;
                }
            }

            set
            {
                _LastEventReceived = value;
            }
        }

        /// <summary>
        /// The default DateTime marks "never received".
        /// </summary>
        public virtual System.DateTime LastPGMEventReceived { get; set; }
        public virtual string LastPGMEventReceivedString
        {
            get
            {
                // The default value shows as an empty string. Any other value is formatted with
                // DateTime.ToString in the current culture.
                return LastPGMEventReceived == new DateTime() ? "" : LastPGMEventReceived.ToString();
            }
        }   

        public virtual RadioPGM PGM { get; set; }

        /// <summary>
        /// The partition accessors match entries by PartitionID and act only on the first match, so
        /// each partition is expected to appear at most once.
        /// </summary>
        public virtual IList<ClientCodePartition> ClientCodePartitions{ get; set; }
        /// <summary>
        /// The getter returns the first entry's ClientCode for Partition0, or "" when no entry
        /// exists. The setter edits that entry in place, or appends a new one when none exists.
        /// </summary>
        public virtual string ClientCodePartition0
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition0).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {              
                int partition = (int)ClientCodePartitionOptions.Partition0;
                if (ClientCodePartitions.Where(x => x.PartitionID == partition).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == partition).First().ClientCode = value;
                else
                {
                    lock (Utils._locker)
                    {
                        // The third argument is true only when this partition equals
                        // RadioPartition at creation time. Changing RadioPartition later does not
                        // update entries that already exist.
                        ClientCodePartitions.Add(new ClientCodePartition(partition, value, (RadioPartition == partition) ? true : false, this));
                    }
                }
            }
        }


        /// <summary>
        /// This uses the same lookup and create-on-write pattern as ClientCodePartition0, keyed by
        /// Partition1.
        /// </summary>
        public virtual string ClientCodePartition1
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition1).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {               
                int partition = (int)ClientCodePartitionOptions.Partition1;
                if (ClientCodePartitions.Where(x => x.PartitionID == partition).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == partition).First().ClientCode = value;
                else
                {
                    lock (Utils._locker)
                    {
                        ClientCodePartitions.Add(new ClientCodePartition(partition, value, (RadioPartition == partition) ? true : false, this));
                    }
                }
            }
        }

        /// <summary>
        /// This uses the same pattern, keyed by Partition2.
        /// </summary>
        public virtual string ClientCodePartition2
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition2).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                int partition = (int)ClientCodePartitionOptions.Partition2;
                if (ClientCodePartitions.Where(x => x.PartitionID == partition).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == partition).First().ClientCode = value;
                else
                {
                    lock (Utils._locker)
                    {
                        ClientCodePartitions.Add(new ClientCodePartition(partition, value, (RadioPartition == partition) ? true : false, this));
                    }
                }
            }
        }

        /// <summary>
        /// This uses the same pattern, keyed by Partition3.
        /// </summary>
        public virtual string ClientCodePartition3
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition3).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                int partition = (int)ClientCodePartitionOptions.Partition3;
                if (ClientCodePartitions.Where(x => x.PartitionID == partition).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == partition).First().ClientCode = value;
                else
                {
                    lock (Utils._locker)
                    {
                        ClientCodePartitions.Add(new ClientCodePartition(partition, value, (RadioPartition == partition) ? true : false, this));
                    }
                }
            }
        }

        /// <summary>
        /// This uses the same pattern, keyed by Partition4.
        /// </summary>
        public virtual string ClientCodePartition4
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition4).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                int partition = (int)ClientCodePartitionOptions.Partition4;
                if (ClientCodePartitions.Where(x => x.PartitionID == partition).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == partition).First().ClientCode = value;
                else
                {
                    lock (Utils._locker)
                    {
                        ClientCodePartitions.Add(new ClientCodePartition(partition, value, (RadioPartition == partition) ? true : false, this));
                    }
                }
            }
        }

        /// <summary>
        /// This uses the same pattern, keyed by Partition5.
        /// </summary>
        public virtual string ClientCodePartition5
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition5).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                int partition = (int)ClientCodePartitionOptions.Partition5;
                if (ClientCodePartitions.Where(x => x.PartitionID == partition).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == partition).First().ClientCode = value;
                else
                {
                    lock (Utils._locker)
                    {
                        ClientCodePartitions.Add(new ClientCodePartition(partition, value, (RadioPartition == partition) ? true : false, this));
                    }
                }
            }
        }

        /// <summary>
        /// This uses the same pattern, keyed by Partition6.
        /// </summary>
        public virtual string ClientCodePartition6
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition6).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                int partition = (int)ClientCodePartitionOptions.Partition6;
                if (ClientCodePartitions.Where(x => x.PartitionID == partition).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == partition).First().ClientCode = value;
                else
                {
                    lock (Utils._locker)
                    {
                        ClientCodePartitions.Add(new ClientCodePartition(partition, value, (RadioPartition == partition) ? true : false, this));
                    }
                }
            }
        }

        /// <summary>
        /// This uses the same pattern, keyed by Partition7.
        /// </summary>
        public virtual string ClientCodePartition7
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition7).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                int partition = (int)ClientCodePartitionOptions.Partition7;
                if (ClientCodePartitions.Where(x => x.PartitionID == partition).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == partition).First().ClientCode = value;
                else
                {
                    lock (Utils._locker)
                    {
                        ClientCodePartitions.Add(new ClientCodePartition(partition, value, (RadioPartition == partition) ? true : false, this));
                    }
                }
            }
        }

        /// <summary>
        /// This uses the same pattern, keyed by Partition8.
        /// </summary>
        public virtual string ClientCodePartition8
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition8).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                int partition = (int)ClientCodePartitionOptions.Partition8;
                if (ClientCodePartitions.Where(x => x.PartitionID == partition).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == partition).First().ClientCode = value;
                else
                {
                    lock (Utils._locker)
                    {
                        ClientCodePartitions.Add(new ClientCodePartition(partition, value, (RadioPartition == partition) ? true : false, this));
                    }
                }
            }
        }

        /// <summary>
        /// Compared with each partition ID when a new ClientCodePartition entry is created.
        /// </summary>
        public virtual int RadioPartition { get; set; }

        /// <summary>
        /// The default DateTime means no partition update has arrived, which keeps
        /// haveClientCodePartition false.
        /// </summary>
        public virtual System.DateTime LastPartitionUpdateReceived { get; set; }
        public virtual string LastPartitionUpdateReceivedString
        {
            get
            {
                // Formatted the same way as LastPGMEventReceivedString: the default value shows as
                // "".
                return LastPartitionUpdateReceived == new DateTime() ? "" : LastPartitionUpdateReceived.ToString();
            }
        }

        /// <summary>
        /// Holds at most the entries the accessors below create, keyed by ClientCodePartitionID 1
        /// and 2.
        /// </summary>
        public virtual IList<ClientEventCode> ClientEventCodes { get; set; }
        
        /// <summary>
        /// While ClientCodeIsEventCodeEditable is false (ClientCodeLastMessageType below 86), the
        /// getter returns 130 and ignores any stored entry. Otherwise it returns the stored value,
        /// or 130 when entry 1 is missing. For example, with message type 85 and a stored 200, it
        /// reads 130.
        /// </summary>
        public virtual int ClientCodePartEvent1
        {
            get
            {
                lock (Utils._locker)
                { 
                    if (ClientCodeIsEventCodeEditable == false)
                        return 130;

                    return ClientEventCodes.Where(x => x.ClientCodePartitionID == 1).FirstOrDefault()?.ClientCodePartitionEvent ?? 130;
                }
            }
            // The setter stores the value even when editing is disabled. The stored value only
            // becomes visible once the message type reaches 86.
            set
            {
                int partition = 1;

                lock (Utils._locker)
                {
                    if (ClientEventCodes.Where(x => x.ClientCodePartitionID == partition).Count() > 0)
                        ClientEventCodes.Where(x => x.ClientCodePartitionID == partition).First().ClientCodePartitionEvent = value;
                    else
                        ClientEventCodes.Add(new ClientEventCode(partition, value, ClientCodePartEvent1Inverted, this));
                }
                         
            }
        }

        /// <summary>
        /// This mirrors ClientCodePartEvent1 with a fallback of 401, but the editable check runs
        /// before the lock is taken.
        /// </summary>
        public virtual int ClientCodePartEvent2
        {
            get
            {
                if (ClientCodeIsEventCodeEditable == false)
                    return 401;

                lock (Utils._locker)
                {
                    return ClientEventCodes.Where(x => x.ClientCodePartitionID == 2).FirstOrDefault()?.ClientCodePartitionEvent ?? 401;
                }
            }
            set
            {
                int partition = 2;

                lock (Utils._locker)
                {
                    if (ClientEventCodes.Where(x => x.ClientCodePartitionID == partition).Count() > 0)
                        ClientEventCodes.Where(x => x.ClientCodePartitionID == partition).First().ClientCodePartitionEvent = value;
                    else
                        ClientEventCodes.Add(new ClientEventCode(partition, value, ClientCodePartEvent2Inverted, this));
                }
            }
        }


        /// <summary>
        /// The fallbacks differ by case: false when not editable, but true when editable and entry
        /// 1 is missing.
        /// </summary>
        public virtual bool ClientCodePartEvent1Inverted
        {
            get
            {
                if (ClientCodeIsEventCodeEditable == false)
                    return false;

                lock (Utils._locker)
                {
                    return ClientEventCodes.Where(x => x.ClientCodePartitionID == 1).FirstOrDefault()?.ClientCodePartEventInverted ?? true;
                }
            }
            set
            {
                int partition = 1;

                lock (Utils._locker)
                {
                    if (ClientEventCodes.Where(x => x.ClientCodePartitionID == partition).Count() > 0)
                        ClientEventCodes.Where(x => x.ClientCodePartitionID == partition).First().ClientCodePartEventInverted = value;
                    else
                        ClientEventCodes.Add(new ClientEventCode(partition, 130, value, this));
                }
            }
        }


        /// <summary>
        /// The fallbacks are reversed from ClientCodePartEvent1Inverted: true when not editable,
        /// and false when editable with no entry 2.
        /// </summary>
        public virtual bool ClientCodePartEvent2Inverted
        {
            get
            {
                lock (Utils._locker)
                {
                    if (ClientCodeIsEventCodeEditable == false)
                        return true;

                    return ClientEventCodes.Where(x => x.ClientCodePartitionID == 2).FirstOrDefault()?.ClientCodePartEventInverted ?? false;
                }
            }
            set
            {
                int partition = 2;

                lock (Utils._locker)
                {
                    if (ClientEventCodes.Where(x => x.ClientCodePartitionID == partition).Count() > 0)
                        ClientEventCodes.Where(x => x.ClientCodePartitionID == partition).First().ClientCodePartEventInverted = value;
                    else
                        ClientEventCodes.Add(new ClientEventCode(partition, 401, value, this));
                }
            }
        }

        /// <summary>
        /// Both capability flags below are derived only from this number.
        /// </summary>
        public virtual int ClientCodeLastMessageType { get; set; }
        public virtual bool ClientCodeIsProtocolEnabled
        {
            get
            {
                // The thresholds nest: 85 enables the protocol but not event-code editing, and 86
                // or more enables both.
                return ClientCodeLastMessageType >= 85;
            }
        }

        public virtual bool ClientCodeIsEventCodeEditable
        {
            get
            {
                // Every event-code getter falls back to fixed defaults when this is false.
                return ClientCodeLastMessageType >= 86;
            }
        }

        public virtual bool haveClientCodePartition
        {
            get
            {
                lock (Utils._locker)
                {
                    // All three conditions must hold: the list is non-null, the list is non-empty,
                    // and a partition update time has been recorded. Entries created through the
                    // setters alone do not make this true.
                    if (ClientCodePartitions != null && ClientCodePartitions.Count > 0 && LastPartitionUpdateReceived != new DateTime() && LastPartitionUpdateReceived != null)
                        return true;

                    return false;
                }
            }
        }


        public virtual int Communication { get; set; }
        public virtual string CommunicationString
        {
            get
            {
                // The getter returns the first Value whose Key equals Communication, or the
                // literal "0" when no key matches. The collection is filtered twice: once to test
                // for a match and once to fetch it.
                return Common.Communication.Definitions.AlarmCommunication.Where(x => x.Key == this.Communication).Count() > 0 ? Common.Communication.Definitions.AlarmCommunication.Where(x => x.Key == this.Communication).First().Value : "0";
            }
        }

        /// <summary>
        /// The parent supplies Events, Radios, PeriodicTest and RandVarPeriodicTest to the lazy and
        /// status getters.
        /// </summary>
        public virtual MasterRadio MasterRd { get; set; }

        public virtual AlarmCentral IntelbrasCentral { get; set; }
        public virtual AlarmCentral RadioengeCentral { get; set; }
        public virtual AlarmCentral ParadoxCentral { get; set; }
        public virtual DateTime ParadoxUltimoLogin { get; set; }
        public virtual AlarmCentral JFLCentral { get; set; }
        public virtual AlarmCentral CompatecCentral { get; set; }
        public virtual AlarmCentral LorrevioCentral { get; set; }



        public virtual FirmwareUpdateStatus firmwareUpdateStatus { get; set; }
        public virtual Radio firmwareToFromID { get; set; }
        public virtual int firmwareUpdatePercentage { get; set; }

        /// <summary>
        /// The getter returns "XX" for firmware version 0, "2A" while sending, "2B" while
        /// receiving, and "XX" for any other non-None update state. Otherwise it returns "1" if the
        /// firmware is below the hardware's threshold and "0" if not, followed by MemoryBankString.
        /// </summary>
        public virtual string PinFirmwareStatusString
        {
            get
            {
                if (VersionFW == 0x0)
                    return "XX";

                if (firmwareUpdateStatus != FirmwareUpdateStatus.None)
                {
                    if (firmwareUpdateStatus == FirmwareUpdateStatus.Sending)
                        return "2A";

                    if (firmwareUpdateStatus == FirmwareUpdateStatus.Receiving)
                        return "2B";

                    return "XX";
                }

                lock (Utils._locker)
                {
                    uint lastVersion = MasterRd.Radios.Where(v => v.VersionHW == VersionHW).Max(x => x.VersionFW);
                    uint lastRevision = MasterRd.Radios.Where(v => v.VersionHW == VersionHW && v.VersionFW == lastVersion).Max(x => x.RevisionFW);

                    // Each branch compares major then revision against that hardware's threshold.
                    // For example, v141 with firmware 6 and revision 20 gives 6 == 6 and 20 < 27,
                    // so the result is "1" + MemoryBankString.
                    if (VersionHW == HWVersions.v13)
                    {
                        return ((VersionFW < 6 || VersionFW == 6 && RevisionFW < 4) ? "1" : "0") + MemoryBankString;
                    }
                    else if (VersionHW == HWVersions.v14)
                    {
                        return ((VersionFW < 6 || VersionFW == 6 && RevisionFW < 4) ? "1" : "0") + MemoryBankString;
                    }
                    else if (VersionHW == HWVersions.v141)
                    {
                        return ((VersionFW < 6 || VersionFW == 6 && RevisionFW < 27) ? "1" : "0") + MemoryBankString;
                    }
                    else if (VersionHW == HWVersions.v15)
                    {
                        // The hex literals mean major 20, revision 6.
                        return ((VersionFW < 0x14 || VersionFW == 0x14 && RevisionFW < 0x6) ? "1" : "0") + MemoryBankString;
                    }
                    else if (VersionHW == HWVersions.v21)
                    {
                        return ((VersionFW < 50 || VersionFW == 50 && RevisionFW < 25) ? "1" : "0") + MemoryBankString;
                    }
                    else if (VersionHW == HWVersions.v211)
                    {
                        return ((VersionFW < 50 || VersionFW == 50 && RevisionFW < 29) ? "1" : "0") + MemoryBankString;
                    }
                    else if (VersionHW == HWVersions.v22)
                    {
                        return ((VersionFW < 30 || VersionFW == 30 && RevisionFW < 0) ? "1" : "0") + MemoryBankString;
                    }
                    else if (VersionHW == HWVersions.v25)
                    {
                        return ((VersionFW < 7 || VersionFW == 7 && RevisionFW < 3) ? "1" : "0") + MemoryBankString;
                    }
                    else
                    {
                        return ((VersionFW < 6 || VersionFW == 6 && RevisionFW < 4) ? "1" : "0") + MemoryBankString;
                    }
                }

            }
        }

        /// <summary>
        /// This uses the same per-hardware thresholds as PinFirmwareStatusString, so change both
        /// getters together. Update states other than Sending or Receiving fall through to the
        /// version comparison here instead of producing a fixed code.
        /// </summary>
        public virtual string FirmwareStatusString
        {
            get
            {
                if (VersionFW == 0x0)
                    return Properties.Resources.LabelFirmwareStatusUnknow;

                if (firmwareUpdateStatus == FirmwareUpdateStatus.Sending)
                    return Properties.Resources.LabelFirmwareStatusSending;

                if (firmwareUpdateStatus == FirmwareUpdateStatus.Receiving)
                    return Properties.Resources.LabelFirmwareStatusReceiving;

                lock (Utils._locker)
                {
                    uint lastVersion = MasterRd.Radios.Where(v => v.VersionHW == VersionHW).Max(x => x.VersionFW);
                    uint lastRevision = MasterRd.Radios.Where(v => v.VersionHW == VersionHW && v.VersionFW == lastVersion).Max(x => x.RevisionFW);


                    if (VersionHW == HWVersions.v13)
                    {
                        return (VersionFW < 6 || VersionFW == 6 && RevisionFW < 4) ? Properties.Resources.LabelFirmwareStatusUpdate : Properties.Resources.LabelFirmwareStatusOK;
                    }
                    else if (VersionHW == HWVersions.v14)
                    {
                        return (VersionFW < 6 || VersionFW == 6 && RevisionFW < 4) ? Properties.Resources.LabelFirmwareStatusUpdate : Properties.Resources.LabelFirmwareStatusOK;
                    }
                    else if (VersionHW == HWVersions.v141)
                    {
                        return (VersionFW < 6 || VersionFW == 6 && RevisionFW < 27) ? Properties.Resources.LabelFirmwareStatusUpdate : Properties.Resources.LabelFirmwareStatusOK;
                    }
                    else if (VersionHW == HWVersions.v15)
                    {
                        return (VersionFW < 0x14 || VersionFW == 0x14 && RevisionFW < 0x6) ? Properties.Resources.LabelFirmwareStatusUpdate : Properties.Resources.LabelFirmwareStatusOK;
                    }
                    else if (VersionHW == HWVersions.v21)
                    {
                        // For example, v21 at firmware 50 revision 25 is not below revision 25, so
                        // it yields LabelFirmwareStatusOK.
                        return (VersionFW < 50 || VersionFW == 50 && RevisionFW < 25) ? Properties.Resources.LabelFirmwareStatusUpdate : Properties.Resources.LabelFirmwareStatusOK;
                    }
                    else if (VersionHW == HWVersions.v211)
                    {
                        return (VersionFW < 50 || VersionFW == 50 && RevisionFW < 29) ? Properties.Resources.LabelFirmwareStatusUpdate : Properties.Resources.LabelFirmwareStatusOK;
                    }
                    else if (VersionHW == HWVersions.v22)
                    {
                        return (VersionFW < 30 || VersionFW == 30 && RevisionFW < 0) ? Properties.Resources.LabelFirmwareStatusUpdate : Properties.Resources.LabelFirmwareStatusOK;
                    }
                    else if (VersionHW == HWVersions.v25)
                    {
                        return (VersionFW < 7 || VersionFW == 7 && RevisionFW < 3) ? Properties.Resources.LabelFirmwareStatusUpdate : Properties.Resources.LabelFirmwareStatusOK;
                    }
                    else
                    {
                        return (VersionFW < 6 || VersionFW == 6 && RevisionFW < 4) ? Properties.Resources.LabelFirmwareStatusUpdate : Properties.Resources.LabelFirmwareStatusOK;
                    }
                }

            }
        }


        /// <summary>
        /// Verifica se o rádio pode atualizar esse 
        /// </summary>
        public virtual bool canSendFirmware(BaseRadio r1)
        {
            // This returns true only when the hardware versions match, the memory banks differ,
            // and this radio is strictly newer: a higher VersionFW, or an equal VersionFW with a
            // higher RevisionFW. Example: this 6.4 vs r1 6.3 on the same hardware in another bank
            // gives true, while 6.4 vs 6.4 gives false.
            if (!(r1.MemoryBank != MemoryBank         && // Pode trocar firmware de banco separado 
                    VersionFW >= r1.VersionFW         && // Apenas com 1º digito FW igual ou maior
                    (VersionFW != r1.VersionFW || (// 1º digito FW for igual 2º tem que ser:
                        RevisionFW > r1.RevisionFW))) || // maior
                !(VersionHW == r1.VersionHW             // Só permite com mesma versão de Hardware
            ))
                return false;

            return true;
        }

        /// <summary>
        /// Verifica se o rádio pode ser atualizado
        /// </summary>
        public virtual bool canReceiveFirmware(BaseRadio r1)
        {
            // The roles are swapped from canSendFirmware: r1 must be strictly newer than this
            // radio, on the same hardware and in a different memory bank. Example: this 6.3 and r1
            // 6.4 gives true.
            if (!(r1.MemoryBank != MemoryBank                     && // Pode trocar firmware de banco separado 
                    r1.VersionFW >= VersionFW                     && // Apenas com 1º digito FW igual ou maior
                    (VersionFW != r1.VersionFW || (                  // 1º digito FW for igual 2º tem que ser:
                        r1.RevisionFW > RevisionFW)))           || // maior
                !(VersionHW == r1.VersionHW                          // Só permite com mesma versão de Hardware
            ))
                return false;

            return true;
        }


        /// <summary>
        /// Branches are checked in priority order, and the first match wins. Reading
        /// LastEventReceived or LastEventReceivedTime here can trigger their lazy scan, which
        /// safely re-enters the same lock.
        /// </summary>
        public virtual int PinStatusStatus
        {
            get
            {
                lock (Utils._locker)
                {
                    int ret = 1;

                    // An "E816" from either source gives 6 and overrides every timing check.
                    if (LastEventReceived == "E816" || LastRadioEventReceived == "E816")
                    {
                        ret = 6;
                    }
                    else if (LastEventReceivedTime < DateTime.Now - new TimeSpan(0, (int)MasterRd.PeriodicTest + MasterRd.RandVarPeriodicTest, 0) || LastEventReceived == "E890")
                    {
                        ret = 5;
                    }
                    else if (LastEventReceived == "E886" || LastEventReceived == "E882")
                    {
                        ret = 4;
                    }
                    else if ((lastE886 > DateTime.Now - new TimeSpan(Utils.systemSettings.PinStatusConfig.E886InLastHours, 0, 0)) || (lastE882 > DateTime.Now - new TimeSpan(Utils.systemSettings.PinStatusConfig.E886InLastHours, 0, 0)))
                    {
                        ret = 3;
                    }


                    return ret;
                }
            }
        }

        /// <summary>
        /// Read only by PinStatusStatus. The default value counts as "not seen recently".
        /// </summary>
        public virtual System.DateTime lastE886 { get; set; }

        public virtual System.DateTime lastE882 { get; set; }
        /// <summary>
        /// PinStatusNames is looked up by the status number, so it must hold entries for 1, 3, 4, 5
        /// and 6.
        /// </summary>
        public virtual string PinStatusStatusString
        {
            get
            {
               return Common.Communication.Definitions.PinStatusNames[PinStatusStatus];
            }
        }
    }
}
