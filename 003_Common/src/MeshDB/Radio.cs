/*
 * Models one radio of a mesh network under a MasterRadio parent. It holds the radio's identity,
 * position, route and signal lists, per-partition client codes, event-code settings and firmware
 * state, and turns most of them into display strings or status codes. Several getters take their
 * values from the parent: the last event is looked up lazily in MasterRd.Events by matching Zone
 * to RadioID, and the firmware checks query MasterRd.Radios. Most reads of shared state run under
 * Common.Utils._locker. Getters such as PinStatusStatus call other locking getters while already
 * holding the lock, which works because a C# lock is reentrant on the same thread. MasterRd must
 * be set before those derived getters are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using Common.Mesh;

namespace Common.MeshDB
{
    // The type converter lets a property grid show a Radio as an expandable object, so its public
    // properties appear as nested rows.
    [TypeConverter(typeof(Syncfusion.Windows.PropertyGrid.ExpandableObjects))]
#pragma warning disable CA1063 // Implement IDisposable Correctly
    public class Radio : BaseRadio
#pragma warning restore CA1063 // Implement IDisposable Correctly
    {
        #region constructors
        /// <summary>
        /// Sets the parent, identity, optional coordinates and account, and creates every list
        /// property empty so callers can add to them at once. The central references are cleared
        /// and RouteNew starts false.
        /// </summary>
        public Radio(MasterRadio parent, uint id, string name, double? lat = null, double? lon = null, string account=null)
        {
            // MasterRd is what the lazy event lookups and firmware comparisons read, so a radio
            // built here can use those getters right away.
            this.MasterRd = parent;

            this.RadioID = id;
            this.Name = name;
            this.Lat = lat;
            this.Lon = lon;

            this.Route = new List<Int32>();
            this.Routes = new List<RouteInfo>();
            this.RSSI = new List<RSSIInfo>();
            this.Noise = new List<NoiseInfo>();
            this.ClientCodePartitions = new List<ClientCodePartition>();
            this.ClientEventCodes = new List<ClientEventCode>();

            IntelbrasCentral = null;
            RadioengeCentral = null;
            ParadoxCentral = null;
            JFLCentral = null;
            CompatecCentral = null;
            RouteNew = false;

            this.Account = account;
        }
        /// <summary>
        /// Creates the same empty lists and cleared references as the full constructor but leaves
        /// MasterRd unset. MasterRd must be assigned before LastEventReceived,
        /// LastEventReceivedTime, the firmware strings or PinStatusStatus are read.
        /// </summary>
        public Radio()
        {
            this.Route = new List<Int32>();
            this.Routes = new List<RouteInfo>();
            this.RSSI = new List<RSSIInfo>();
            this.Noise = new List<NoiseInfo>();
            this.ClientCodePartitions = new List<ClientCodePartition>();
            this.ClientEventCodes = new List<ClientEventCode>();

            IntelbrasCentral = null;
            RadioengeCentral = null;
            ParadoxCentral = null;
            JFLCentral = null;
            CompatecCentral = null;
            RouteNew = false;
        }
        #endregion

        /// <summary>
        /// Builds a status text that always starts with "OK " and appends one resource string for
        /// each of the three low bits set in StatusFlags. For example, StatusFlags = 5 (binary 101)
        /// appends the first and third strings, and higher bits are ignored.
        /// </summary>
        virtual public string GetStatusFlags
        {
            get
            {
                string result = "OK ";

                if (0b00000001 == (StatusFlags & 0b00000001)) result += Properties.Resources.FlagReceivingContactID;
                if (0b00000010 == (StatusFlags & 0b00000010)) result += Properties.Resources.FlagBypassRele;
                if (0b00000100 == (StatusFlags & 0b00000100)) result += Properties.Resources.FlagLineVoltage;

                return result;
            }
        }

        /// <summary>
        /// Cached time of the radio's latest event. DateTime.MinValue marks it as not loaded yet.
        /// </summary>
        private DateTime _LastEventReceivedTime;
        virtual public DateTime LastEventReceivedTime
        {
            get
            {
                lock (Common.Utils._locker)
                {
                    // While the cache holds MinValue it is refilled from the parent's event list.
                    // If the radio has no event there, it stays MinValue and the search runs again
                    // on every read.
                    if (_LastEventReceivedTime == null || _LastEventReceivedTime == DateTime.MinValue)
                    {
                        // OrderBy is a stable sort, so when two events share the latest Received
                        // time, LastOrDefault returns the one that comes later in MasterRd.Events.
                        Event ev = MasterRd.Events.Where(x => x.Zone == this.RadioID).OrderBy(d => d.Received).LastOrDefault();
                        if (ev != null)
                        {
                            _LastEventReceivedTime = ev.Received;
                            // Both cached fields are filled from the same event, so the event-code
                            // getter below does not need its own search afterwards.
                            _LastEventReceived = ev.EventCode;
                        }
                    }

                    return _LastEventReceivedTime;
                }
            }
            set
            {
                // The setter takes no lock. Assigning DateTime.MinValue makes the next read search
                // the events again.
                _LastEventReceivedTime = value;
            }
        }

        private string _LastEventReceived;
        virtual public string LastEventReceived
        {
            get
            {
                lock (Common.Utils._locker)
                {
                    // A null or empty code triggers the same search as the time getter, and the
                    // search overwrites the cached time as well.
                    if (_LastEventReceived == "" || _LastEventReceived == null)
                    {
                        Event ev = MasterRd.Events.Where(x => x.Zone == this.RadioID).OrderBy(d => d.Received).LastOrDefault();
                        if (ev != null)
                        {
                            _LastEventReceivedTime = ev.Received;
                            _LastEventReceived = ev.EventCode;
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

        virtual public DateTime LastPGMEventReceived { get; set; }

        virtual public string LastPGMEventReceivedString
        {
            get
            {
                // An unset time (MinValue) shows as an empty string. Otherwise ToString formats it
                // with the current culture.
                return LastPGMEventReceived == null || LastPGMEventReceived == DateTime.MinValue ? "" : LastPGMEventReceived.ToString();
            }
        }

        virtual public RadioPGM PGM { get; set; }

        #region Client Code Partition
        /// <summary>
        /// Client codes keyed by PartitionID. The setters below keep at most one entry per
        /// partition by updating an existing entry before they would add one.
        /// </summary>
        virtual public System.Collections.Generic.IList<ClientCodePartition> ClientCodePartitions { get; set; }

        virtual public string ClientCodePartition0
        {
            get
            {
                // A partition with no entry reads as an empty string, not null.
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition0).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                var pid = (int)ClientCodePartitionOptions.Partition0;
                // Updates the first entry for the partition, or adds one whose third argument
                // records whether the partition equals RadioPartition at that moment. That flag is
                // set only when the entry is created, so changing RadioPartition later does not
                // touch existing entries.
                if (ClientCodePartitions.Where(x => x.PartitionID == pid).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == pid).First().ClientCode = value;
                else
                    ClientCodePartitions.Add(new ClientCodePartition(pid, value, RadioPartition == pid, this));
            }
        }

        virtual public string ClientCodePartition1
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition1).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                var pid = (int)ClientCodePartitionOptions.Partition1;
                if (ClientCodePartitions.Where(x => x.PartitionID == pid).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == pid).First().ClientCode = value;
                else
                    ClientCodePartitions.Add(new ClientCodePartition(pid, value, RadioPartition == pid, this));
            }
        }

        virtual public string ClientCodePartition2
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition2).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                var pid = (int)ClientCodePartitionOptions.Partition2;
                if (ClientCodePartitions.Where(x => x.PartitionID == pid).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == pid).First().ClientCode = value;
                else
                    ClientCodePartitions.Add(new ClientCodePartition(pid, value, RadioPartition == pid, this));
            }
        }
        
        virtual public string ClientCodePartition3
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition3).FirstOrDefault()?.ClientCode ?? "";

            }
            set
            {
                var pid = (int)ClientCodePartitionOptions.Partition3;
                if (ClientCodePartitions.Where(x => x.PartitionID == pid).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == pid).First().ClientCode = value;
                else
                    ClientCodePartitions.Add(new ClientCodePartition(pid, value, RadioPartition == pid, this));
            }
        }
        
        virtual public string ClientCodePartition4
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition4).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                var pid = (int)ClientCodePartitionOptions.Partition4;
                if (ClientCodePartitions.Where(x => x.PartitionID == pid).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == pid).First().ClientCode = value;
                else
                    ClientCodePartitions.Add(new ClientCodePartition(pid, value, RadioPartition == pid, this));
            }
        }
        
        virtual public string ClientCodePartition5
        {
            get
            {

                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition5).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                var pid = (int)ClientCodePartitionOptions.Partition5;
                if (ClientCodePartitions.Where(x => x.PartitionID == pid).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == pid).First().ClientCode = value;
                else
                    ClientCodePartitions.Add(new ClientCodePartition(pid, value, RadioPartition == pid, this));
            }
        }
        
        virtual public string ClientCodePartition6
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition6).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                var pid = (int)ClientCodePartitionOptions.Partition6;
                if (ClientCodePartitions.Where(x => x.PartitionID == pid).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == pid).First().ClientCode = value;
                else
                    ClientCodePartitions.Add(new ClientCodePartition(pid, value, RadioPartition == pid, this));
            }
        }
        
        virtual public string ClientCodePartition7
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition7).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                var pid = (int)ClientCodePartitionOptions.Partition7;
                if (ClientCodePartitions.Where(x => x.PartitionID == pid).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == pid).First().ClientCode = value;
                else
                    ClientCodePartitions.Add(new ClientCodePartition(pid, value, RadioPartition == pid, this));
            }
        }

        virtual public string ClientCodePartition8
        {
            get
            {
                return ClientCodePartitions.Where(x => x.PartitionID == (int)ClientCodePartitionOptions.Partition8).FirstOrDefault()?.ClientCode ?? "";
            }
            set
            {
                var pid = (int)ClientCodePartitionOptions.Partition8;
                if (ClientCodePartitions.Where(x => x.PartitionID == pid).Count() > 0)
                    ClientCodePartitions.Where(x => x.PartitionID == pid).First().ClientCode = value;
                else
                    ClientCodePartitions.Add(new ClientCodePartition(pid, value, RadioPartition == pid, this));
            }
        }
        

        /// <summary>
        /// Compared with the partition id when a ClientCodePartitions entry is first created by a
        /// setter above.
        /// </summary>
        virtual public int RadioPartition { get; set; }

        /// <summary>
        /// Together with a non-empty partition list, a value other than MinValue here makes
        /// haveClientCodePartition true.
        /// </summary>
        virtual public DateTime LastPartitionUpdateReceived { get; set; }

        virtual public string LastPartitionUpdateReceivedString
        {
            get
            {
                return LastPartitionUpdateReceived == null || LastPartitionUpdateReceived == DateTime.MinValue ? "" : LastPartitionUpdateReceived.ToString();
            }
        }
        
        #endregion
        
        #region Client Event Code

        /// <summary>
        /// Event-code settings keyed by ClientCodePartitionID. Only ids 1 and 2 are read or written
        /// by the properties below.
        /// </summary>
        virtual public System.Collections.Generic.IList<ClientEventCode> ClientEventCodes { get; set; }

        /// <summary>
        /// Reads the event code stored for id 1, or 130 when no entry exists. When
        /// ClientCodeIsEventCodeEditable is false, it reports 130 whatever is stored.
        /// </summary>
        virtual public int ClientCodePartEvent1
        {
            get
            {
                lock (Common.Utils._locker)
                {
                    if (!ClientCodeIsEventCodeEditable)
                        return 130;

                    return ClientEventCodes.Where(x=>x.ClientCodePartitionID==1).FirstOrDefault()?.ClientCodePartitionEvent ?? 130;
                }
            }
            set
            {
                var pid = 1;
                lock (Common.Utils._locker)
                { 
                    // Update-or-add keeps a single entry for id 1. A new entry takes its inverted
                    // flag from ClientCodePartEvent1Inverted, read while this lock is already
                    // held.
                    if (ClientEventCodes.Where(x => x.ClientCodePartitionID == pid).Count() > 0)
                        ClientEventCodes.Where(x => x.ClientCodePartitionID == pid).First().ClientCodePartitionEvent = value;
                    else
                        ClientEventCodes.Add(new ClientEventCode(pid, value, ClientCodePartEvent1Inverted, this));
                }
            }
        }
        
        /// <summary>
        /// Same pattern as ClientCodePartEvent1 for id 2, with 401 as both the fallback and the
        /// non-editable value. The editability test here runs before the lock is taken.
        /// </summary>
        virtual public int ClientCodePartEvent2
        {
            get
            {
                if (!ClientCodeIsEventCodeEditable)
                    return 401;

                lock (Common.Utils._locker)
                    return ClientEventCodes.Where(x => x.ClientCodePartitionID == 2).FirstOrDefault()?.ClientCodePartitionEvent ?? 401;
            }
            set
            {
                var pid = 2;
                lock (Common.Utils._locker)
                {
                    if (ClientEventCodes.Where(x => x.ClientCodePartitionID == pid).Count() > 0)
                        ClientEventCodes.Where(x => x.ClientCodePartitionID == pid).First().ClientCodePartitionEvent = value;
                    else
                        ClientEventCodes.Add(new ClientEventCode(pid, value, ClientCodePartEvent2Inverted, this));
                }
            }
        }

        /// <summary>
        /// The non-editable value (false) differs from the fallback for a missing entry (true). So
        /// with an empty list, this flag flips from false to true once ClientCodeLastMessageType
        /// reaches 86.
        /// </summary>
        virtual public bool ClientCodePartEvent1Inverted
        {
            get
            {
                if (!ClientCodeIsEventCodeEditable)
                    return false;

                lock (Common.Utils._locker)
                    return ClientEventCodes.Where(x => x.ClientCodePartitionID == 1).FirstOrDefault()?.ClientCodePartEventInverted ?? true;
            }
            set
            {
                var pid = 1;
                lock (Common.Utils._locker)
                {
                    if (ClientEventCodes.Where(x => x.ClientCodePartitionID == pid).Count() > 0)
                        ClientEventCodes.Where(x => x.ClientCodePartitionID == pid).First().ClientCodePartEventInverted = value;
                    else
                        ClientEventCodes.Add(new ClientEventCode(pid, 130, value, this));
                }
            }
        }

        /// <summary>
        /// Mirror of the id 1 flag with opposite defaults: true when not editable, false when the
        /// entry is missing.
        /// </summary>
        virtual public bool ClientCodePartEvent2Inverted
        {
            get
            {
                lock (Common.Utils._locker)
                {
                    if (!ClientCodeIsEventCodeEditable)
                        return true;

                    return ClientEventCodes.Where(x => x.ClientCodePartitionID == 2).FirstOrDefault()?.ClientCodePartEventInverted ?? false;
                }
            }
            set
            {
                var pid = 2;
                lock (Common.Utils._locker)
                {
                    if (ClientEventCodes.Where(x => x.ClientCodePartitionID == pid).Count() > 0)
                        ClientEventCodes.Where(x => x.ClientCodePartitionID == pid).First().ClientCodePartEventInverted = value;
                    else
                        ClientEventCodes.Add(new ClientEventCode(pid, 401, value, this));
                }
            }
        }
        #endregion

        /// <summary>
        /// Both capability checks below compare against this number, so one field controls protocol
        /// support and event-code editing together.
        /// </summary>
        virtual public int ClientCodeLastMessageType { get; set; }

        virtual public bool ClientCodeIsProtocolEnabled
        {
            get
            {
                // With a value of 85 the protocol is enabled but event codes stay read-only.
                // Editing needs 86 or more.
                return ClientCodeLastMessageType >= 85;
            }
        }

        virtual public bool ClientCodeIsEventCodeEditable
        {
            get
            {
                // While this is false, the four event-code getters ignore stored entries and
                // return their fixed values.
                return ClientCodeLastMessageType >= 86;
            }
        }

        /// <summary>
        /// True only when there is at least one partition entry and a partition update time other
        /// than MinValue. A null list is handled by the short-circuit before Count is read.
        /// </summary>
        virtual public bool haveClientCodePartition 
        { 
            get
            {
                lock (Common.Utils._locker)
                {
                    return ClientCodePartitions != null && ClientCodePartitions.Count > 0 && 
                        LastPartitionUpdateReceived != null && LastPartitionUpdateReceived != DateTime.MinValue;
                }
            }
        }

        virtual public int Communication { get; set; }

        virtual public string CommunicationString
        {
            get
            {
                // Looks up the Communication key in the definitions table and returns its text, or
                // "0" when no key matches.
                return Common.Communication.Definitions.AlarmCommunication.Where(x => x.Key == this.Communication).Count() > 0 ? Common.Communication.Definitions.AlarmCommunication.Where(x => x.Key == this.Communication).First().Value: "0";
            }
        }

        /// <summary>
        /// Parent radio whose Events and Radios collections, periodic-test settings and
        /// lock-protected state the derived getters here read.
        /// </summary>
        virtual public MasterRadio MasterRd { get; set; }

        /// <summary>
        /// References to the alarm centrals linked to this radio. The constructors clear five of
        /// them explicitly.
        /// </summary>
        virtual public AlarmCentral IntelbrasCentral { get; set; }
        virtual public AlarmCentral RadioengeCentral { get; set; }
        virtual public AlarmCentral ParadoxCentral { get; set; }
        virtual public DateTime ParadoxUltimoLogin { get; set; }
        virtual public AlarmCentral JFLCentral { get; set; }
        virtual public AlarmCentral CompatecCentral { get; set; }
        virtual public AlarmCentral LorrevioCentral { get; set; }

        virtual public FirmwareUpdateStatus firmwareUpdateStatus { get; set; }
 
        virtual public Radio firmwareToFromID { get; set; }

        virtual public int firmwareUpdatePercentage { get; set; }

        /// <summary>
        /// Two-character firmware pin code. It returns "XX" when VersionFW is 0 or the status is
        /// neither Idle, Sending nor Receiving, "2A" while sending and "2B" while receiving. When
        /// Idle, it returns "0" or "1" followed by MemoryBankString.
        /// </summary>
        virtual public string PinFirmwareStatusString
        {
            get
            {
                if (VersionFW == 0)
                    return "XX";

                if (firmwareUpdateStatus == FirmwareUpdateStatus.Idle)
                {
                    lock (Common.Utils._locker)
                    {
                        var lastVersion = MasterRd.Radios.Where(v => v.VersionHW == VersionHW).Max(x => x.VersionFW);
                        var lastRevision = MasterRd.Radios.Where(v => v.VersionHW == VersionHW && v.VersionFW == lastVersion).Max(x => x.RevisionFW);

                        // Each hardware version has its own minimum firmware and revision. For
                        // v141 the minimum is 6.27, so firmware 6.27 or 7.0 gives "0" and 6.26
                        // gives "1", followed by the memory bank text.
                        if (VersionHW == HWVersions.v13)
                            return ((VersionFW > 6 || VersionFW == 6 && RevisionFW >= 4) ? 0 : 1).ToString() + MemoryBankString;

                        if (VersionHW == HWVersions.v14)
                            return ((VersionFW > 6 || VersionFW == 6 && RevisionFW >= 4) ? 0 : 1).ToString() + MemoryBankString;

                        if (VersionHW == HWVersions.v141)
                            return ((VersionFW > 6 || VersionFW == 6 && RevisionFW >= 27) ? 0 : 1).ToString() + MemoryBankString;

                        if (VersionHW == HWVersions.v15)
                            return ((VersionFW > 20 || VersionFW == 20 && RevisionFW >= 6) ? 0 : 1).ToString() + MemoryBankString;

                        if (VersionHW == HWVersions.v21)
                            return ((VersionFW > 50 || VersionFW == 50 && RevisionFW >= 25) ? 0 : 1).ToString() + MemoryBankString;

                        if (VersionHW == HWVersions.v211)
                            return ((VersionFW > 50 || VersionFW == 50 && RevisionFW >= 29) ? 0 : 1).ToString() + MemoryBankString;

                        if (VersionHW == HWVersions.v22)
                            return ((VersionFW > 30 || VersionFW == 30 && RevisionFW >= 0) ? 0 : 1).ToString() + MemoryBankString;

                        if (VersionHW == HWVersions.v25)
                            return ((VersionFW > 7 || VersionFW == 7 && RevisionFW >= 3) ? 0 : 1).ToString() + MemoryBankString;

                        // Hardware versions not matched above use the 6.4 minimum.
                        return ((VersionFW > 6 || VersionFW == 6 && RevisionFW >= 4) ? 0 : 1).ToString() + MemoryBankString;
                    }
                }

                // Sending and Receiving are tested only after the Idle branch, and any other
                // status falls through to "XX".
                if (firmwareUpdateStatus == FirmwareUpdateStatus.Sending)
                    return "2A";

                else if (firmwareUpdateStatus == FirmwareUpdateStatus.Receiving)
                    return "2B";

                return "XX";
            }
        }

        /// <summary>
        /// Resource-label counterpart of PinFirmwareStatusString, with the same per-hardware
        /// minimums. Unlike the pin code, every status except Sending and Receiving goes through
        /// the version check, not only Idle.
        /// </summary>
        virtual public string FirmwareStatusString
        {
            get
            {
                // VersionFW 0 is tested first, so a radio with no reported firmware shows unknown
                // even while an update status is set.
                if (VersionFW == 0)
                    return Common.Properties.Resources.LabelFirmwareStatusUnknow;

                if (firmwareUpdateStatus == FirmwareUpdateStatus.Sending)
                    return Common.Properties.Resources.LabelFirmwareStatusSending;

                else if (firmwareUpdateStatus == FirmwareUpdateStatus.Receiving)
                    return Common.Properties.Resources.LabelFirmwareStatusReceiving;

                lock (Common.Utils._locker)
                {
                    var lastVersion = MasterRd.Radios.Where(v => v.VersionHW == VersionHW).Max(x => x.VersionFW);
                    var lastRevision = MasterRd.Radios.Where(v => v.VersionHW == VersionHW && v.VersionFW == lastVersion).Max(x => x.RevisionFW);

                    if (VersionHW == HWVersions.v13)
                        return (VersionFW > 6 || VersionFW == 6 && RevisionFW >= 4) ? Common.Properties.Resources.LabelFirmwareStatusOK: Common.Properties.Resources.LabelFirmwareStatusUpdate;

                    if (VersionHW == HWVersions.v14)
                        return (VersionFW > 6 || VersionFW == 6 && RevisionFW >= 4) ? Common.Properties.Resources.LabelFirmwareStatusOK : Common.Properties.Resources.LabelFirmwareStatusUpdate;

                    if (VersionHW == HWVersions.v141)
                        return (VersionFW > 6 || VersionFW == 6 && RevisionFW >= 27) ? Common.Properties.Resources.LabelFirmwareStatusOK : Common.Properties.Resources.LabelFirmwareStatusUpdate;

                    if (VersionHW == HWVersions.v15)
                        return (VersionFW > 20 || VersionFW == 20 && RevisionFW >= 6) ? Common.Properties.Resources.LabelFirmwareStatusOK : Common.Properties.Resources.LabelFirmwareStatusUpdate;

                    if (VersionHW == HWVersions.v21)
                        return (VersionFW > 50 || VersionFW == 50 && RevisionFW >= 25) ? Common.Properties.Resources.LabelFirmwareStatusOK :Common.Properties.Resources.LabelFirmwareStatusUpdate;

                    if (VersionHW == HWVersions.v211)
                        return (VersionFW > 50 || VersionFW == 50 && RevisionFW >= 29) ? Common.Properties.Resources.LabelFirmwareStatusOK : Common.Properties.Resources.LabelFirmwareStatusUpdate;

                    if (VersionHW == HWVersions.v22)
                        return (VersionFW > 30 || VersionFW == 30 && RevisionFW >= 0) ? Common.Properties.Resources.LabelFirmwareStatusOK : Common.Properties.Resources.LabelFirmwareStatusUpdate;

                    if (VersionHW == HWVersions.v25)
                        return (VersionFW > 7 || VersionFW == 7 && RevisionFW >= 3) ? Common.Properties.Resources.LabelFirmwareStatusOK : Common.Properties.Resources.LabelFirmwareStatusUpdate;

                    return (VersionFW > 6 || VersionFW == 6 && RevisionFW >= 4) ? Common.Properties.Resources.LabelFirmwareStatusOK : Common.Properties.Resources.LabelFirmwareStatusUpdate;
                }
            }

        }

        /// <summary>
        /// True when r1 uses the other memory bank, has the same hardware version, and runs older
        /// firmware than this radio. The FW number may be lower, or equal with a lower revision.
        /// For example, this radio at 6.5 and r1 at 6.4 gives true, while both at 6.4 gives false.
        /// </summary>
        virtual public bool canSendFirmware(BaseRadio r1)
        {
            if (r1.MemoryBank != MemoryBank && VersionFW >= r1.VersionFW
                && (VersionFW != r1.VersionFW || RevisionFW > r1.RevisionFW) &&
                VersionHW == r1.VersionHW)
                return true;
            return false;
        }

        /// <summary>
        /// Mirror of canSendFirmware with the roles swapped: r1 must hold the newer firmware,
        /// checked by version first and then by revision.
        /// </summary>
        virtual public bool canReceiveFirmware(BaseRadio r1)
        {
            if (r1.MemoryBank != MemoryBank && r1.VersionFW >= VersionFW
                && (VersionFW != r1.VersionFW || r1.RevisionFW > RevisionFW) &&
                VersionHW == r1.VersionHW)
                return true;
            return false;
        }

        /// <summary>
        /// Status code picked by fixed priority, each check returning at once: 6 for the test event
        /// code, 5 for a missed periodic test, 4 for the two codes read at the third check, 3 for a
        /// recent battery event in the configured window, otherwise 1. The getters used here may
        /// run an event search under the same reentrant lock.
        /// </summary>
        virtual public int PinStatusStatus
        {
            get
            {
                lock (Common.Utils._locker)
                {
                    //1 - OK
                    //3 - Batt < [min]
                    int result = 1;

                    //6 - TESTE            
                    if (LastEventReceived == "E816" || LastRadioEventReceived == "E816")
                    {
                        result = 6;
                        return result;
                    }

                    //5 - Sem teste
                    if (LastEventReceivedTime < DateTime.Now - new TimeSpan(0, (int)MasterRd.PeriodicTest + MasterRd.RandVarPeriodicTest, 0)
                        || LastEventReceived == "E890")
                    {
                        // Reached when the last event is older than PeriodicTest plus
                        // RandVarPeriodicTest minutes, or the last code is "E890". With 60 and 5
                        // the limit is 65 minutes. A radio with no events at all has MinValue as
                        // its time and always lands here.
                        result = 5;
                        return result;
                    }

                    //4 - PP
                    if (LastEventReceived == "E886" || LastEventReceived == "E882")
                    {
                        // Priority 4 depends only on the cached last event code, so it is never
                        // reached when priority 5 or 6 has already matched.
                        result = 4;
                        return result;
                    }

                    //3 - Batt < [min]
                    int hours = Common.Utils.systemSettings.PinStatusConfig.E886InLastHours;
                    // The window is E886InLastHours hours back from now. With 24, an lastE886 or
                    // lastE882 time from 10 hours ago gives status 3, and one from 30 hours ago
                    // falls through to 1.
                    if ((lastE886 != null && this.lastE886 > DateTime.Now - new TimeSpan(hours, 0, 0))
                         || (lastE882 != null && this.lastE882 > DateTime.Now - new TimeSpan(hours, 0, 0)))
                    {
                        result = 3;
                        return result;
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// Timestamps read by PinStatusStatus for its hour-window check. Nothing in this class
        /// assigns them.
        /// </summary>
        virtual public DateTime lastE886 { get; set; }
        virtual public DateTime lastE882 { get; set; }

        virtual public string PinStatusStatusString
        {
            get
            {
                // Indexes PinStatusNames with the code from PinStatusStatus, which is one of 1, 3,
                // 4, 5 or 6, so the table must provide an entry for each of those values.
                return Common.Communication.Definitions.PinStatusNames[this.PinStatusStatus];
            }
        }
    }
}
