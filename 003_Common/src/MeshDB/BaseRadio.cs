/*
 * Holds the persisted state of a radio: identity and serial number, hardware and firmware codes,
 * routing, temperature, voltage and reset diagnostics, and RSSI and noise samples. Members are
 * virtual, as NHibernate proxies need. Read-only properties derive display values from the stored
 * ones. These include byte slices of the serial number, hardware names from numeric codes, the 460
 * or 915 band from that name, and the values of the last RSSI and noise samples in their
 * collections.
 */
using Common.Communication;
using Common.Properties;
using NHibernate;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Timers;

namespace Common.MeshDB
{
    /// <summary>
    /// The Syncfusion type converter lets a property grid expand the object and show its properties
    /// as a subtree.
    /// </summary>
    [TypeConverter(typeof(Syncfusion.Windows.PropertyGrid.ExpandableObjects))]
    public class BaseRadio
    {
        private string _Account;
        public virtual long Id { get; set; }
        public virtual int Version { get; set; }

        [Category("Identidade")]
        public virtual long SerialNumber { get; set; }

        #region Segmentos do SerialNumber
        /// <summary>
        /// BitConverter uses the machine's byte order, so on a little-endian host byte 0 is the
        /// lowest: SerialNumber 0x01020304 reads 0x04. The setter rebuilds the value from bytes 0
        /// to 3 as an int cast to uint, so bytes 4 to 7 are lost. Setting 0xFF gives 0x010203FF,
        /// and the result always lies between 0 and uint.MaxValue.
        /// </summary>
        public virtual byte byteSerialNumber0
        {
            get
            {
                return BitConverter.GetBytes(SerialNumber)[0];
            }
            set
            {
                var bytesSN = BitConverter.GetBytes(SerialNumber);
                bytesSN[0] = value;
                SerialNumber = (uint)BitConverter.ToInt32(bytesSN, 0);
            }
        }
        /// <summary>
        /// Same slicing as byteSerialNumber0 for byte 1; its setter also clears bytes 4 to 7.
        /// </summary>
        public virtual byte byteSerialNumber1
        {
            get
            {
                return BitConverter.GetBytes(SerialNumber)[1];
            }
            set
            {
                var bytesSN = BitConverter.GetBytes(SerialNumber);
                bytesSN[1] = value;
                SerialNumber = (uint)BitConverter.ToInt32(bytesSN, 0);
            }
        }
        /// <summary>
        /// Same slicing and rebuild for byte 2.
        /// </summary>
        public virtual byte byteSerialNumber2
        {
            get
            {
                return BitConverter.GetBytes(SerialNumber)[2];
            }
            set
            {
                var bytesSN = BitConverter.GetBytes(SerialNumber);
                bytesSN[2] = value;
                SerialNumber = (uint)BitConverter.ToInt32(bytesSN, 0);
            }
        }
        /// <summary>
        /// For byte 3 the setter can set the top bit: 0xFF here gives 0xFF020304, which the uint
        /// cast keeps positive as 4278321924.
        /// </summary>
        public virtual byte byteSerialNumber3
        {
            get
            {
                return BitConverter.GetBytes(SerialNumber)[3];
            }
            set
            {
                var bytesSN = BitConverter.GetBytes(SerialNumber);
                bytesSN[3] = value;
                SerialNumber = (uint)BitConverter.ToInt32(bytesSN, 0);
            }
        }
        #endregion

        public virtual bool SuspendWithLowVoltage
        {
            get;
            set;
        }
        public virtual string Picture { get; set; }
        public virtual uint VersionHW { get; set; }
        public virtual uint VersionFW { get; set; }
        public virtual uint RevisionFW { get; set; }
        public virtual uint Channel { get; set; }

        public virtual uint? MemoryBank { get; set; }
        public virtual string MemoryBankString
        {
            get
            {
                // Banks 0 and 1 become the letters A and B (65 is 'A'); null, or any bank above 1,
                // shows X.
                return MemoryBank.HasValue && MemoryBank <= 1 ? ((char)(65 + MemoryBank.Value)).ToString() : "X";
            }
        }

        public virtual string Account
        {
            get { return _Account?.ToUpper(); }
            // Account is upper-cased on write and on read, and null stays null.
            set { _Account = value?.ToUpper(); }
        }

        public virtual int AntennaType
        {
            get;
            set;
        }

        public virtual List<int> Route
        {
            get;
            set;
        }
        public virtual List<RouteInfo> Routes
        {
            get;
            set;
        }
        public virtual bool RouteNew
        {
            get;
            set;
        }
        public virtual DateTime RouteReceived
        {
            get;
            set;
        }
        public virtual int TemperatureMin
        {

            get;
            set;
        }
        public virtual int Temperature
        {


            get;
            set;
        }
        public virtual int TemperatureMax
        {
            get;
            set;
        }

        public virtual float V3v3Min
        {
            get;
            set;
        }
        public virtual float V3v3Avg
        {
            get;
            set;
        }
        public virtual float V3v3Max
        {
            get;
            set;
        }
        public virtual DateTime? DiagnosticReceived
        {
            get;
            set;
        }

        public virtual int ResetCount
        {

            get;
            set;
        }
        public virtual int PorCount
        {
            get;
            set;
        }
        public virtual int WDCount
        {
            get;
            set;
        }
        public virtual int StatusFlags
        {
            get;
            set;
        }
        public virtual TimeSpan Uptime
        {
            get;
            set;
        }

        /// <summary>
        /// The text form comes from Utils.TimeSpanAsText, the same helper ResetTimeString uses.
        /// </summary>
        public virtual String UptimeString
        {
            get
            {
                return Utils.TimeSpanAsText(Uptime);
            }
        }
        public virtual TimeSpan ResetTime
        {
            get;
            set;
        }

        public virtual string ResetTimeString
        {
            get
            {
                return Utils.TimeSpanAsText(ResetTime);
            }
        }

        public virtual int Battery
        {
            get;
            set;
        }

        public virtual int MasterStatus
        {
            get;
            set;
        }
        public virtual int VoltageLine
        {
            get;
            set;
        }

        public virtual int OKEvents
        {
            get;
            set;
        }
        public virtual int CIDLQ
        {
            get;
            set;
        }
        public virtual int L1Level
        {
            get;
            set;
        }
        public virtual int L2Level
        {
            get;
            set;
        }
        public virtual int L1Max
        {
            get;
            set;
        }
        public virtual int L2Max
        {
            get;
            set;
        }
         
        public virtual int StatusRadio1
        {
            get;
            set;
        }
        public virtual int StatusRadio2
        {
            get;
            set;
        }
        public virtual float VoltageBatMin
        {
            get;
            set;
        }
        public virtual float VoltageBat
        {
            get;
            set;
        }
        public virtual float VoltageBatMax
        {
            get;
            set;
        }
        public virtual bool? E810Enabled
        {
          get;
          set;
        }
        public virtual bool? E812Enabled
        {
          get;
          set;
        }

        /// <summary>
        /// Pairs the current levels of the two lines as text; for example, L1Level 3 and L2Level 5
        /// give "3 / 5". ContactID2String does the same with the maxima.
        /// </summary>
        public virtual string ContactID1String { get { return (L1Level.ToString() + " / " + L2Level.ToString()); } }
        public virtual string ContactID2String { get { return (L1Max.ToString() + " / " + L2Max.ToString()); } }

        /// <summary>
        /// The band comes from the hardware name, not the code: code 12 maps to NRG460 and counts
        /// as 460. is915 is the plain negation, so an unknown code, shown as "...", counts as 915.
        /// </summary>
        public virtual bool is460
        {
            get
            {
                return VersionHWString.Contains("460");
            }
        }
        public virtual bool is915
        {
            get
            {
                return !VersionHWString.Contains("460");
            }
        }
        public virtual string VersionHWString
        {
            get
            {
                // Unlisted codes, including 0 on a new object, return "...". Codes 141 and 211 are
                // separate from 14 and 21 and have their own names.
                switch (VersionHW)
                {
                    case 11:
                        return "CC1120_SLOT 460M";
                    case 12:
                        return "NRG460";
                    case 13:
                        return "RFMON_v6 460M";
                    case 14:
                        return "RFMON_v8 460M";
                    case 141:
                        return "RFMON_v8 460M B.Serial";
                    case 15:
                        return "RFMON_v8 460M GW IP";
                    case 18:
                        return "CC1120_SLOT 915M";
                    case 21:
                        return "RFMON_v8 915M";
                    case 211:
                        return "RFMON_v8 915M B.Serial";
                    case 22:
                        return "RFMON_v8 915M GW IP"; 
                    case 25:
                        return "RFMON_v12 460M"; 
                    default:
                        return "...";
                }
            }
        }
        public virtual string VersionHWStringShort
        {
            get
            {
                // Uses the same codes as VersionHWString with shorter names for most of them, so a
                // code added there should be added here too.
                switch (VersionHW)
                {
                    case 11:
                        return "CC1120_SLOT 460M";
                    case 12:
                        return "NRG460";
                    case 13:
                        return "v6";
                    case 14:
                        return "v8 460M";
                    case 141:
                        return "v8 460M B.Serial";
                    case 15:
                        return "v8 460M GW IP";
                    case 18:
                        return "CC1120_SLOT 915M";
                    case 21:
                        return "v8 915M";
                    case 211:
                        return "v8 915M B.Serial";
                    case 22:
                        return "v8 915M GW IP";
                    case 25:
                        return "RFMON_v12 460M";
                    default:
                        return "...";
                }
            }
        }

        /// <summary>
        /// Firmware version as plain number text, without the revision.
        /// </summary>
        public virtual string VersionFWString
        {
            get
            {
                return VersionFW.ToString();
            }
        }
        public virtual uint RadioID { get; set; }
        public virtual string Name { get; set; }
        public virtual ICollection<RSSIInfo> RSSI { get; set; }
        public virtual ICollection<NoiseInfo> Noise { get; set; }
        public virtual double? Lat { get; set; }
        public virtual double? Lon { get; set; }
        public virtual string LastRadioEventReceived { get; set; }
        public virtual DateTime LastRead { get; set; }
        /// <summary>
        /// Antenna types 0, 2 and 3 give 1; every other value, negatives included, gives 2.
        /// </summary>
        public virtual int AntennaTypeNumber { get { return AntennaType == 0 || AntennaType == 2 || AntennaType == 3 ? 1 : 2; } }

        public virtual string AntennaTypeString { get { return Definitions.AntennaType[AntennaType]; } }

        public virtual int RSSIStatusColor
        {
            get
            {
                // The status is 1 when go and back differ by more than 20, for example -80 and
                // -105; otherwise it is 2 when there are no samples, else 0. With no samples both
                // values are 0, so the first test cannot fire.
                if (Math.Abs(RSSIBack - RSSIGo) > 20)
                    return 1;
                else if ((RSSI?.Count ?? 0) == 0)
                    return 2;
                else
                    return 0;
            }
        }

        public virtual int RSSIGo
        {
            get
            {
                // RSSIGo and RSSIBack tolerate a null RSSI collection and return 0; otherwise the
                // value comes from the last element in the collection's enumeration order.
                return (RSSI?.Count ?? 0) > 0 ? RSSI.Last().RSSIGo : 0;
            }
        }

        public virtual int RSSIBack
        {
            get
            {
                return (RSSI?.Count ?? 0) > 0 ? RSSI.Last().RSSIBack : 0;
            }
        }

        public virtual DateTime RSSIReceived
        {
            get
            {
                // RSSIReceived, RSSIResponseTime and GatewayID read RSSI.Count directly, so RSSI
                // must be set before they are read. With no samples they return MinValue, a zero
                // TimeSpan or 0.
                return RSSI.Count > 0 ? RSSI.Last().Received : DateTime.MinValue;
            }
        }

        public virtual TimeSpan RSSIResponseTime
        {
            get
            {
                return RSSI.Count > 0 ? RSSI.Last().ResponseTime : new TimeSpan(0, 0, 0);
            }
        }

        public virtual uint GatewayID
        {
            get
            {
                return RSSI.Count > 0 ? RSSI.Last().GatewayID : 0;
            }
        }

        public virtual int NoiseMin
        {
            get
            {
                // The stored value is negated, so a stored 95 reads as -95. Noise must be
                // non-null, and an empty list gives 0; NoiseMax and NoiseAvg work the same way.
                return Noise.Count > 0 ? Noise.Last().NoiseMin * -1 : 0;
            }
        }

        public virtual int NoiseMax
        {
            get
            {
                return Noise.Count > 0 ? Noise.Last().NoiseMax * -1 : 0;
            }
        }

        public virtual int NoiseAvg
        {
            get
            {
                return Noise.Count > 0 ? Noise.Last().NoiseAvg * -1 : 0;
            }
        }

        public virtual DateTime NoiseReceived
        {
            get
            {
                // An empty noise history gives MinValue here and an empty string in
                // NoiseReceivedString, which formats the time with the current culture.
                return Noise.Count > 0 ? Noise.Last().Received : DateTime.MinValue;
            }
        }

        public virtual string NoiseReceivedString
        {
            get
            {
                return Noise.Count > 0 ? Noise.Last().Received.ToString() : "";
            }
        }
    }
}
