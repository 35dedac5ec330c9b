/*
 * Models a master radio that extends BaseRadio with a host and port endpoint, the set of child
 * radios it owns and a log of received events. The last event's time and code are filled lazily
 * from that log. Firmware version and revision fall back to the highest value among the child
 * radios. The is… queries either look a child up by ID and test its last event codes or recent
 * traffic, or count E886/E882 and E881 entries in the master's own log over a time window.
 * AddRadio and the two counting queries hold Utils._locker while they touch Radios or Events.
 */
using Common.Communication;
using Common.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Common.Mesh
{
    public class MasterRadio : BaseRadio
    {
        private int _lastVersion = -1;
        private int _lastRevision = -1;
        private DateTime _LastEventReceivedTime;
        private string _LastEventReceived;
        /// <summary>
        /// Minutes of slack added to PeriodicTest before isAnyRecentCommunication treats a radio as
        /// silent.
        /// </summary>
        readonly int RandomVariationPeriodicTest = 5;
        private DnsEndPoint _IP;
        public virtual bool isConnected { get; set; }
        public virtual DateTime LastEventReceivedTime
        {
            get 
            {
                // MinValue means not yet known: the last event in Events whose Zone equals this
                // master's RadioID fills both the time and the code. If there is none, the lookup
                // runs again on every read.
                if (_LastEventReceivedTime == DateTime.MinValue)
                {
                    var last = Events.Where(x => x.Zone == RadioID).LastOrDefault();
                    if (last != null)
                    {
                        _LastEventReceivedTime = last.ReceivedDate;
                        _LastEventReceived = last.EventCode;
                    }
                }
                return _LastEventReceivedTime; 
            }
            set { _LastEventReceivedTime = value; }
        }
        public virtual string LastEventReceived
        {
            get
            {
                // A null or empty code triggers the same lookup as LastEventReceivedTime, and that
                // lookup also overwrites the cached time.
                if (_LastEventReceived == "" || _LastEventReceived == null)
                {
                    var last = Events.Where(x => x.Zone == RadioID).LastOrDefault();
                    if (last != null)
                    {
                        _LastEventReceivedTime = last.ReceivedDate;
                        _LastEventReceived = last.EventCode;
                    }
                }
                return _LastEventReceived;
            }
            set { _LastEventReceived = value; }
        }
        /// <summary>
        /// A negative backing value means unset, so the getter returns the highest VersionFW among
        /// Radios; for example, 3 and 5 give 5. With no radios the nullable Max is null and 0 is
        /// returned. lastRevision below does the same with RevisionFW.
        /// </summary>
        public virtual int lastVersion { get { return (_lastVersion < 0)? (Radios.Max(x => (int?)x.VersionFW) ?? 0): _lastVersion; } set { _lastVersion = value; } }
        public virtual int lastRevision { get { return (_lastRevision < 0) ? (Radios.Max(x => (int?)x.RevisionFW) ?? 0) : _lastRevision; } set { _lastRevision = value; } }
        public virtual DateTime? ConnectionStartedAt { get; set; }
        public virtual int RandVarPeriodicTest { get { return RandomVariationPeriodicTest; } }        
        public virtual uint Protocol { get; set; }
        public virtual int SerialBaud { get; set; }
        public virtual int Speed { get; set; }
        public virtual string MasterPartition { get; set; }
        public virtual uint CommandEvent { get; set; }       
        public virtual uint PeriodicTest { get; set; }
        public virtual uint KeepAliveVersion { get; set; }
        public virtual DnsEndPoint IPEndpoint
        {
            get { return _IP; }
            set
            { 
                _IP = value;                 
            }            
        }
        /// <summary>
        /// DnsEndPoint's host and port cannot be changed in place, so the IP and IPPort setters
        /// build a new endpoint that keeps the other half. The constructors seed localhost:0 so
        /// these accessors have an endpoint to read.
        /// </summary>
        public virtual string IP
        {
            get { return _IP.Host; }
            set
            {
                _IP = new DnsEndPoint(value, _IP.Port);                
            }
        }
        public virtual int IPPort
        {
            get { return _IP.Port; }
            set
            {
                _IP = new DnsEndPoint(_IP.Host, value);                
            }
        }
        public virtual MeshNetwork MeshNet { get; set; }
        public virtual ICollection<Radio> Radios { get; set; }
        public virtual ICollection<Event> Events { get; set; }
        public virtual bool isActiveInMap { get; set; }
        public virtual DnsEndPoint getIPEndpoint() { return _IP; }

        public virtual int InterMessageInterval { get; set; }
        public virtual int BatchInterMessageInterval { get; set; }
        /// <summary>
        /// Appends one resource string for each flag bit set in StatusFlags, OK first; with neither
        /// bit set the result is empty.
        /// </summary>
        public virtual string GetStatusFlags
        {
            get
            {
                string ret = "";
                if ((StatusFlags & (int)FlagsDefinitions.OK) != 0)
                    ret += Resources.FlagOK;
                if ((StatusFlags & (int)FlagsDefinitions.NoCommAutomation) != 0)
                    ret += Resources.FlagNoCommAutomation;

                return ret;
            }
        }        
        public MasterRadio()
        {
            isActiveInMap = true;            
            _IP = new DnsEndPoint("localhost", 0);                        
            Routes = new List<RouteInfo>();
            Radios = new HashSet<Radio>();
            RSSI = new List<RSSIInfo>();
            Noise = new List<NoiseInfo>();
            Events = new List<Event>();
            InterMessageInterval = Definitions.defaultInterMessageInterval;
            BatchInterMessageInterval = Definitions.defaultBatchInterMessageInterval;
            Speed = -1;
            SerialBaud = -1;
            isConnected = false;
        }
        public MasterRadio(MeshNetwork mesh, uint id, string name, string ipPort, double? lat = null, double? lon = null)
        {
            isActiveInMap = true;
            MeshNet = mesh;            
            Routes = new List<RouteInfo>();
            Radios = new HashSet<Radio>();
            RSSI = new List<RSSIInfo>();
            Noise = new List<NoiseInfo>();
            Events = new List<Event>();
            isConnected = false;
            _IP = new DnsEndPoint("localhost", 0);
            // The master's own RadioID is 0, outside the 1 to 1023 range that AddRadio accepts for
            // children.
            RadioID = 0;
            Name = name;
            Lat = lat;
            Lon = lon;
            InterMessageInterval = Definitions.defaultInterMessageInterval;
            BatchInterMessageInterval = Definitions.defaultBatchInterMessageInterval;
            // An empty endpoint string is rejected before parsing, with the resource message
            // rather than the wrapped message below.
            if (ipPort == null || ipPort == "")
            {
                throw new Exception(Resources.ErrorMasterRadioNeedIPorSerial);
            }
           
            try
            {                               
                if (ipPort != null && ipPort != "")
                {
                    _IP = new DnsEndPoint(ipPort.Split(':')[0], Convert.ToInt32(ipPort.Split(':')[1]));
                }               
                Speed = -1;
                SerialBaud = -1;                
            }
            catch(Exception ex)
            {
                throw new Exception("Error creating new master radio " + ex.Message);
            }
        }      
        public virtual void AddRadio(uint id, string name, double? lat = null, double? lon = null, string account = null)
        {
            lock (Utils._locker)
            {
                // IDs outside 1 to 1023 are dropped silently, so the caller gets no signal that a
                // radio was not added.
                if (id > 0 && id < 1024)
                    Radios.Add(new Radio(this, id, name, lat, lon, account));
            }
        }
        public override string ToString()
        {
            return RadioID.ToString() + " " + Name + " " + IP.ToString() + ":" + IPPort.ToString();
        }

        public virtual bool isLastEvent890(uint radioID)
        {
            // First throws if no child radio has this ID; the same lookup in isLastEvent816,
            // isAnyRecentCommunication and isLastEvent886or882 behaves the same way.
            var radio = Radios.Where(y => y.RadioID == radioID).First();
            var eventReceived = radio.LastEventReceived;
            return eventReceived == "E890";
        }
        public virtual bool isLastEvent816(uint radioID)
        {
            var radio = Radios.Where(y => y.RadioID == radioID).First();
            var eventReceived = radio.LastEventReceived;
            var radioEventReceived = radio.LastRadioEventReceived;
            // E816 counts whether it arrived as the radio's last event or as its last radio event.
            return eventReceived == "E816" || radioEventReceived == "E816";
        }
        public virtual bool isAnyRecentCommunication(uint radioID)
        {
            var radio = Radios.Where(y => y.RadioID == radioID).First();
            // With PeriodicTest 60 the window is 65 minutes: a last event 64 minutes ago returns
            // true, one 66 minutes ago returns false.
            return radio.LastEventReceivedTime > DateTime.Now - new TimeSpan(0, (int)PeriodicTest + RandomVariationPeriodicTest, 0);
        }
        public virtual bool isLastEvent886or882(uint radioID)
        {
            var radio = Radios.Where(y => y.RadioID == radioID).First();
            var eventReceived = radio.LastEventReceived;
            return eventReceived == "E886" || eventReceived =="E882";
        }
        public virtual bool isAnyE886or882InLastXHours(uint radioID, int hours)
        {
            lock (Utils._locker)
            {
                // Unlike the per-radio checks, this reads the master's own Events, matches the
                // radio by Zone and filters on Received. For example, hours 2 counts only E886 or
                // E882 entries newer than two hours ago.
                return Events.Where(x => x.Zone == radioID).Where(x => x.EventCode == "E886" || x.EventCode =="E882")
                    .Where(x => x.Received > DateTime.Now - new TimeSpan(hours, 0, 0)).Count() > 0;
            }
        }
        public virtual bool isTooMany881(uint radioID, int TooManyE881LastIntervalHours, int TooManyE881TimesMoreThanNormal)
        {
            // The window is the time since ConnectionStartedAt, capped at the given hours, or the
            // full hours when no start time is known. It is then raised to at least one
            // PeriodicTest.
            double last_interval_time_minutes = 0;
            if (ConnectionStartedAt != null)
            {
                if ((DateTime.Now - ConnectionStartedAt)?.TotalMinutes > (TooManyE881LastIntervalHours * 60))
                    last_interval_time_minutes = TooManyE881LastIntervalHours * 60;
                else
                    last_interval_time_minutes = ((DateTime.Now - ConnectionStartedAt)?.TotalMinutes) ?? 0;
            }
            else
                last_interval_time_minutes = TooManyE881LastIntervalHours * 60;

            last_interval_time_minutes = Math.Max(last_interval_time_minutes, PeriodicTest);

            // Casting to int drops fractional minutes, so the event window can be up to a minute
            // shorter than the window used for the limit.
            DateTime dateFrom = DateTime.Now - new TimeSpan(0, (int)last_interval_time_minutes, 0);

            lock (Utils._locker)
            {
                // The limit is the number of periodic tests in the window times the multiplier. A
                // 90-minute window with PeriodicTest 60 and multiplier 3 gives ceil(1.5)*3 = 6, so
                // seven or more E881 events return true. With PeriodicTest 0 and a positive
                // multiplier the limit is infinite or NaN, and the result is false.
                return Events.Where(x => x.Received > dateFrom)
                 .Where(x => x.Zone == (int)radioID).Where(x => x.EventCode == "E881").Count() > (Math.Ceiling(last_interval_time_minutes / PeriodicTest) * TooManyE881TimesMoreThanNormal);
            }
        }
    }
}
