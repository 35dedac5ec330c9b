/*
 * Serializable shared state of a mesh radio, used by both the master and the ordinary radio DTOs.
 * It covers identity, firmware and hardware versions, channel and account, the route, temperature
 * and voltage statistics, reset and watchdog counters, line and battery levels, signal history and
 * map position. The only logic is upper-casing the account. The Route, RSSI and Noise lists are
 * not created here; the subclass constructors create them, so a bare instance leaves them null.
 */
using Syncfusion.Windows.PropertyGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Common.MeshDTO
{
    /// <summary>
    /// Conteúdo superclasse Radio
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjects))]
    public class BaseRadioDTO
    {
        /// <summary>
        /// Backing store for Account, kept upper-case whenever it is non-null.
        /// </summary>
        private string _Account;

        /// <summary>
        /// Only SerialNumber is given a Category for property-grid grouping.
        /// </summary>
        [Category("Identidade")]
        public virtual long SerialNumber { get; set; }

        public virtual bool SuspendWithLowVoltage { get; set; }

        public virtual uint VersionHW { get; set; }

        public virtual uint VersionFW { get; set; }

        public virtual uint RevisionFW { get; set; }

        public virtual uint Channel { get; set; }

        public virtual uint? MemoryBank { get; set; }

        /// <summary>
        /// Upper-cases with the current culture on both write and read, and null passes through as
        /// null; 'ab12' is stored and read as 'AB12'.
        /// </summary>
        public virtual string Account { get { return _Account?.ToUpper() ?? _Account; } set { _Account = value?.ToUpper() ?? value; } }

        public virtual int AntennaType { get; set; }

        /// <summary>
        /// Each subclass constructor creates this as an empty list.
        /// </summary>
        public virtual List<int> Route { get; set; }

        public virtual bool RouteNew { get; set; }

        /// <summary>
        /// Temperature, the V3v3 voltage and the battery voltage are each kept as a min, value and
        /// max triple.
        /// </summary>
        public virtual int TemperatureMin { get; set; }
        public virtual int Temperature { get; set; }
        public virtual int TemperatureMax { get; set; }

        public virtual float V3v3Min { get; set; }
        public virtual float V3v3Avg { get; set; }
        public virtual float V3v3Max { get; set; }

        public virtual DateTime? DiagnosticReceived { get; set; }

        public virtual int ResetCount { get; set; }

        public virtual int PorCount { get; set; }

        public virtual int WDCount { get; set; }

        public virtual int StatusFlags { get; set; }

        public virtual TimeSpan Uptime { get; set; }

        public virtual TimeSpan ResetTime { get; set; }

        public virtual int Battery { get; set; }

        public virtual int MasterStatus { get; set; }

        public virtual int VoltageLine { get; set; }

        public virtual int OKEvents { get; set; }

        public virtual int CIDLQ { get; set; }

        public virtual int L1Level { get; set; }

        public virtual int L2Level { get; set; }

        public virtual int L1Max { get; set; }

        public virtual int L2Max { get; set; }

        public virtual int StatusRadio1 { get; set; }

        public virtual int StatusRadio2 { get; set; }

        public virtual float VoltageBatMin { get; set; }
        public virtual float VoltageBat { get; set; }
        public virtual float VoltageBatMax { get; set; }

        public virtual bool? E810Enabled { get; set; }

        public virtual bool? E812Enabled { get; set; }

        public virtual uint RadioID { get; set; }
        public virtual string Name { get; set; }

        /// <summary>
        /// RSSI and Noise keep sample histories of RSSIInfoDTO and NoiseInfoDTO items.
        /// </summary>
        public virtual List<RSSIInfoDTO> RSSI { get; set; }

        public virtual List<NoiseInfoDTO> Noise { get; set; }

        // Informação para colocar radio no mapa
        public virtual double? Lat { get; set; }

        public virtual double? Lon { get; set; }

        public virtual string LastRadioEventReceived { get; set; }
        /// <summary>
        /// Non-nullable, so a value that was never set reads as DateTime.MinValue.
        /// </summary>
        public virtual DateTime LastRead { get; set; }
    }
}
