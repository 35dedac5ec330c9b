/*
 * Builds a sample mesh network for testing. When no network is given, it creates two master
 * radios; otherwise it gives existing master radios a default position. It then adds three radios
 * with random positions to every master radio, plus events, one signal reading, one noise reading,
 * random hardware details, and a PGM with four inputs and three relays per radio. All random
 * values come from one Random instance created per call.
 */
using System;
using System.Text;
using Common.MeshDB;
using AlarmeMesh.Properties;
using static Common.Communication.Definitions;

namespace AlarmeMesh.TestData
{
    public static class ObjectMother
    {
        private const int numberOfDummyRadios = 3;
        private const int numberOfDummyMasterRadios = 2;
        /// <summary>
        /// Divisor that scales r.Next(100000) into the range 0 to just under 1 before the further
        /// division by 10 in the radio positions.
        /// </summary>
        private const float spreadDistance = (1000 * 100);

        public static MeshNetwork createEntireNetwork(MeshNetwork mn = null)
        {
            Random r = new Random();

            // Mesh Network
            if (mn == null)
            {
                mn = new MeshNetwork();
                // Master Radios
                for (uint i = 0; i < numberOfDummyMasterRadios; i++)
                {
                    // Master radio IDs and names count from 1, giving IDs 1 and 2 and names MR1
                    // and MR2.
                    mn.AddMasterRadio(i + 1, "MR" + (i + 1), "192.168.0." + (i + 1) + ":100" + (i + 1), -25.4284 + ((i + 1) / 100.0), -49.2733 + ((i + 1) / 100.0));
                }
            }
            else
            {
                foreach (MasterRadio mr in mn.MasterRadios)
                {
                    // Only Lat is tested, so a master radio with Lat set but no Lon keeps its
                    // missing Lon.
                    if (!mr.Lat.HasValue)
                    {
                        mr.Lat = -25.4284;
                        mr.Lon = -49.2733;
                    }
                }
            }

            // Radios
            foreach (MasterRadio mr in mn.MasterRadios)
            {
                // number of Radios to each Master Radio
                for (uint k = 0; k < numberOfDummyRadios; k++)
                {
                    // Each coordinate offset is r.Next(100000) / 100000 / 10 - 0.05, which lies
                    // between -0.05 and just under 0.05; a draw of 25000 gives 0.025 - 0.05 =
                    // -0.025. Names join the master radio ID and radio number, such as MR1Radio 2.
                    mr.AddRadio(k + 1, "MR" + mr.RadioID + "Radio " + (k + 1), -25.4284 + ((double)(r.Next(1000 * 100) / spreadDistance / 10) - 0.05), -49.2733 + ((double)(r.Next(1000 * 100) / spreadDistance / 10) - 0.05));
                    // This loop sits inside the radio loop, so each master radio gets thirty
                    // identical events, ten per radio added, all built from the same byte string
                    // and attached to the master radio.
                    for (int j = 0; j < 10; j++)
                    {
                        mr.Events.Add(new Event(ASCIIEncoding.ASCII.GetBytes("3530303030302031383030313045383831303030313014"), mr));
                    }
                }

                // Runs after the new radios are added, so it fills every radio in mr.Radios,
                // including any the master radio already held.
                foreach (Radio r1 in mr.Radios)
                {
                    // Local History
                    RSSIInfo tmpRSSI = new RSSIInfo(r1);
                    tmpRSSI.RSSIGo = 1;
                    tmpRSSI.RSSIBack = 2;
                    tmpRSSI.GatewayID = 0;
                    tmpRSSI.Received = DateTime.Now;
                    tmpRSSI.ResponseTime = new TimeSpan(0, 0, 1);
                    r1.RSSI.Add(tmpRSSI);

                    NoiseInfo tmpNoise = new NoiseInfo(r1);
                    tmpNoise.NoiseAvg = 2;
                    tmpNoise.NoiseMax = 3;
                    tmpNoise.NoiseMin = 1;
                    tmpNoise.Received = DateTime.Now;
                    r1.Noise.Add(tmpNoise);

                    // r.Next(Count - 1) yields a value from 0 to Count - 2.
                    r1.AntennaType = r.Next((int)Common.Communication.Definitions.AntennaType.Count - 1);
                    r1.SerialNumber = (uint)r.Next(715827882);
                    r1.VersionFW = (uint)r.Next(10);
                    r1.VersionHW = (uint)r.Next(10);
                    r1.RevisionFW = (uint)r.Next(10);


                    // An existing PGM is reused, so the inputs and relays below are appended to
                    // whatever it already holds.
                    if (r1.PGM == null)
                    {
                        r1.PGM = new RadioPGM();
                    }
                    r1.PGM.PGMVersionHW = r.Next(10);
                    r1.PGM.PGMVersionFW = r.Next(10);
                    // Backdates the update by up to 364 days, 23 hours, 59 minutes and 59 seconds.
                    r1.PGM.LastUpdate = DateTime.Now - new TimeSpan(r.Next(365), r.Next(24), r.Next(60), r.Next(60));
                    for (int i = 0; i < 4; i++)
                    {
                        // Inputs are named from the PGMInput resource plus 1 to 4; the two numbers
                        // are drawn from 0 to 9 and 0 to 2.
                        r1.PGM.Inputs.Add(new Inputs(Resources.PGMInput + (i + 1).ToString(), (uint)r.Next(10), (uint)r.Next(3)));
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        r1.PGM.Relays.Add(new Relays(Resources.PGMRelay + (i + 1).ToString(), (uint)r.Next(10), (uint)r.Next(3)));
                    }

                    r1.RadioPartition = 0;
                }
            }

            return mn;
        }
    }
}
