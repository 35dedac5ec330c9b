/*
 * Builds a mesh event record from a received ASCII frame and, for selected event codes, forwards
 * it as JSON to the cloud connection when that connection reports itself connected. The
 * constructor picks a layout by the frame's prefix, slices fixed-width fields from the text after
 * the first space, and then sends. Any parsing error is logged and leaves the fields parsed so far
 * in place. Static helpers check frames: a CRC-16 routine with a checksum comparison, and a test
 * for one event pattern. Event names come from resource properties through a static cache shared
 * by all instances.
 */
namespace Common.MeshDB
{
    public class Event : Common.DBSupport.GenericEntity
    {
        public Event()
        {
        }
        /// <summary>
        /// Parses the frame at construction; nothing is thrown to the caller, since failures go to
        /// the communication log and the object keeps whatever was assigned before the failure.
        /// </summary>
        public Event(byte[] message, MasterRadio master)
        {
            string recMessage = "";
            try
            {
                MasterRd = master;
                recMessage = System.Text.Encoding.ASCII.GetString(message, 0, System.Linq.Enumerable.Count(message));
                // Set before any parsing, so even a rejected or malformed frame carries its
                // arrival time.
                Received = System.DateTime.Now;
                // Frames under 22 bytes, or with no known prefix, leave only MasterRd and Received
                // set.
                if (message.Length >= 22)
                {
                    if (recMessage.Substring(0, Common.Communication.Definitions.ethernet.Length) == Common.Communication.Definitions.ethernet || recMessage.Substring(0, Common.Communication.Definitions.serial.Length) == Common.Communication.Definitions.serial)
                    {
                        int index = recMessage.IndexOf(" ");
                        // Keeps everything after the first space; with no space IndexOf gives -1,
                        // so the whole text is used.
                        string parserMsg = recMessage.Substring(index + 1, recMessage.Length - index - 1);
                        // Fixed-width layout, e.g. "181234E13001005" gives ExtraNumber "18",
                        // Account "1234", EventCode "E130", Partition 1, Zone 5.
                        ExtraNumber = parserMsg.Substring(0, 2);
                        Account = parserMsg.Substring(2, 4);
                        EventCode = parserMsg.Substring(6, 4);
                        Partition = System.Convert.ToInt32(parserMsg.Substring(10, 2));
                        Zone = System.Convert.ToInt32(parserMsg.Substring(12, 3));
                        // Compares the first six characters with the ethernet prefix and the first
                        // five with the serial prefix; if neither matches exactly, the enum
                        // default is used.
                        Source = (recMessage.Substring(0, 6) == Common.Communication.Definitions.ethernet ? CommunicationSource.Ethernet : (recMessage.Substring(0, 5) == Common.Communication.Definitions.serial ? CommunicationSource.Serial : default(CommunicationSource)));
                        if (UtilsServer.comCloud != null)
                        {
                            // Drops the first character of the code and reads the next three as a
                            // number, e.g. "E130" gives 130, which falls in 100–200 and is
                            // forwarded; "E880" gives 880 and is not.
                            int evCode = int.Parse(EventCode.Substring(1, 3));
                            if ((evCode >= 100 && evCode <= 200) || (evCode >= 400 && evCode <= 500) || (evCode == 884))
                            {
                                var ClientWsCloud = UtilsServer.comCloud.GetConnectCloud();
                                // Only an open connection gets the event; otherwise it is silently
                                // not sent.
                                if (ClientWsCloud.state == "connected")
                                {
                                    dynamic objCloud = new Newtonsoft.Json.Linq.JObject();
                                    objCloud.cmd = "event";
                                    objCloud.mac_addr = ClientWsCloud.macControladora;
                                    objCloud.seq = 0;
                                    objCloud.conta = Account;
                                    objCloud.evento = EventCode;
                                    objCloud.part = Partition;
                                    objCloud.zona = Zone;
                                    dynamic eventoCloud = new Newtonsoft.Json.Linq.JObject();
                                    eventoCloud.cmd = "eventNM";
                                    eventoCloud.eventCloud = objCloud;
                                    // The payload is {"cmd":"eventNM","eventCloud":{...}}, with
                                    // the event fields nested under eventCloud and seq fixed at 0.
                                    string JsonObjectToSend = Newtonsoft.Json.JsonConvert.SerializeObject(eventoCloud);
                                    UtilsServer.comCloud.SendCloud(JsonObjectToSend);
                                }
                            }
                        }
                    }
                    else if (recMessage.Substring(0, Common.Communication.Definitions.extended.Length) == Common.Communication.Definitions.extended)
                    {
                        int index = recMessage.IndexOf(" ");
                        string parserMsgExt = recMessage.Substring(index + 1, recMessage.Length - index - 1);
                        ExtraNumber = parserMsgExt.Substring(0, 2);
                        Account = parserMsgExt.Substring(2, 4);
                        EventCode = parserMsgExt.Substring(6, 4);
                        Partition = System.Convert.ToInt32(parserMsgExt.Substring(10, 2));
                        Zone = System.Convert.ToInt32(parserMsgExt.Substring(12, 3));
                        // The extended layout skips the character at offset 15, then adds radio
                        // id, a 12-character unique id, and packet id and sequence numbers after
                        // the common fields.
                        IDRadio = parserMsgExt.Substring(16, 4);
                        UniqueID = parserMsgExt.Substring(20, 12);
                        IDPacket = System.Convert.ToInt32(parserMsgExt.Substring(32, 3));
                        SeqPacket = System.Convert.ToInt32(parserMsgExt.Substring(35, 2));
                        Source = CommunicationSource.Extended;
                        if (UtilsServer.comCloud != null)
                        {
                            int evCode = int.Parse(EventCode.Substring(1, 3));
                            if ((evCode >= 100 && evCode <= 200) || (evCode >= 400 && evCode <= 500) || (evCode == 884))
                            {
                                var ClientWsCloud = UtilsServer.comCloud.GetConnectCloud();
                                try
                                {
                                    if (ClientWsCloud.state == "connected")
                                    {
                                        dynamic objCloud = new Newtonsoft.Json.Linq.JObject();
                                        objCloud.cmd = "event";
                                        objCloud.mac_addr = ClientWsCloud.macControladora;
                                        objCloud.seq = 0;
                                        objCloud.conta = Account;
                                        objCloud.evento = EventCode;
                                        objCloud.part = Partition;
                                        objCloud.zona = Zone;
                                        objCloud.radioId = System.Convert.ToInt32(IDRadio);
                                        objCloud.uid = parserMsgExt.Substring(20, 3) + "." + parserMsgExt.Substring(23, 3) + "." + parserMsgExt.Substring(26, 3) + "." + parserMsgExt.Substring(29, 3);
                                        objCloud.seqEvt = IDPacket;
                                        objCloud.seqPkt = SeqPacket;
                                        dynamic eventoCloud = new Newtonsoft.Json.Linq.JObject();
                                        eventoCloud.cmd = "eventNM";
                                        eventoCloud.eventCloud = objCloud;
                                        string JsonObjectToSend = Newtonsoft.Json.JsonConvert.SerializeObject(eventoCloud);
                                        UtilsServer.comCloud.SendCloud(JsonObjectToSend);
                                    }
                                }
                                catch
                                {
                                    // Failures while sending here are reported to the console only
                                    // and do not reach the outer log.
                                    System.Console.WriteLine("ClientWebSocket Cloud - EventDB: Cloud disconected");
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Includes the raw decoded text so the offending frame can be seen in the log.
                Common.Logs.AppEventSource.Log.CommunicationError("Event data error: " + ex.Message + " - " + recMessage);
            }
        }
        public virtual MasterRadio MasterRd { get; set; }
        /// <summary>
        /// Always reports success for an instance; frame checksums are done by the static overload
        /// below.
        /// </summary>
        public virtual bool checkCRC()
        {
            return true;
        }
        /// <summary>
        /// Returns true only for an E88x code other than E880 with ExtraNumber 18 and a last byte
        /// of 0x14; non-numeric fields or nulls make it false through the catch.
        /// </summary>
        public static bool checkEventContactId(Event newEvent, byte[] msg)
        {
            try
            {
                // Long frames (over 45 bytes) starting with 0x36 must also carry a radio id
                // between 1 and 999.
                if (msg.Length > 45 && msg[0] == 0x36)
                {
                    if ((System.Convert.ToInt32(newEvent.ExtraNumber) == 18 && System.Convert.ToInt32(newEvent.IDRadio) > 0 && System.Convert.ToInt32(newEvent.IDRadio) < 1000) && newEvent.EventCode.Contains("E88") && newEvent.EventCode != "E880" && msg[msg.Length - 1] == 0x14)
                    {
                        return true;
                    }
                }
                else
                {
                    // Otherwise the frame must be exactly 23 bytes and start with 0x35.
                    if ((System.Convert.ToInt32(newEvent.ExtraNumber) == 18 && msg.Length == 23 && msg[0] == 0x35) && newEvent.EventCode.Contains("E88") && newEvent.EventCode != "E880" && msg[msg.Length - 1] == 0x14)
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Bitwise CRC-16 using the reflected polynomial 0xA001 over the first ucLength bytes,
        /// starting from the given seed; the buffer is only read, not changed.
        /// </summary>
        public static uint CRC(ref byte[] pBuffer, uint ucLength, uint uiCRC = 0xc181)
        {
            byte ucOdd;
            for (uint i = 0; i < ucLength; i++)
            {
                uiCRC ^= (uint)(pBuffer[i] & 0xFF);
                for (uint j = 0; j < 8; j++)
                {
                    ucOdd = (byte)uiCRC;
                    uiCRC = uiCRC >> 1;
                    // Shifts right once per bit and folds in the polynomial whenever the bit
                    // shifted out was 1, eight times per byte.
                    if ((ucOdd & 0x0001) != 0) uiCRC ^= 0xa001;
                }
            }
            return uiCRC;
        }
        /// <summary>
        /// Expects the last two bytes to hold the CRC of everything before them.
        /// </summary>
        public static bool checkCRC(ref byte[] pBuffer, uint seed = 0)
        {
            try
            {
                uint calcCrc = 0;
                // A seed of 0 means the default seed 0xc181, so zero itself can never be used as a
                // seed.
                if (seed == 0) calcCrc = CRC(ref pBuffer, (uint)(pBuffer.Length - 2), 0xc181);
                else calcCrc = CRC(ref pBuffer, (uint)(pBuffer.Length - 2), seed);
                // The stored CRC is little-endian: trailing bytes 0x34, 0x12 give 0x1234. Buffers
                // shorter than two bytes make the length wrap and indexing fail, which the catch
                // turns into false.
                var RecCrc = pBuffer[pBuffer.Length - 2] + (pBuffer[pBuffer.Length - 1] << 8);
                if (calcCrc == RecCrc) return true;
                return false;
            }
            catch
            {
                return false;
            }
        }
        public virtual System.DateTime ReceivedDate
        {
            get
            {
                return Received.Date;
            }
        }
        public virtual System.TimeSpan ReceivedTime
        {
            get
            {
                // Keeps hours, minutes and seconds only, so milliseconds are dropped.
                return new System.TimeSpan(Received.Hour, Received.Minute, Received.Second);
            }
        }
        public virtual System.DateTime Received { get; set; }
        public virtual CommunicationSource Source { get; set; }
        public virtual string Account { get; set; }
        public virtual int Zone { get; set; }
        public virtual int IDRadioZone { get; set; }
        public virtual string EventCode { get; set; }
        public virtual string EventName
        {
            get
            {
                return GetEventName(EventCode);
            }
        }
        public virtual int Partition { get; set; }
        public virtual string ExtraNumber { get; set; }
        public virtual string IDRadio { get; set; }
        public virtual string UniqueID { get; set; }
        public virtual int IDPacket { get; set; }
        public virtual int SeqPacket { get; set; }
        public override string ToString()
        {
            string show = "";
            // Produces text like "dd/MM/yy HH:mm:ss - <account label>: 1234 EV:E130 P:01 Z:005 -
            // <name>", with partition padded to two digits and zone to three.
            show += Received.ToString("dd/MM/yy HH:mm:ss");
            show += " - ";
            show += Common.Properties.Resources.LabelAccount + ": " + Account;
            show += " EV:" + EventCode;
            show += " P:" + Partition.ToString("D2");
            show += " Z:" + Zone.ToString("D3");
            show += " - ";
            show += GetEventName(EventCode);
            return show;
        }
        public virtual bool IsLorrevioEvent
        {
            get
            {
                // A null EventCode compares as null and yields false.
                return EventCode?.Substring(0, 3) == "E88";
            }
        }
        /// <summary>
        /// Maps "Event" plus the code to its display name and is filled lazily by GetEventName.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, string> eventNameCache = new System.Collections.Generic.Dictionary<string, string>();
        public static string GetEventName(string eventID)
        {
            // An empty code shows a placeholder instead of a lookup.
            if (eventID == "") return " - - - ";
            else
            {
                string eventStr = "";
                try
                {
                    // A missing key throws, which sends control to the reflection fallback below.
                    eventStr = eventNameCache["Event" + eventID];
                }
                catch (System.Exception)
                {
                    if (eventStr == null || eventStr == "")
                    {
                        System.Reflection.PropertyInfo pi = typeof(Common.Properties.Resources).GetProperty("Event" + eventID);
                        // Unknown codes are not cached, so each later lookup repeats the
                        // reflection.
                        if (pi == null) return Common.Properties.Resources.EventUnknown;
                        eventStr = pi.GetValue(null, null).ToString();
                        // Found names are cached so later calls skip reflection.
                        eventNameCache.Add("Event" + eventID, eventStr);
                    }
                }
                return eventStr;
            }
        }
    }
}
