/*
 * Represents one received event. The byte constructor decodes an ASCII frame into account, event
 * code, partition and zone, plus radio and packet fields for the extended layout, and logs
 * malformed text instead of throwing. Static helpers check frames separately: a CRC-16 over all
 * but the last two bytes, and a shape check that reads fields of an event already parsed from the
 * same bytes. Event names come from resource properties through a static cache that EventName and
 * ToString share.
 */
using Common.Communication;
using Common.Logs;
using Common.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Common.Mesh
{
    public class Event
    {
        /// <summary>
        /// Shared by every instance and filled lazily by GetEventName. The key is "Event" plus the
        /// code, and unknown codes are never stored.
        /// </summary>
        private static Dictionary<string, string> eventNameCache = new Dictionary<string, string>();

        #region Database

        public virtual long Id { get; set; }
        public virtual int Version { get; set; }

        #endregion

        public Event()
        {

        }

        /// <summary>
        /// Returns false for 100–200, 400–500 and exactly 884, and true otherwise; e.g. 150 and 884
        /// give false, 300 and 600 give true.
        /// </summary>
        public bool filtraEventoCloud(int evento)
        {
            if (evento >= 100 && (evento <= 200 || evento >= 400) && (evento <= 500 || evento == 884))
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Frames shorter than 22 bytes or with an unrecognised prefix leave the parsed fields at
        /// their defaults, though MasterRd and Received are still set.
        /// </summary>
        public Event(byte[] message, MasterRadio master)
        {
            string info = "";

            try
            {
                MasterRd = master;
                info = Encoding.ASCII.GetString(message, 0, message.Count());
                Received = DateTime.Now;
                if (message.Length >= 22)
                {
                    // Both layouts read fixed offsets after the first space: two characters of
                    // extra number, four of account, four of event code, two of partition and
                    // three of zone.
                    if (info.Substring(0, Definitions.ethernet.Length) == Definitions.ethernet ||
                        info.Substring(0, Definitions.serial.Length) == Definitions.serial)
                    {
                        // With no space, IndexOf gives -1, so the whole text becomes the label.
                        int index = info.IndexOf(" ");
                        string eventLabel = info.Substring(index + 1, info.Length - index - 1);
                        ExtraNumber = eventLabel.Substring(0, 2);
                        Account = eventLabel.Substring(2, 4);
                        EventCode = eventLabel.Substring(6, 4);
                        Partition = Convert.ToInt32(eventLabel.Substring(10, 2));
                        Zone = Convert.ToInt32(eventLabel.Substring(12, 3));
                        // Compares the first six characters with the ethernet marker and the first
                        // five with the serial marker, falling back to GPRS.
                        Source = (info.Substring(0, 6) == Definitions.ethernet ? CommunicationSource.Ethernet : info.Substring(0, 5) == Definitions.serial ? CommunicationSource.Serial : CommunicationSource.GPRS);
                    }
                    else if (info.Substring(0, Definitions.extended.Length) == Definitions.extended)
                    {
                        // Skips offset 15 and adds radio ID, unique ID, packet ID and sequence, so
                        // the label needs at least 37 characters.
                        int index = info.IndexOf(" ");
                        string eventLabel = info.Substring(index + 1, info.Length - index - 1);
                        ExtraNumber = eventLabel.Substring(0, 2);
                        Account = eventLabel.Substring(2, 4);
                        EventCode = eventLabel.Substring(6, 4);
                        Partition = Convert.ToInt32(eventLabel.Substring(10, 2));
                        Zone = Convert.ToInt32(eventLabel.Substring(12, 3));
                        IDRadio = eventLabel.Substring(16, 4);
                        UniqueID = eventLabel.Substring(20, 12);
                        IDPacket = Convert.ToInt32(eventLabel.Substring(32, 3));
                        SeqPacket = Convert.ToInt32(eventLabel.Substring(35, 2));
                        Source = CommunicationSource.Extended;
                    }
                }

            }
            catch (Exception ex)
            {
                // Fields assigned before a failed substring or conversion keep their values.
                AppEventSource.Log.CommunicationError("Event data error: " + ex.Message + " - " + info);
            }
        }

        public virtual MasterRadio MasterRd { get; set; }

        public virtual bool checkCRC()
        {
            return true;
        }

        /// <summary>
        /// Bytes are compared with ASCII digits. Frames over 45 bytes starting with '6' also need a
        /// radio ID from 1 to 999, and other frames must be exactly 23 bytes starting with '5'.
        /// Both need extra number 18, a code containing E88 other than E880, and a last byte of
        /// 0x14. A conversion error returns false.
        /// </summary>
        public static bool checkEventContactId(Event newEvent, byte[] msg)
        {
            try
            {
                if (msg.Length > 45 && msg[0] == '6')
                {
                    if (Convert.ToInt32(newEvent.ExtraNumber) == 18 &&
                        Convert.ToInt32(newEvent.IDRadio) > 0 && Convert.ToInt32(newEvent.IDRadio) < 1000 &&
                        newEvent.EventCode.Contains("E88") && newEvent.EventCode != "E880" &&
                        msg[msg.Length - 1] == 0x14
                        )
                    {
                        return true;
                    }
                }
                else
                {
                    if (Convert.ToInt32(newEvent.ExtraNumber) == 18 && msg.Length == 23 && msg[0] == '5' &&
                        newEvent.EventCode.Contains("E88") && newEvent.EventCode != "E880" &&
                        msg[msg.Length - 1] == 0x14
                        )
                    {
                        return true;
                    }
                }

                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// CRC-16 with reflected polynomial 0xA001 over the first ucLength bytes. Each bit shifts
        /// right and XORs the polynomial when the bit shifted out was 1; e.g. seed 0xC181 with byte
        /// 0x00 gives 0x60C0 ^ 0xA001 = 0xC0C1 after one bit.
        /// </summary>
        public static uint CRC(ref byte[] pBuffer, uint ucLength, uint uiCRC = 0xC181)
        {
            byte ucData;
            uint j;
            uint i;

            for (i = 0; i < ucLength; i++)
            {
                uiCRC ^= (uint)(pBuffer[i] & 0xFF);
                for (j = 0; j < 8; j++)
                {
                    ucData = (byte)uiCRC;
                    uiCRC = uiCRC >> 1;
                    if ((ucData & 0x01) != 0)
                    {
                        uiCRC ^= 0xA001;
                    }
                }
            }
            return uiCRC;
        }//fim da funçao

        /// <summary>
        /// A seed of 0 selects 0xC181. The trailer is little-endian, with the low byte at Length-2.
        /// A buffer under two bytes throws inside and yields false.
        /// </summary>
        public static bool checkCRC(ref byte[] pBuffer, uint seed = 0)
        {
            try
            {
                uint crc;
                if (seed == 0)
                    crc = CRC(ref pBuffer, (uint)pBuffer.Length - 2, 0xC181);
                else
                    crc = CRC(ref pBuffer, (uint)pBuffer.Length - 2, seed);
                int receivedCrc = (pBuffer[pBuffer.Length - 2] + (pBuffer[pBuffer.Length - 1] << 8));
                if (crc == receivedCrc)
                    return true;
                return false;
            }
            catch { return false; }
        }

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
                // Keeps only whole seconds, dropping milliseconds.
                return new TimeSpan(Received.Hour, Received.Minute, Received.Second);
            }
        }
        public virtual DateTime Received { get; set; }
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
            string show;
            show = "";

            // Partition 1 prints as 01 and zone 7 as 007.
            show += Received.ToString("dd/MM/yy HH:mm:ss") + " - ";
            show += Resources.LabelAccount + ": " + Account;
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
                // A null EventCode yields false through the empty fallback.
                return (EventCode?.Substring(0, 3) ?? "") == "E88";
            }
        }

        #region Static methods

        /// <summary>
        /// Empty codes return " - - - ". A cache miss throws, and the catch reads the static
        /// Resources property named "Event" plus the code and caches its text. Codes without that
        /// property return EventUnknown uncached, so each later lookup repeats the reflection.
        /// </summary>
        public static string GetEventName(string eventID)
        {
            if (eventID == "") return " - - - ";
            string name = "";
            try
            {
                name = eventNameCache["Event" + eventID];
            }
            catch (Exception ex)
            {
                if (name == null || name == "")
                {
                    PropertyInfo prop = typeof(Resources).GetProperty("Event" + eventID);
                    if (prop == null) return Resources.EventUnknown;
                    name = prop.GetValue(null, null).ToString();
                    eventNameCache.Add("Event" + eventID, name);
                }
            }
            return name;
        }
        #endregion
    }
}
