/*
 * Holds the inputs, relays and version codes of a PGM unit and maps the numeric hardware and
 * firmware codes to display labels. The parameterless constructor fills both lists with default
 * entries, so a new instance starts with four inputs and three relays.
 */
using Common.DBSupport;
using Common.Properties;
using FontAwesome.WPF;
using System;
using System.Collections.Generic;

namespace Common.MeshDB
{
  public class RadioPGM : GenericEntity
    {
        public RadioPGM() //Constructor
        {
            int inputs = 4;
            int relays = 3;
            Inputs = new List<Inputs>();
            Relays = new List<Relays>();

            // Each name is the resource text followed by a 1-based index, 1 to 4 for inputs and 1
            // to 3 for relays, and event and zone stay at 0.
            for (int i = 0; i < inputs; i++)
                Inputs.Add(new Inputs(Resources.PGMInput + (i + 1), 0, 0));

            for (int i = 0; i < relays; i++)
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
                // Hardware codes 1 to 4 map to fixed labels; the default 0 or any other code
                // returns an empty string.
                if (this.PGMVersionHW == 1)
                    return "V1.0";

                else if (this.PGMVersionHW == 2)
                    return "V1.1";

                else if (this.PGMVersionHW == 3)
                    return "V1.2";

                else if (this.PGMVersionHW == 4)
                    return "V2.0";

                else
                    return "";
            }
        }

        public virtual string VersionFWString
        {
            get
            {
                // Firmware codes 1 to 6 map to fixed labels; any other code, including the default
                // 0, yields an empty string.
                if (this.PGMVersionFW == 1)
                    return "v1r0";

                else if (this.PGMVersionFW == 2)
                    return "v2r0";

                else if (this.PGMVersionFW == 3)
                    return "v2r1";

                else if (this.PGMVersionFW == 4)
                    return "v3r0";

                else if (this.PGMVersionFW == 5)
                    return "v3r1";

                else if (this.PGMVersionFW == 6)
                    return "v4r1";

                else
                    return "";
            }
        }
    }
}
