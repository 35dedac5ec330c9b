/*
 * Drives the server's CommunicationEngine over a live link to a MasterRadioServer and checks how
 * the frames it decodes land in the MeshDB model. The constructor connects one engine per test and
 * queues each decoded frame and each controller error into blocking collections; Next and Ask read
 * that queue with a 10 s limit, matching on the reply's radio id and packet id. The model is read
 * under Utils._locker. Private timer handlers of NMServer's ServiceImplementation are called by
 * reflection with this engine put into its private engine list, so firmware polling and keepalive
 * timeouts step one tick at a time. Being in the ServerClient collection, the class never runs at
 * the same time as other classes of that collection.
 */
using Common;
using Common.Communication;
using Common.MeshDB;
using Common.Properties;
using MasterRadioDevice;
using NMServer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;
using PartitionStatus = Common.MeshDB.PartitionStatus;
using PGMStatus = Common.MeshDB.PGMStatus;
using ZoneStatus = Common.MeshDB.ZoneStatus;

namespace NetManager.Tests
{
    /// <summary>
    /// The server's link to the master radio as NMServer joins it (an engine on the network, its events,
    /// UtilsServer.com), against the master-radio stand-in, which announces radios 1-3 on connect.
    /// </summary>
    [Collection("ServerClient")]
    public class MasterRadioLinkTests : IDisposable
    {
        /// <summary>
        /// The password the panel on radio 3 accepts; 654321 is used as the wrong one.
        /// </summary>
        private const string PanelPassword = "123456";
        private readonly MasterRadioServer device = new MasterRadioServer(0);
        private readonly MeshNetwork mesh;
        private readonly MasterRadio master;
        private readonly CommunicationEngine com;
        /// <summary>
        /// Filled by the engine's event handlers; BlockingCollection lets the test wait on them
        /// with a timeout.
        /// </summary>
        private readonly BlockingCollection<ControllerMessageEventArgs> received = new BlockingCollection<ControllerMessageEventArgs>();
        private readonly BlockingCollection<ControllerMessageEventArgs> errors = new BlockingCollection<ControllerMessageEventArgs>();

        public MasterRadioLinkTests()
        {
            com = TestConfig.ConnectToDevice(device, out mesh);
            master = com.master;
            // Frames decoded before these handlers attach reach the model but not the queues, so
            // the connect announcements are checked in the model.
            com.ControllerMessageReceived += (s, e) => received.Add(e);
            com.ControllerErrorMessageReceived += (s, e) => errors.Add(e);
        }

        public void Dispose()
        {
            com.Disconnect("test end");
            device.Dispose();
        }

        private Radio Radio(uint id)
        {
            // Reads the radio list under the model lock; First throws if no radio has that id.
            lock (Utils._locker)
                return master.Radios.First(x => x.RadioID == id);
        }

        /// <summary>
        /// Every poll of the condition runs under the same model lock.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition) => TestConfig.WaitUntil(() => { lock (Utils._locker) return condition(); });

        // The next decoded frame that matches (within 10 s), or null.
        private ControllerMessageEventArgs Next(Func<ControllerMessageEventArgs, bool> match)
        {
            // Frames that do not match are taken and dropped, so a later Next cannot find them:
            // replies must be waited for in the order they arrive.
            for (var until = DateTime.Now.AddSeconds(10); DateTime.Now < until;)
                if (received.TryTake(out var e, TimeSpan.FromMilliseconds(100)) && match(e))
                    return e;
            return null;
        }

        // Queues a request and returns the radio's decoded reply (a panel reply echoes cmd and sub).
        private ControllerMessageEventArgs Ask(uint radioId, PacketType packet)
        {
            com.sendMessage(radioId, packet);
            var b = packet.body;
            // A reply matches when Result is the radio id and its packet id at Message[2] equals
            // body[0]; for 0xE4 panel requests the command and sub-command at Message[5] and [6]
            // must also equal body[2] and body[3], since those requests share one packet id.
            var reply = Next(e => e.Result == radioId && e.Message[2] == b[0] && (b[0] != 0xE4 || e.Message[5] == b[2] && e.Message[6] == b[3]));
            Assert.NotNull(reply);
            return reply;
        }

        /// <summary>
        /// Reads an ASCII field and drops zero padding; with 0 and the full length it turns a whole
        /// frame into text for Contains checks.
        /// </summary>
        private static string Text(byte[] frame, int at, int length) => Encoding.ASCII.GetString(frame, at, length).TrimEnd('\0');

        // NMServer's service with this engine in its list, for its timer handlers.
        private ServiceImplementation Service()
        {
            var service = new ServiceImplementation();
            // ServiceImplementation keeps its engines in the private field comList; adding this
            // engine lets its timer handlers act on it.
            var comList = (List<CommunicationEngine>)typeof(ServiceImplementation).GetField("comList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            comList.Add(com);
            return service;
        }

        private static void Tick(ServiceImplementation service, string handler)
        {
            // Calls a private timer handler once with a null sender and empty args, as if its
            // timer had fired.
            typeof(ServiceImplementation).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void EventsAddTheAnnouncedRadiosAndStampThem()
        {
            // The three radios announced on connect are in the model; radio 3's announcement set
            // its account and last event, and each of the three gave one E881.
            Assert.Equal(new uint[] { 1, 2, 3 }, master.Radios.Select(x => x.RadioID).OrderBy(x => x));
            Assert.Equal("1003", Radio(3).Account);
            Assert.Equal("E881", Radio(3).LastEventReceived);
            Assert.Equal(3, master.Events.Count(x => x.EventCode == "E881"));

            // Account 1002, code E886, partition 0, zone 2: event frames are raised with Result
            // -2, and radio 2's lastE886 is stamped with the time received.
            Assert.True(device.Send(Responder.Event("1002", "E886", 0, 2)));
            Assert.NotNull(Next(e => e.Result == -2 && Text(e.Message, 0, e.Message.Length).Contains("E886")));
            Assert.True(Radio(2).lastE886 > DateTime.Now.AddMinutes(-1));

            // a serial frame adds no radio: an E882 of zone 77 is only kept
            Assert.True(device.Send(Responder.Event("1077", "E882", 0, 77, Definitions.serial)));
            Assert.NotNull(Next(e => e.Result == -2 && Text(e.Message, 0, e.Message.Length).Contains("E882")));
            Assert.Equal(3, master.Radios.Count);
            Assert.Contains(master.Events, x => x.EventCode == "E882" && x.Zone == 77);
        }

        [Fact]
        public void KeepaliveAnswerKeepsTheLinkAndReportsControllerErrors()
        {
            // LastPing is set five minutes back so that only an answered keepalive can bring it to
            // now.
            com.LastPing = DateTime.Now.AddMinutes(-5);
            com.sendKeepaliveMessageToController();
            Assert.True(WaitUntil(() => com.LastPing > DateTime.Now.AddMinutes(-1)));
            Assert.Empty(errors);

            // With status 'b' the next keepalive answer carries a controller error, raised as
            // Result -20 with the ControllerErrorB text while the link stays up.
            lock (device.State)
                device.State.ControllerStatus = 'b';
            com.sendKeepaliveMessageToController();
            Assert.True(errors.TryTake(out var error, 10000));
            Assert.Equal(-20, error.Result);
            Assert.Equal(Resources.ControllerErrorB, error.DecodedMessage);
            Assert.True(com.isConnected);
        }

        [Fact]
        public void RadioRepliesAreDecodedIntoTheModel()
        {
            // Each Ask waits for the decoded reply, so the model fields below are already set when
            // they are asserted.
            Ask(2, LorrevioProtocol.RSSI);
            var rssi = Radio(2).RSSI.Last();
            Assert.Equal((68, 71, 1u, 180.0), (rssi.RSSIGo, rssi.RSSIBack, rssi.GatewayID, rssi.ResponseTime.TotalMilliseconds));

            Ask(0, LorrevioProtocol.Noise);
            Assert.Equal((110, 104, 97), (master.Noise.Last().NoiseMin, master.Noise.Last().NoiseAvg, master.Noise.Last().NoiseMax));

            Ask(2, LorrevioProtocol.TraceRoute);
            Assert.Equal(new[] { 1, 0 }, Radio(2).Route);

            Ask(3, LorrevioProtocol.Diagnostic);
            var r3 = Radio(3);
            Assert.Equal((31, 3.3f, 2, 3650, 12.8f), (r3.Temperature, r3.V3v3Avg, r3.ResetCount, r3.Battery, r3.VoltageBat));

            // Requests to id 0 go to the master radio and fill MasterRadio fields; other ids fill
            // the matching Radio.
            Ask(0, LorrevioProtocol.LocalRead);
            Assert.Equal((108u, 3u, 2, 60u, 2u, true), (master.VersionFW, master.RevisionFW, master.Speed, master.PeriodicTest, master.KeepAliveVersion, master.E812Enabled == true));
            Ask(3, LorrevioProtocol.RemoteRead);
            Assert.Equal((110u, 22u, 2, 0), (r3.VersionFW, r3.VersionHW, r3.Communication, r3.RadioPartition));

            Ask(0, LorrevioProtocol.PartitionClientCode);
            Assert.Equal("1000", master.MasterPartition);
            // On a radio, PartitionClientCode fills the per-partition client codes and the event
            // code table instead of MasterPartition.
            Ask(3, LorrevioProtocol.PartitionClientCode);
            Assert.Equal("1004", r3.ClientCodePartitions.First(x => x.PartitionID == 1).ClientCode);
            Assert.Equal((130, true), (r3.ClientEventCodes[0].ClientCodePartitionEvent, r3.ClientEventCodes[0].ClientCodePartEventInverted));

            // BypassRelay with 0x03 and 5 in body bytes 1 and 2; the device records the bypass as
            // on for 5 minutes.
            var bypass = LorrevioProtocol.BypassRelay.Clone();
            bypass.body[1] = 0x03;
            bypass.body[2] = 5;
            Assert.Equal("BypassRelay", Ask(1, bypass).PackageIn);
            // PGMPulseRelay with 150 in body[2]; the device's pulse counter goes to 1.
            var pulse = LorrevioProtocol.PGMPulseRelay.Clone();
            pulse.body[2] = 150;
            Assert.Equal("PGMPulseRelay", Ask(1, pulse).PackageIn);
            var unit = device.State.Find(1);
            Assert.Equal((true, 5, 1), (unit.BypassOn, unit.BypassMinutes, unit.PGMPulses));
        }

        [Fact]
        public void PGMModuleIsReadAndWritten()
        {
            var pgm = Radio(1);
            // The HavePGM reply carries the module firmware version at Message[3], and the model
            // copies it to PGMVersionFW.
            Assert.Equal(4, Ask(1, LorrevioProtocol.HavePGM).Message[3]);
            Assert.Equal(4, pgm.PGM.PGMVersionFW);
            Ask(1, LorrevioProtocol.ReadAllInput);
            Assert.Equal((131u, 3u), (pgm.PGM.Inputs[2].Event, pgm.PGM.Inputs[2].Zone));

            // Each slot is four body bytes from 1 + 4i: event low byte, event high byte, zone.
            // Input 3 gets event 0x263 and zone 13; relays fill only three slots and no high byte,
            // so relay 2 gets event 0x92 and zone 22.
            var inputs = LorrevioProtocol.WriteAllInput.Clone();
            var relays = LorrevioProtocol.WriteAllRelay.Clone();
            for (int i = 0; i < 4; i++)
            {
                inputs.body[1 + 4 * i] = (byte)(0x60 + i);
                inputs.body[2 + 4 * i] = 0x02;   // event 0x260 + i
                inputs.body[3 + 4 * i] = (byte)(10 + i);
                if (i < 3)
                {
                    relays.body[1 + 4 * i] = (byte)(0x90 + i);
                    relays.body[3 + 4 * i] = (byte)(20 + i);
                }
            }
            Ask(1, inputs);
            Assert.Equal((0x263u, 13u), (pgm.PGM.Inputs[3].Event, pgm.PGM.Inputs[3].Zone));
            Ask(1, relays);
            Ask(1, LorrevioProtocol.ReadAllRelay);
            Assert.Equal((0x92u, 22u), (pgm.PGM.Relays[2].Event, pgm.PGM.Relays[2].Zone));
            // The device keeps the written input events, so its InputEvent[2] is 0x262.
            Assert.Equal(0x262, device.State.Find(1).PGM.InputEvent[2]);

            // Triggering input 1 on the device shows up in the model only after the InputStatus
            // round trip.
            lock (device.State)
                device.State.Find(1).PGM.InputTriggered[0] = true;
            Ask(1, LorrevioProtocol.InputStatus);
            Assert.Equal(new bool?[] { true, false, false, false }, pgm.PGM.Inputs.Select(x => x.isTriggered));

            var relay = LorrevioProtocol.RelayStatus.Clone();
            relay.body[1] = 2;
            relay.body[2] = 1;
            relay.body[3] = 1;
            // With these body bytes the device turns on its relay at index 1.
            Ask(1, relay);
            Assert.Equal(new[] { true, true, true }, pgm.PGM.Relays.Select(x => x.isNA));
            Assert.True(device.State.Find(1).PGM.RelayOn[1]);

            // Sent without waiting; the RelayStatus round trip after it shows the reset turned
            // that relay off.
            com.sendMessage(1, LorrevioProtocol.ResetPGM);   // the server has no decoder for its answer
            Ask(1, LorrevioProtocol.RelayStatus);
            Assert.False(device.State.Find(1).PGM.RelayOn[1]);
        }

        [Fact]
        public void FirmwareUpdateIsPolledToItsEndAndTheReceiverReadAgain()
        {
            // UpdateFirmware with 1 and 2 in body bytes 1 and 2 starts an update from radio 1 to
            // radio 2: radio 1 turns UPDATING, radio 2 Receiving at 0%, and radio 1 points at
            // radio 2.
            var start = LorrevioProtocol.UpdateFirmware.Clone();
            start.body[1] = 1;
            start.body[2] = 2;
            Ask(1, start);
            Assert.Equal((FirmwareUpdateStatus.UPDATING, FirmwareUpdateStatus.Receiving, 0), (Radio(1).firmwareUpdateStatus, Radio(2).firmwareUpdateStatus, Radio(2).firmwareUpdatePercentage));
            Assert.Same(Radio(2), Radio(1).firmwareToFromID);

            var service = Service();
            // Each tick polls radio 1 with UpdateFirmware; after the first the receiver is at 50%,
            // after the second both are OK, radio 2 sends E880 and is read again with RemoteRead,
            // giving its new version 110.2.
            Tick(service, "firmwareUpdateTimer_Tick");
            Assert.NotNull(Next(e => e.Result == 1 && e.PackageIn == "UpdateFirmware"));
            Assert.Equal(50, Radio(2).firmwareUpdatePercentage);

            Tick(service, "firmwareUpdateTimer_Tick");
            Assert.NotNull(Next(e => e.Result == 1 && e.PackageIn == "UpdateFirmware"));
            Assert.Equal((FirmwareUpdateStatus.OK, FirmwareUpdateStatus.OK), (Radio(1).firmwareUpdateStatus, Radio(2).firmwareUpdateStatus));
            Assert.NotNull(Next(e => e.Result == -2 && Text(e.Message, 0, e.Message.Length).Contains("E880")));
            Assert.NotNull(Next(e => e.Result == 2 && e.PackageIn == "RemoteRead"));
            Assert.Equal((110u, 2u), (Radio(2).VersionFW, Radio(2).RevisionFW));
        }

        [Fact]
        public void LorrevioPanelIsReadAndCommanded()
        {
            var panel = Radio(3);
            // Get builds a panel read with the password and an optional parameter; Set builds a
            // panel command with one or two parameters and, optionally, another password.
            PacketType Get(byte cmd, byte sub, byte? p0 = null) => UtilsServer.packetLorrevioCommand(cmd, sub, PanelPassword, p0);
            PacketType Set(byte cmd, byte sub, byte p0, byte? p1 = null, string pwd = PanelPassword) => UtilsServer.packetLorrevioCommandSet(cmd, sub, pwd, p0, p1);

            // The first three partitions read Off, Off and NotReaded.
            Ask(3, Get(0x02, 0x00));
            var central = panel.LorrevioCentral;
            Assert.Equal(new List<PartitionStatus> { PartitionStatus.Off, PartitionStatus.Off, PartitionStatus.NotReaded }, central.Partitions.Take(3).Select(x => x.Status));

            central.Password = PanelPassword;   // the server asks for the second half of the zones with it
            // Asking for zone block 0x02 makes the server ask for block 0x03 itself; Next waits
            // for that reply. Zones is zero-based, so indexes 1, 2 and 8 are zones 2, 3 and 9.
            Ask(3, Get(0x01, 0x02));
            Assert.NotNull(Next(e => e.Result == 3 && e.Message[5] == 0x01 && e.Message[6] == 0x03));
            Assert.Equal(new List<ZoneStatus> { ZoneStatus.Closed, ZoneStatus.Opened, ZoneStatus.NotReaded }, new[] { 1, 2, 8 }.Select(z => central.Zones[z].Status));

            Ask(3, Set(0x02, 0x07, 2, 1));   // arm partition 1: zone 3 is open
            Assert.Equal(Resources.LorrevioReturnParticaoZonaAberta, central.LastMessage);
            Ask(3, Set(0x02, 0x07, 2, 1, "654321"));
            Assert.Equal(Resources.LorrevioReturnParticaoSenhaInvalida, central.LastMessage);
            Ask(3, Set(0x01, 0x04, 3));      // bypass zone 3
            Assert.Equal(ZoneStatus.OpenedBypassed, central.Zones[2].Status);
            // After the bypass the same arm command is accepted, and the next status read shows
            // partition 1 On.
            Ask(3, Set(0x02, 0x07, 2, 1));
            Assert.Equal(Resources.LorrevioReturnMessageACK, central.LastMessage);
            Ask(3, Get(0x02, 0x00));
            Assert.Equal(PartitionStatus.On, central.Partitions[0].Status);

            Ask(3, Set(0x0A, 0x01, 1, 2));   // PGM 2 on
            Assert.Equal(PGMStatus.On, central.PGMs[1].Status);
            // Reset to NotReaded so the value after the 0x0A/0x02 read comes from that read alone.
            central.PGMs[1].Status = PGMStatus.NotReaded;
            Ask(3, Get(0x0A, 0x02));
            Assert.Equal(new List<PGMStatus> { PGMStatus.Off, PGMStatus.On, PGMStatus.Off, PGMStatus.Off }, central.PGMs.Take(4).Select(x => x.Status));

            // replies the server only checks (their payload CRC) and forwards
            central.LastMessage = null;
            Assert.Equal("1003", Text(Ask(3, Get(0x02, 0x01, 0)).Message, 13, 4));
            Assert.Equal("Janela quarto", Text(Ask(3, Get(0x01, 0x01, 2)).Message, 17, 16));
            Assert.Equal(0x20, Ask(3, Get(0x0C, 0x00)).Message[15]);   // zone 6 low battery
            Assert.Equal(new byte[] { 0x03, 0x10 }, Ask(3, Get(0x00, 0x01)).Message.Skip(32).Take(2));
            Ask(3, Get(0x0D, 0x00));                                   // audible panic
            Assert.Equal(0x03, Ask(3, Get(0x0E, 0x00, 0)).Message[9]);  // host siren sounding
            Assert.Null(central.LastMessage);
        }

        [Fact]
        public void SplitterTakesEveryFrameOfABufferAndKeepsWhatIsIncomplete()
        {
            // An engine that never connects; HandleBuffer is fed bytes directly and returns
            // whatever it cannot use yet.
            var idle = new CommunicationEngine(mesh) { master = master };
            var got = new List<ControllerMessageEventArgs>();
            idle.ControllerMessageReceived += (s, e) => got.Add(e);
            byte[] e1 = Responder.Event("1001", "E881", 0, 1), e2 = Responder.Event("1002", "E130", 1, 5);
            byte[] noise = Responder.Seal(new byte[] { 2, 0, LorrevioProtocol.Noise.body[0], 100, 95, 90, 0, 0 });
            byte[] Join(params byte[][] parts) => parts.SelectMany(x => x).ToArray();

            // Two events, a controller frame and a noise reply in one buffer are all consumed;
            // three messages are raised (two events as -2, the noise reply for radio 2), none for
            // the controller frame.
            Assert.Empty(idle.HandleBuffer(Join(e1, Responder.ControllerFrame(0, 'o'), e2, noise)));
            Assert.Equal(new[] { -2, -2, 2 }, got.Select(x => x.Result));
            Assert.Equal(95, Radio(2).Noise.Last().NoiseAvg);

            got.Clear();
            // The second event cut after 10 bytes is handed back unchanged; joined with its rest
            // it is raised, so got holds e1 from the first call and e2 from the second.
            byte[] rest = idle.HandleBuffer(Join(e1, e2.Take(10).ToArray()));
            Assert.Equal(e2.Take(10), rest);
            Assert.Empty(idle.HandleBuffer(Join(rest, e2.Skip(10).ToArray())));
            Assert.Equal(2, got.Count);

            got.Clear();
            byte[] broken = (byte[])noise.Clone();
            broken[4] ^= 0xFF;
            // A noise frame with byte 4 corrupted is handed back after e1 is taken and raises
            // nothing.
            Assert.Equal(broken, idle.HandleBuffer(Join(e1, broken)));
            Assert.Single(got);
        }

        [Fact]
        public void KeepaliveTimeoutDisconnectsAndTheLinkComesBack()
        {
            var service = Service();
            // While muted the device does not answer, and a tick with LastPing 2.5 minutes old
            // disconnects both the engine and the master.
            lock (device.State)
                device.State.Mute = true;
            com.LastPing = DateTime.Now.AddMinutes(-2.5);
            Tick(service, "keepaliveTimer_Tick");
            Assert.False(com.isConnected);
            Assert.False(master.isConnected);

            // (the closed link's receive thread ends first: under Mono a socket's descriptor is released
            // only when the read blocked on it returns, and a new socket can get the same number)
            System.Threading.Thread.Sleep(500);
            lock (device.State)
                device.State.Mute = false;
            // With the device answering again, a tick with LastPing 3.5 minutes old reconnects.
            com.LastPing = DateTime.Now.AddMinutes(-3.5);
            Tick(service, "keepaliveTimer_Tick");
            Assert.True(com.isConnected);
            // The reconnect makes the device announce its three radios again, bringing the E881
            // count from 3 to 6.
            Assert.True(WaitUntil(() => master.Events.Count(x => x.EventCode == "E881") == 6));   // announced again
        }
    }
}
