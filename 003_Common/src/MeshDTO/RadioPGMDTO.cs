/*
 * Serializable form of a radio's PGM module, built the same way as RadioPGM with four inputs and
 * three relays. It keeps the version codes and update time but has no version label mapping.
 * InputsDTO and RelaysDTO mirror the entity classes without the entity base class. They keep the
 * same triggered display values and the single relay contact flag.
 */
using Common.Properties;
using FontAwesome.WPF;
using System;
using System.Collections.Generic;

namespace Common.MeshDTO
{
    [Serializable]
    public class RadioPGMDTO
    {
        public RadioPGMDTO()
        {
            // Fixed counts: four inputs and three relays, each named by a resource prefix plus a
            // 1-based index, with event and zone 0.
            int numberOfInputs = 4;
            int numberOfRelays = 3;

            Inputs = new List<InputsDTO>();
            Relays = new List<RelaysDTO>();

            // instancia os inputs e outputs
            for (int i = 0; i < numberOfInputs; i++)
                Inputs.Add(new InputsDTO(Resources.PGMInput + (i + 1), 0, 0));

            for (int i = 0; i < numberOfRelays; i++)
                Relays.Add(new RelaysDTO(Resources.PGMRelay + (i + 1), 0, 0));
        }

        public virtual List<RelaysDTO> Relays { get; set; }

        public virtual List<InputsDTO> Inputs { get; set; }

        public virtual int PGMVersionFW { get; set; }
        public virtual int PGMVersionHW { get; set; }

        public virtual DateTime LastUpdate { get; set; }
    }


    [Serializable]
    public class InputsDTO
    {
        public InputsDTO() { }

        public InputsDTO(string deviceName, uint eventNumber, uint zoneNumber)
        {
            DeviceName = deviceName;
            Event = eventNumber;
            Zone = zoneNumber;

        }

        public virtual string DeviceName { get; set; }
        public virtual uint Event { get; set; }
        public virtual uint Zone { get; set; }
        /// <summary>
        /// Null reads as not triggered in both display getters.
        /// </summary>
        public virtual bool? isTriggered { get; set; }

        public virtual System.Windows.Media.SolidColorBrush isTriggeredColor
        {
            // isTriggeredColor and isTriggeredIcon are computed getters with no backing field, so
            // serialization carries only the stored values.
            get { return isTriggered ?? false ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black; }
        }

        public virtual FontAwesomeIcon isTriggeredIcon
        {
            get { return isTriggered ?? false ? FontAwesomeIcon.VolumeUp : FontAwesomeIcon.VolumeOff; }
        }
    }

    [Serializable]
    public class RelaysDTO
    {
        public RelaysDTO() { }

        public RelaysDTO(string deviceName, uint eventNumber, uint zoneNumber)
        {
            DeviceName = deviceName;
            Event = eventNumber;
            Zone = zoneNumber;
        }

        public virtual string DeviceName { get; set; }
        public virtual uint Event { get; set; }
        public virtual uint Zone { get; set; }
        public virtual bool? isTimer { get; set; }
        public virtual uint time { get; set; }
        /// <summary>
        /// isNA returns this flag and isNF returns its inverse. Setting either one rewrites the
        /// flag, so the two can never both be true.
        /// </summary>
        public virtual bool releNA { get; set; }

        public virtual bool isNA
        {
            get { return releNA; }

            set { releNA = value; }
        }

        public virtual bool isNF
        {
            get { return !releNA; }

            set { releNA = !value; }
        }
    }
}
