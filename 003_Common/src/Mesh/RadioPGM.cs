/*
 * Models a PGM module attached to a radio: a fixed set of four inputs and three relays created up
 * front, plus numeric hardware and firmware versions that map to display labels. Inputs and Relays
 * are entities that carry a name, an event number and a zone number. Each adds state-derived
 * display values: the input shows a color and an icon for its triggered flag, and the relay
 * exposes one stored contact flag through two complementary properties.
 */
using Common.Properties;
using FontAwesome.WPF;
using System;
using System.Collections.Generic;

namespace Common.Mesh
{
    public class RadioPGM
    {
        public virtual long Id { get; set; }
        public virtual int Version { get; set; }

        public RadioPGM()
        {
            // The counts are fixed here, so the lists start with four inputs and three relays.
            // Each is named by a resource prefix plus a 1-based index (the second relay gets the
            // PGMRelay text followed by 2), and event and zone start at 0.
            int numberOfInputs = 4;
            int numberOfRelays = 3;

            Inputs = new List<Inputs>();
            Relays = new List<Relays>();

            // instancia os inputs e outputs
            for (int i = 0; i < numberOfInputs; i++)
                Inputs.Add(new Inputs(Resources.PGMInput + (i + 1), 0, 0));

            for (int i = 0; i < numberOfRelays; i++)
                Relays.Add(new Relays(Resources.PGMRelay + (i + 1), 0, 0));
        }

        public virtual IList<Relays> Relays { get; set; }

        public virtual IList<Inputs> Inputs { get; set; }

        public virtual int PGMVersionFW { get; set; }
        public virtual int PGMVersionHW { get; set; }

        public virtual DateTime LastUpdate { get; set; }

        public virtual string VersionHWString
        {
            get
            {
                // Codes 1 to 4 map to a hardware label; any other value, 0 included, gives an
                // empty string.
                if (PGMVersionHW == 1)
                    return "V1.0";
                else if (PGMVersionHW == 2)
                    return "V1.1";
                else if (PGMVersionHW == 3)
                    return "V1.2";
                else if (PGMVersionHW == 4)
                    return "V2.0";
                else
                    return "";
            }
        }

        public virtual string VersionFWString
        {
            get
            {
                // Codes 1 to 6 map to a firmware label; any other value gives an empty string.
                if (PGMVersionFW == 1)
                    return "v1r0";
                else if (PGMVersionFW == 2)
                    return "v2r0";
                else if (PGMVersionFW == 3)
                    return "v2r1";
                else if (PGMVersionFW == 4)
                    return "v3r0";
                else if (PGMVersionFW == 5)
                    return "v3r1";
                else if (PGMVersionFW == 6)
                    return "v4r1";
                else
                    return "";
            }
        }
    }


    /// <summary>
    /// One PGM input line; the parameterless constructor leaves every value at its default.
    /// </summary>
    public class Inputs : DBSupport.GenericEntity
    {
        public Inputs() { }

        public Inputs(string deviceName, uint eventNumber, uint zoneNumber)
        {
            DeviceName = deviceName;
            Event = eventNumber;
            Zone = zoneNumber;
            
        }

        public virtual string DeviceName { get; set; }
        public virtual uint Event { get; set; }
        public virtual uint Zone { get; set; }
        /// <summary>
        /// Null means the state has not been set; the display getters below treat it as not
        /// triggered.
        /// </summary>
        public virtual bool? isTriggered { get; set; }

        public virtual System.Windows.Media.SolidColorBrush isTriggeredColor
        {
            // ?? binds tighter than ?:, so null and false both give Black and only true gives Red.
            get { return isTriggered ?? false ? System.Windows.Media.Brushes.Red : System.Windows.Media.Brushes.Black; }
        }

        public virtual FontAwesomeIcon isTriggeredIcon
        {
            // Same rule as the color: only true shows VolumeUp.
            get { return isTriggered ?? false ? FontAwesomeIcon.VolumeUp : FontAwesomeIcon.VolumeOff; }
        }
    }

    /// <summary>
    /// One PGM relay output, with the same name, event and zone fields as an input.
    /// </summary>
    public class Relays : DBSupport.GenericEntity
    {
        public Relays() { }

        public Relays(string deviceName, uint eventNumber, uint zoneNumber)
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
        /// Single stored contact flag; isNA and isNF are two views of it, so they always read
        /// opposite values.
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

            // Writing isNF = true stores releNA = false, which makes isNA read false.
            set { releNA = !value; }
        }
    }

}
