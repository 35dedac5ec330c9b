// Stands in for the master radio device (the controller of the mesh, reached over TCP): answers each
// frame the server sends, from DeviceState, in the layouts CodecSrv.handleMessage decodes, and changes
// the state where a command does.
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static MasterRadioDevice.DeviceState;

namespace MasterRadioDevice
{
    public class Responder
    {
        private readonly DeviceState state;

        public Responder(DeviceState state)
        {
            this.state = state;
        }

        /// <summary>The frames to send back for one received frame: the reply first, then any events.</summary>
        public List<byte[]> Answer(byte[] frame)
        {
            var frames = new List<byte[]>();
            lock (state)
            {
                if (state.Mute)
                    return frames;
                if (frame[0] == 0xFA && frame[1] == 0xFF)
                {
                    if (frame[3] == 0x01)
                        frames.Add(ControllerFrame(frame[2], state.ControllerStatus));
                    return frames;
                }
                var unit = state.Find(frame[0] | frame[1] << 8);
                if (unit == null)
                    return frames;   // no such radio in the mesh: nobody answers
                byte[] body = frame.Skip(2).Take(frame.Length - 4).ToArray();
                byte[] reply = Reply(unit, body, frames);
                if (reply != null)
                    frames.Insert(0, Seal(reply));
            }
            return frames;
        }

        private byte[] Reply(Unit u, byte[] body, List<byte[]> events)
        {
            byte code = body[0];
            if (code == LorrevioProtocol.RSSI.body[0] || code == LorrevioProtocol.RSSI_2.body[0])
            {
                var f = New(u, code, 17);
                LE(f, 3, u.Parent);
                f[5] = u.RSSIGo;
                f[6] = u.RSSIBack;
                BE(f, 13, u.ResponseMs, 2);
                return f;
            }
            if (code == LorrevioProtocol.Noise.body[0])
            {
                var f = New(u, code, 8);
                f[3] = u.NoiseMin; f[4] = u.NoiseAvg; f[5] = u.NoiseMax;
                return f;
            }
            if (code == LorrevioProtocol.TraceRoute.body[0])
            {
                var hops = state.RouteOf(u);
                var f = New(u, code, 5 + 2 * hops.Count);
                for (int i = 0; i < hops.Count; i++)
                    LE(f, 3 + 2 * i, hops[i]);
                return f;
            }
            if (code == LorrevioProtocol.Diagnostic.body[0])
                return Diagnostic(u, code);
            if (code == LorrevioProtocol.LocalRead.body[0] || code == LorrevioProtocol.RemoteRead.body[0])
                return Read(u, code);
            if (code == LorrevioProtocol.PartitionClientCode.body[0])
                return ClientCodes(u, body);
            if (code == LorrevioProtocol.BypassRelay.body[0])
            {
                if (body[1] == 0x80)
                    u.PGMPulses++;
                else
                {
                    u.BypassOn = body[1] == 0x03;
                    u.BypassMinutes = body[2];
                }
                return Echo(u, body);
            }
            if (code == LorrevioProtocol.PeriodicTest.body[0])
            {
                if (body[1] == 1)
                    u.PeriodicTest = body[2] | body[3] << 8;
                return Echo(u, body);
            }
            if (code == LorrevioProtocol.RFChannel.body[0] || code == LorrevioProtocol.Programming.body[0])
                return Echo(u, body);
            if (LorrevioProtocol.IsPGMCommand(code))
                return u.PGM == null ? null : PGMModule(u, body);
            if (code == LorrevioProtocol.UpdateFirmware.body[0])
                return Firmware(u, body, events);
            if (code == LorrevioProtocol.Lorrevio.body[0] && body[1] == 0x04 && u.Panel != null)
                return Panel(u, body);
            return null;   // firmware blocks (Ignore1-3), other panels' frames, unknown codes: no answer
        }

        private byte[] Diagnostic(Unit u, byte code)
        {
            int up = (int)(DateTime.Now - u.Started).TotalSeconds;
            var f = New(u, code, 50);
            f[3] = (byte)(u.Temperature - 3); f[4] = u.Temperature; f[5] = (byte)(u.Temperature + 4);
            f[6] = 32; f[7] = 33; f[8] = 34;   // 3.3 V supply x 10
            BE(f, 9, u.Resets, 2);
            LE(f, 11, 1);                      // power-on resets
            LE(f, 13, u.Resets - 1);           // watchdog resets
            f[15] = 0x01;
            BE(f, 16, up, 4);
            BE(f, 20, up, 4);                  // since the last reset
            LE(f, 24, u.Battery);
            f[26] = (byte)(u.ID == 0 ? 1 : 0);
            f[27] = 127;
            BE(f, 28, u.OKEvents, 4);
            BE(f, 32, 0, 4);
            BE(f, 36, 40, 2); BE(f, 38, 38, 2); BE(f, 40, 55, 2); BE(f, 42, 52, 2);
            f[44] = (byte)'U';
            f[45] = (byte)(u.BatteryVolts - 2); f[46] = u.BatteryVolts; f[47] = (byte)(u.BatteryVolts + 3);
            return f;
        }

        private byte[] Read(Unit u, byte code)
        {
            var f = New(u, code, LorrevioProtocol.LocalRead.expectedSize);
            f[3] = u.Flags;
            BitConverter.GetBytes(u.Serial).CopyTo(f, 5);
            f[9] = u.HW; f[10] = u.Protocol; f[11] = u.Revision; f[12] = u.Channel; f[13] = u.CommandEvent;
            f[15] = u.SpeedCode; f[16] = u.Baud; f[17] = u.FW; f[18] = u.MemoryBank;
            BE(f, 20, u.PeriodicTest, 2);
            f[26] = u.Communication; f[27] = u.Partition; f[28] = u.KeepAliveVersion;
            return f;
        }

        // Read (body[1] 0) or write (01; 10 also sets panel link and partition) of the client codes.
        private byte[] ClientCodes(Unit u, byte[] body)
        {
            if (body[1] != 0 && u.ID == 0 && body.Length >= 6)
                u.ClientCodes[0] = Encoding.ASCII.GetString(body, 2, 4);
            else if (body[1] != 0 && body.Length >= 38)
            {
                for (int i = 0; i < 9; i++)
                    u.ClientCodes[i] = body[2 + 4 * i] == 0 ? null : Encoding.ASCII.GetString(body, 2 + 4 * i, 4);
                if (body[1] == 0x10 && body.Length >= 40)
                {
                    u.Communication = body[38];
                    u.Partition = body[39];
                }
                if (body.Length >= 44)
                {
                    u.EventCodes[1] = body[40] | body[41] << 8;
                    u.EventCodes[0] = body[42] | body[43] << 8;
                }
            }
            var f = New(u, body[0], u.ID == 0 ? 10 : 58);
            for (int i = 0; i < (u.ID == 0 ? 1 : 9); i++)
                if (u.ClientCodes[i] != null)
                    Encoding.ASCII.GetBytes(u.ClientCodes[i]).CopyTo(f, 4 + 5 * i);
            if (u.ID != 0)
            {
                f[49] = 0x56;
                LE(f, 50, u.EventCodes[1]);
                LE(f, 52, u.EventCodes[0]);
                f[54] = u.Communication;
                f[55] = u.Partition;
            }
            return f;
        }

        private byte[] PGMModule(Unit u, byte[] body)
        {
            var m = u.PGM;
            byte code = body[0];
            if (code == LorrevioProtocol.HavePGM.body[0] || code == LorrevioProtocol.ResetPGM.body[0])
            {
                if (code == LorrevioProtocol.ResetPGM.body[0])
                {
                    m.RelayOn = new bool[3];
                    m.InputTriggered = new bool[4];
                }
                var f = New(u, code, 6);
                f[3] = m.Version;
                return f;
            }
            bool inputs = code == LorrevioProtocol.ReadAllInput.body[0] || code == LorrevioProtocol.WriteAllInput.body[0];
            if (inputs || code == LorrevioProtocol.ReadAllRelay.body[0] || code == LorrevioProtocol.WriteAllRelay.body[0])
            {
                int[] events = inputs ? m.InputEvent : m.RelayEvent, zones = inputs ? m.InputZone : m.RelayZone;
                if (code == LorrevioProtocol.WriteAllInput.body[0] || code == LorrevioProtocol.WriteAllRelay.body[0])
                    for (int i = 0; i < events.Length; i++)
                    {
                        events[i] = body[1 + 4 * i] | body[2 + 4 * i] << 8;
                        zones[i] = body[3 + 4 * i] | body[4 + 4 * i] << 8;
                    }
                var f = New(u, code, 5 + 4 * events.Length);
                for (int i = 0; i < events.Length; i++)
                {
                    LE(f, 3 + 4 * i, events[i]);
                    LE(f, 5 + 4 * i, zones[i]);
                }
                return f;
            }
            if (code == LorrevioProtocol.InputStatus.body[0])
            {
                var f = New(u, code, 9);
                for (int i = 0; i < 4; i++)
                    f[3 + i] = (byte)(m.InputTriggered[i] ? 1 : 2);
                return f;
            }
            // RelayStatus: body[1] relay 1-3 to set (0 reads), body[2] on, body[3] type (1 normally open)
            if (body[1] >= 1 && body[1] <= 3)
            {
                m.RelayOn[body[1] - 1] = body[2] == 1;
                m.RelayType[body[1] - 1] = body[3];
            }
            var r = New(u, code, 8);
            for (int i = 0; i < 3; i++)
                r[3 + i] = (byte)((m.RelayOn[i] ? 0x10 : 0) | (m.RelayType[i] & 0x0F));
            return r;
        }

        // body[1]: 1 start sending to the radio in body[2-3], 2 status, 3 cancel. Each status request
        // moves the transfer on by half; when it ends the receiver reboots with the sender's firmware
        // and announces itself with E880.
        private byte[] Firmware(Unit u, byte[] body, List<byte[]> events)
        {
            int target = body[2] | body[3] << 8;
            var to = state.Find(target);
            var f = New(u, body[0], 13);
            f[3] = body[1];
            LE(f, 4, target);
            if (body[1] == 1)
            {
                if (to == null || to == u || to.ID == 0)
                    return null;
                state.FirmwareFrom = u.ID;
                state.FirmwareTo = target;
                state.FirmwareBlocks = 0;
                f[7] = 1;
                return f;
            }
            bool running = state.FirmwareFrom == u.ID && state.FirmwareTo == target;
            if (body[1] == 2 && running)
                state.FirmwareBlocks = Math.Min(state.FirmwareBlocks + FirmwareTotalBlocks / 2, FirmwareTotalBlocks);
            LE(f, 9, running ? state.FirmwareBlocks : 0);
            if (running && body[1] == 2 && state.FirmwareBlocks < FirmwareTotalBlocks)
            {
                f[7] = 1;
                return f;
            }
            if (running && body[1] == 2)
            {
                to.FW = u.FW;
                to.Revision = u.Revision;
                to.Resets++;
                to.Started = DateTime.Now;
                events.Add(Event(to, "E880"));
            }
            if (running)
                state.FirmwareFrom = state.FirmwareTo = 0;
            return f;   // f[7] 0: done (or cancelled, or nothing running)
        }

        // Lorrevio panel request: E4 04 cmd sub len payload(len) crc; reply
        // [id, E4, 04, 0, cmd, sub, len, data(len), crc over cmd..data, frame CRC].
        private byte[] Panel(Unit u, byte[] body)
        {
            byte cmd = body[2], sub = body[3];
            int len = body[4];
            if (7 + len > body.Length)
                return null;
            byte[] request = body.Skip(2).Take(3 + len).ToArray();
            uint crc = LorrevioMessage.CRC(ref request, (uint)request.Length);
            if (body[5 + len] != (byte)crc || body[6 + len] != (byte)(crc >> 8))
                return null;
            byte[] data = PanelData(u.Panel, cmd, sub, request.Skip(3).ToArray());

            var f = New(u, body[0], 12 + data.Length);
            f[3] = 0x04;
            f[5] = cmd; f[6] = sub; f[7] = (byte)data.Length;
            data.CopyTo(f, 8);
            byte[] covered = f.Skip(5).Take(3 + data.Length).ToArray();
            LE(f, 8 + data.Length, (int)LorrevioMessage.CRC(ref covered, (uint)covered.Length));
            return f;
        }

        private byte[] PanelData(AlarmPanel p, byte cmd, byte sub, byte[] a)
        {
            byte[] pwd = Password(p.Password);
            int at = cmd == 0x02 && sub == 0x07 ? 3 : cmd == 0x01 && sub == 0x04 ? 1 : 0;
            bool pwdOk = a.Skip(at).Take(pwd.Length).SequenceEqual(pwd);
            byte wrongPwd = (byte)(cmd == 0x02 ? 0x10 : 0x02);
            var d = new List<byte>();
            if (cmd == 0x02 && sub == 0x07)   // arm / disarm: 00 mask action password flags
            {
                byte mask = a[1], action = a[2];
                bool force = (a[a.Length - 1] & 0x20) != 0;
                d.Add(mask);
                for (int i = 0; i < 8; i++)
                    if ((mask >> i & 1) == 1)
                        d.Add(pwdOk ? Arm(p, i, action, force) : wrongPwd);
                return d.ToArray();
            }
            if (!pwdOk)
                return new[] { wrongPwd };
            if (cmd == 0x02 && sub == 0x00)
            {
                d.Add(0);
                for (int i = 0; i < 8; i++)
                {
                    d.Add(PartitionByte(p, i));
                    d.Add((byte)(p.PartitionAlarm[i] ? 1 : 0));
                }
            }
            else if (cmd == 0x02 && sub == 0x01)
            {
                int i = a[3];
                if (i >= 8 || !p.PartitionActive[i])
                    return new byte[] { 0x01 };
                d.AddRange(new byte[] { 0, (byte)i, 1, PartitionByte(p, i), (byte)(p.PartitionAlarm[i] ? 1 : 0) });
                d.AddRange(Encoding.ASCII.GetBytes(p.Accounts[i].PadRight(4, '\0')));
                d.AddRange(new byte[] { 30, 0, 60, 0, 45, 0 });   // entry 1, entry 2, exit times (s)
            }
            else if (cmd == 0x01 && (sub == 0x00 || sub == 0x02 || sub == 0x03))   // 00: zones 0-31; 02: 0-63; 03: 64-127
            {
                int first = sub == 0x03 ? 64 : 0, count = sub == 0x00 ? 32 : 64;
                d.Add(0);
                for (int z = first; z < first + count; z += 2)
                    d.Add((byte)(ZoneNibble(p.Zones[z]) | ZoneNibble(p.Zones[z + 1]) << 4));
            }
            else if (cmd == 0x01 && sub == 0x01)
            {
                int z = a[3];
                if (z >= 128)
                    return new byte[] { 0x01 };
                var zone = p.Zones[z];
                int flags = (zone.Open ? 0x01 : 0) | (zone.LowBattery ? 0x04 : 0) | (zone.Alarm ? 0x10 : 0) | (zone.Bypassed ? 0x20 : 0) | (zone.Enabled ? 0x80 : 0);
                d.AddRange(new byte[] { 0, (byte)z, zone.Type, zone.Partition, (byte)flags, zone.Device, (byte)(zone.LowBattery ? 20 : 90), 62, 65 });
                d.AddRange(Encoding.ASCII.GetBytes(zone.Name.PadRight(16, '\0').Substring(0, 16)));
            }
            else if (cmd == 0x01 && sub == 0x04)   // bypass (toggles): zone password
            {
                int z = a[0];
                if (z >= 128 || !p.Zones[z].Enabled)
                    return new byte[] { 0x01 };
                p.Zones[z].Bypassed = !p.Zones[z].Bypassed;
                d.AddRange(new byte[] { 0, (byte)z, (byte)(p.Zones[z].Bypassed ? 1 : 0) });
            }
            else if (cmd == 0x0A && sub == 0x02)
            {
                d.Add(0);
                d.AddRange(p.PGMs.Select(x => (byte)(x ? 1 : 0)));
            }
            else if (cmd == 0x0A && sub == 0x01)   // PGM set: password pgm on
            {
                int pgm = a[pwd.Length];
                if (pgm >= p.PGMs.Length)
                    return new byte[] { 0x01 };
                p.PGMs[pgm] = a[pwd.Length + 1] == 1;
                d.AddRange(new byte[] { 0, (byte)pgm, (byte)(p.PGMs[pgm] ? 1 : 0) });
            }
            else if (cmd == 0x0C && sub == 0x00)   // troubles: supervision, low battery, tamper bitmaps; battery/monitor; bell/AC
            {
                int lowBattery = 0;
                for (int z = 0; z < 32; z++)
                    if (p.Zones[z].LowBattery)
                        lowBattery |= 1 << z;
                d.AddRange(new byte[4]);
                d.AddRange(BitConverter.GetBytes(lowBattery).Reverse());
                d.AddRange(new byte[4]);
                d.Add(0);
                d.Add((byte)(p.ACFailure ? 1 : 0));
            }
            else if (cmd == 0x00 && sub == 0x01)   // panel info: HW, FW, clock, model, MAC reversed, accounts
            {
                d.AddRange(p.HW);
                d.AddRange(p.FW);
                d.AddRange(new byte[4]);
                d.AddRange(BitConverter.GetBytes((int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds));
                d.AddRange(new byte[4]);
                d.Add(p.Model);
                d.AddRange(p.MAC.Reverse());
                foreach (var account in p.Accounts)
                    d.AddRange(BitConverter.GetBytes(account == "" ? (ushort)0 : Convert.ToUInt16(account, 16)));
            }
            else if (cmd == 0x0D && sub <= 0x03)   // audible panic, silent panic, cancel siren, medic
            {
                if (sub == 0x00)
                    p.Sirens[0] |= 0x02;
                if (sub == 0x02)
                    for (int i = 0; i < p.Sirens.Length; i++)
                        p.Sirens[i] &= 0xFD;
                d.Add(0);
            }
            else if (cmd == 0x0E && (sub == 0x00 || sub == 0x01))   // sirens: read (type), set (id, on)
            {
                if (sub == 0x01)
                {
                    if (a[3] >= p.Sirens.Length)
                        return new byte[] { 0x01 };
                    p.Sirens[a[3]] = (byte)(a[4] == 1 ? p.Sirens[a[3]] | 0x02 : p.Sirens[a[3]] & 0xFD);
                }
                d.Add(0);
                d.Add(p.Sirens[0]);
                for (int i = 1; i < p.Sirens.Length; i++)
                    d.AddRange(new byte[] { p.Sirens[i], 60, 63, 95 });
            }
            else
                return new byte[] { 0x01 };
            return d.ToArray();
        }

        // Result of an arm action (2 armed, 3 stay, 4 sleep, 5 disarm) on one partition.
        private static byte Arm(AlarmPanel p, int i, byte action, bool force)
        {
            if (!p.PartitionActive[i])
                return 0x01;
            if (action == 5)
            {
                if (p.PartitionMode[i] == 0)
                    return 0x02;
                p.PartitionMode[i] = 0;
                p.PartitionAlarm[i] = false;
                return 0x00;
            }
            if (action < 2 || action > 4)
                return 0x20;
            if (p.PartitionMode[i] != 0)
                return 0x04;
            if (!force && p.Zones.Any(z => z.Enabled && z.Partition == i && z.Open && !z.Bypassed))
                return 0x08;
            p.PartitionMode[i] = action;
            return 0x00;
        }

        // 0x40 valid; armed 0x47, stay 0x41, sleep 0x43.
        private static byte PartitionByte(AlarmPanel p, int i)
        {
            if (!p.PartitionActive[i])
                return 0x00;
            byte[] modes = { 0x40, 0x40, 0x47, 0x41, 0x43 };
            return modes[p.PartitionMode[i]];
        }

        // bit 0 alarm, 1 bypassed, 2 open, 3 enabled
        private static int ZoneNibble(Zone z)
        {
            return (z.Alarm ? 1 : 0) | (z.Bypassed ? 2 : 0) | (z.Open ? 4 : 0) | (z.Enabled ? 8 : 0);
        }

        // Two digits a byte, as UtilsServer.packetLorrevioCommand writes them.
        private static byte[] Password(string pwd)
        {
            var b = new byte[pwd.Length / 2];
            for (int i = 0; i < b.Length; i++)
                b[i] = (byte)((pwd[2 * i] & 0x0F) << 4 | (pwd[2 * i + 1] & 0x0F));
            return b;
        }

        /// <summary>Contact-ID event of a radio, ethernet prefix: "500001 18AAAAEEEEPPZZZ" + 0x14 (zone = radio ID).</summary>
        public static byte[] Event(Unit u, string code, int partition = 0)
        {
            u.OKEvents++;
            return Event(u.Account, code, partition, u.ID);
        }

        public static byte[] Event(string account, string code, int partition, int zone, string prefix = "500001")
        {
            return Encoding.ASCII.GetBytes(prefix + " 18" + account + code + partition.ToString("D2") + zone.ToString("D3") + "\x14");
        }

        /// <summary>Answer to the controller status request: FA FF seq 02 status, 24 bytes.</summary>
        public static byte[] ControllerFrame(byte seq, char status)
        {
            var f = new byte[24];
            f[0] = 0xFA; f[1] = 0xFF; f[2] = seq; f[3] = 0x02; f[4] = (byte)status;
            return f;
        }

        private static byte[] New(Unit u, byte code, int length)
        {
            var f = new byte[length];
            LE(f, 0, u.ID);
            f[2] = code;
            return f;
        }

        private static byte[] Echo(Unit u, byte[] body)
        {
            var f = new byte[body.Length + 4];
            LE(f, 0, u.ID);
            body.CopyTo(f, 2);
            return f;
        }

        /// <summary>Puts the CRC in the last two bytes, seeded as LorrevioMessage.createMessage seeds it.</summary>
        public static byte[] Seal(byte[] f)
        {
            uint seed = LorrevioProtocol.IsPGMCommand(f[2]) ? LorrevioMessage.PGMSeed : LorrevioMessage.DefaultSeed;
            LE(f, f.Length - 2, (int)LorrevioMessage.CRC(ref f, (uint)(f.Length - 2), seed));
            return f;
        }

        private static void LE(byte[] f, int at, int value)
        {
            f[at] = (byte)value;
            f[at + 1] = (byte)(value >> 8);
        }

        private static void BE(byte[] f, int at, int value, int bytes)
        {
            for (int i = 0; i < bytes; i++)
                f[at + i] = (byte)(value >> (8 * (bytes - 1 - i)));
        }
    }
}
