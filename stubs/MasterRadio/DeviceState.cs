// Stands in for the master radio device (the controller of the mesh, reached over TCP): the state of
// its small network, i.e. the master, its radios, one radio's PGM module and the Lorrevio alarm panel
// behind another radio. Responder answers the server's requests from it and changes it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MasterRadioDevice
{
    public class DeviceState
    {
        /// <summary>The master (ID 0) or a radio of the mesh.</summary>
        public class Unit
        {
            public int ID;
            public string Account;
            public int Parent;                     // next hop towards the master
            public uint Serial;
            public byte HW = 22, FW, Revision, Channel = 5, MemoryBank = 1;
            public byte RSSIGo = 68, RSSIBack = 71;
            public int ResponseMs = 180;
            public byte NoiseMin = 110, NoiseAvg = 104, NoiseMax = 97;
            public byte Temperature = 31, BatteryVolts = 128;   // volts x 10
            public int Battery = 3650, Resets = 2, OKEvents;
            public DateTime Started = DateTime.Now;
            // master settings (LocalRead)
            public byte Protocol = 1, CommandEvent = 1, SpeedCode = 0x81, Baud = 4, KeepAliveVersion = 2, Flags = 0x05;
            public int PeriodicTest = 60;
            // client codes: master: one code; radio: one code a partition (0-8), panel link, event codes
            public string[] ClientCodes = new string[9];
            public byte Communication = 1, Partition;
            public int[] EventCodes = { 130 | 0x8000, 401 };   // ID 1, ID 2; bit 15 = inverted
            public bool BypassOn;
            public int BypassMinutes, PGMPulses;
            public PGMModule PGM;
            public AlarmPanel Panel;
        }

        public class PGMModule
        {
            public byte Version = 4;
            public int[] InputEvent = { 130, 130, 131, 132 }, InputZone = { 1, 2, 3, 4 };
            public bool[] InputTriggered = new bool[4];
            public int[] RelayEvent = { 401, 130, 0 }, RelayZone = { 1, 2, 0 };
            public bool[] RelayOn = new bool[3];
            public byte[] RelayType = { 1, 0, 1 };   // 1 normally open
        }

        public class Zone
        {
            public bool Enabled, Open, Bypassed, Alarm, LowBattery;
            public byte Type = 10, Partition, Device = 1;
            public string Name = "";
        }

        /// <summary>A Lorrevio panel of 8 partitions (2 in use), 128 zones (8 in use), 4 PGMs and 8 sirens.</summary>
        public class AlarmPanel
        {
            public string Password = "123456";
            public bool[] PartitionActive = { true, true, false, false, false, false, false, false };
            public byte[] PartitionMode = new byte[8];   // 0 disarmed, 2 armed, 3 stay, 4 sleep (the arm actions)
            public bool[] PartitionAlarm = new bool[8];
            public string[] Accounts = { "1003", "1004", "", "", "", "", "", "" };
            public Zone[] Zones = Enumerable.Range(0, 128).Select(i => new Zone()).ToArray();
            public bool[] PGMs = new bool[4];
            public byte[] Sirens = { 1, 1, 0, 0, 0, 0, 0, 0 };   // host, 7 wireless: bit 0 enabled, bit 1 sounding
            public byte Model = 0;                       // UtilsServer.ProductParams index: CWR-128
            public byte[] HW = { 2, 0 }, FW = { 3, 1, 7 };
            public byte[] MAC = { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E };
            public bool ACFailure;
        }

        public List<Unit> Units = new List<Unit>();
        public char ControllerStatus = 'o';   // byte 4 of the answer to a keepalive: 'o' ok, 'b' 'c' 'n' 'e' errors
        public bool Mute;                     // a hung master: answers nothing
        public int FirmwareFrom, FirmwareTo, FirmwareBlocks;   // transfer in progress (From 0: none)
        public const int FirmwareTotalBlocks = 796;

        public Unit Find(int id) => Units.FirstOrDefault(x => x.ID == id);
        public IEnumerable<Unit> Radios => Units.Where(x => x.ID != 0);

        /// <summary>Hops from a radio to the master, the master (0) last.</summary>
        public List<int> RouteOf(Unit u)
        {
            var hops = new List<int>();
            for (var hop = u; hop != null && hop.ID != 0; hop = Find(hop.Parent))
                hops.Add(hop.Parent);
            return hops;
        }

        /// <summary>The stand-in's network: master 0; radio 1 with a PGM module; radio 2 on older firmware; radio 3 with the panel.</summary>
        public static DeviceState Default()
        {
            var s = new DeviceState();
            s.Units.Add(new Unit { ID = 0, Account = "0000", Serial = 0x00A10000, FW = 108, Revision = 3, ClientCodes = { [0] = "1000" } });
            s.Units.Add(new Unit { ID = 1, Account = "1001", Parent = 0, Serial = 0x00A10001, FW = 110, Revision = 2, PGM = new PGMModule(), ClientCodes = { [0] = "1001" } });
            s.Units.Add(new Unit { ID = 2, Account = "1002", Parent = 1, Serial = 0x00A10002, FW = 109, Revision = 5, ClientCodes = { [0] = "1002" } });
            var panel = new AlarmPanel();
            string[] names = { "Porta sala", "Janela sala", "Janela quarto", "Corredor", "Cozinha", "Garagem", "Fundos", "Portao" };
            for (int z = 0; z < names.Length; z++)
            {
                panel.Zones[z].Enabled = true;
                panel.Zones[z].Name = names[z];
                panel.Zones[z].Partition = (byte)(z < 6 ? 0 : 1);
            }
            panel.Zones[2].Open = true;
            panel.Zones[5].LowBattery = true;
            s.Units.Add(new Unit { ID = 3, Account = "1003", Parent = 1, Serial = 0x00A10003, FW = 110, Revision = 2, Communication = 2, Panel = panel, ClientCodes = { [0] = "1003", [1] = "1004" } });
            return s;
        }
    }
}
