using Common;
using Common.Communication;
using Common.CommunicationEng;
using Common.Mesh;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Xunit;
using CommunicationEngine = Common.CommunicationEng.CommunicationEngine;

namespace NetManager.Tests
{
    /// <summary>
    /// AlarmeMesh's CommunicationEngine driven as MainWindow drives it (a Dispatcher on a thread of its
    /// own stands for Application.Current.Dispatcher) against the running server of ServerClientFixture
    /// and the master-radio stand-in behind it.
    /// </summary>
    [Collection("ServerClient")]
    public class ClientEngineTests : IClassFixture<ServerClientFixture>
    {
        /// <summary>
        /// Being a static initializer, this runs once for the class, so every test's client shares
        /// one dispatcher thread.
        /// </summary>
        private static readonly Dispatcher dispatcher = StartDispatcher();
        private readonly ServerClientFixture f;

        public ClientEngineTests(ServerClientFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// The new thread captures its own CurrentDispatcher and signals before entering the
        /// message loop. WaitOne blocks until then, so d is never returned unset. IsBackground
        /// keeps the endless Dispatcher.Run from holding the process open.
        /// </summary>
        private static Dispatcher StartDispatcher()
        {
            Dispatcher d = null;
            var ready = new ManualResetEvent(false);
            new Thread(() =>
            {
                d = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true, Name = "UI" }.Start();
            ready.WaitOne();
            return d;
        }

        // A client as MainWindow makes it; the Login window sets User and PasswordHash.
        private CommunicationEngine Client(BlockingCollection<int> events, string passwordHash = ServerClientFixture.Password)
        {
            var com = new CommunicationEngine(dispatcher) { User = ServerClientFixture.User, PasswordHash = passwordHash, ResponseTimeout = 3000 };
            // The last client made becomes Utils.com. In the rename test, com2 replaces com1
            // there.
            Utils.com = com;
            // The handler casts every event argument to RadioIDEvent and pushes its RadioID, which
            // is the value Receives matches.
            com.UIChangeableDataReceived += (s, e) => events.Add(((RadioIDEvent)e).RadioID);
            return com;
        }

        private MeshNetwork Login(CommunicationEngine com)
        {
            return com.LoadNetworkFromServer(new ServerInfo("test", "127.0.0.1", (uint)f.Port), false);
        }

        /// <summary>
        /// Takes events one at a time and drops any ID that does not match. It gives up only when a
        /// single wait of 10000 ms gets nothing, so unrelated events arriving steadily can stretch
        /// the total wait past 10 seconds.
        /// </summary>
        private static bool Receives(BlockingCollection<int> events, int radioID)
        {
            int id;
            while (events.TryTake(out id, 10000))
                if (id == radioID)
                    return true;
            return false;
        }

        /// <summary>
        /// Looks only in the first master radio and gives null when no radio has that ID.
        /// </summary>
        private static Radio Radio(MeshNetwork mesh, uint id)
        {
            lock (Utils._locker)
                return mesh.MasterRadios.First().Radios.FirstOrDefault(x => x.RadioID == id);
        }

        [Fact]
        public void Login_gives_the_network_users_and_server_state()
        {
            var com = Client(new BlockingCollection<int>());
            var mesh = Login(com);

            Assert.NotNull(Radio(mesh, 3));
            Assert.True(com.isConnected);
            Assert.Contains(com.GlobalUsers, u => u.Name == ServerClientFixture.User);
            // All three conditions must hold in the same check, so the test passes only once the
            // version, the controller flag and automation have all arrived.
            Assert.True(TestConfig.WaitUntil(() => com.NMServerVersion == CommonInfoAssembly.VersionNMServerCommon && com.isControllerConnected && com.automation != null));
            com.Disconnect("test end");
        }

        [Fact]
        public void Queued_RSSI_request_comes_back_as_an_event_with_the_reading()
        {
            var events = new BlockingCollection<int>();
            var com = Client(events);
            var mesh = Login(com);

            com.sendMessage(1, LorrevioProtocol.RSSI);

            Assert.True(Receives(events, 1));
            // The client's latest RSSI entry for radio 1 must equal the reading held in the
            // fixture device's state for unit 1.
            lock (Utils._locker)
                Assert.Equal(f.Device.State.Find(1).RSSIGo, Radio(mesh, 1).RSSI.Last().RSSIGo);
            com.Disconnect("test end");
        }

        [Fact]
        public void Rename_by_one_client_reaches_the_other()
        {
            var events = new BlockingCollection<int>();
            var com1 = Client(new BlockingCollection<int>());
            var com2 = Client(events);
            Login(com1);
            var mesh2 = Login(com2);

            com1.BroadcastRadioName(2, "Portaria");

            Assert.True(Receives(events, -99));
            Assert.Equal("Portaria", Radio(mesh2, 2).Name);
            com1.Disconnect("test end");
            com2.Disconnect("test end");
        }

        [Fact]
        public void Gateway_noise_request_comes_back_as_the_gateways_noise()
        {
            var events = new BlockingCollection<int>();
            var com = Client(events);
            var mesh = Login(com);

            com.sendMessage(2, LorrevioProtocol.QualiGwNoise);   // btnSendQualiNoise_Click, gateway 2

            Assert.True(Receives(events, 2));
            lock (Utils._locker)
                Assert.Equal(f.Device.State.Find(2).NoiseAvg, Radio(mesh, 2).Noise.Last().NoiseAvg);
            com.Disconnect("test end");
        }

        [Fact]
        public void Lorrevio_zone_read_with_the_windows_password_reads_zones_65_to_128()
        {
            // Enabling the zone on the device before login means the test can pass only once the
            // client's copy of zone 100 leaves NotReaded.
            lock (f.Device.State)
                f.Device.State.Find(3).Panel.Zones[100].Enabled = true;
            var com = Client(new BlockingCollection<int>());
            var mesh = Login(com);

            // the window keeps the typed password on the radio as it sends the read of zones 1-64
            var radio = Radio(mesh, 3);
            // An existing central is kept and one is made only when it is null, so the password
            // set on the next line always has an object to sit on.
            radio.LorrevioCentral = radio.LorrevioCentral ?? new AlarmCentral();   // as updateRadioInfo makes it
            radio.LorrevioCentral.Password = "123456";
            com.sendMessage(3, UtilsServer.packetLorrevioCommand(0x01, 0x02, "123456"));

            Assert.True(TestConfig.WaitUntil(() => { lock (Utils._locker) return Radio(mesh, 3).LorrevioCentral.Zones[100].Status != ZoneStatus.NotReaded; }));
            com.Disconnect("test end");
        }

        [Fact]
        public void Lorrevio_zone_read_with_a_five_digit_password_reads_zones_65_to_128()
        {
            lock (f.Device.State)
            {
                f.Device.State.Find(3).Panel.Zones[101].Enabled = true;
                f.Device.State.Find(3).Panel.Password = "12345";
            }
            // The finally block puts the device password back to "123456", the value the six-digit
            // test sends, even when an assertion throws, because the fixture's state outlives this
            // test.
            try
            {
                var com = Client(new BlockingCollection<int>());
                var mesh = Login(com);

                var radio = Radio(mesh, 3);
                radio.LorrevioCentral = radio.LorrevioCentral ?? new AlarmCentral();
                radio.LorrevioCentral.Password = "12345";
                com.sendMessage(3, UtilsServer.packetLorrevioCommand(0x01, 0x02, "12345"));

                Assert.True(TestConfig.WaitUntil(() => { lock (Utils._locker) return Radio(mesh, 3).LorrevioCentral.Zones[101].Status != ZoneStatus.NotReaded; }));
                com.Disconnect("test end");
            }
            finally
            {
                lock (f.Device.State)
                    f.Device.State.Find(3).Panel.Password = "123456";
            }
        }

        [Fact]
        public void Discovery_adds_a_radio_that_answers_the_probe()
        {
            // Unit 7 is added to the fixture device and is not removed afterwards, so it stays
            // there for later tests on the same fixture.
            lock (f.Device.State)
                f.Device.State.Units.Add(new MasterRadioDevice.DeviceState.Unit { ID = 7, Account = "1007", Serial = 0x00A10007 });
            var com = Client(new BlockingCollection<int>());
            var mesh = Login(com);

            com.Discovery(6, 7);

            // The radio must appear both in the client's mesh and in the fixture. Unit 6 was never
            // added to the device, so f.Radio(6) is expected to stay null.
            Assert.True(TestConfig.WaitUntil(() => Radio(mesh, 7) != null && f.Radio(7) != null));
            Assert.Null(f.Radio(6));
            com.Disconnect("test end");
        }

        [Fact]
        public void Repeated_radio_list_lines_give_back_the_radio_id()
        {
            // Two events for the same radio "0003", differing only in UniqueID, are put into the
            // server's mesh before login so the request has something to report.
            lock (Utils._locker)
            {
                var master = f.Mesh.MasterRadios.First();
                foreach (var uid in new[] { "000000000011", "000000000012" })
                    master.Events.Add(new Common.MeshDB.Event { MasterRd = master, Source = Common.CommunicationSource.Extended, IDRadio = "0003", Account = "1234", Partition = 1, UniqueID = uid, EventCode = "E881", Received = DateTime.Now });
            }
            var com = Client(new BlockingCollection<int>());
            Login(com);

            com.NMServerRadiosRepet();

            // JsonStrRadiosRepeditos is polled until it is no longer empty, which signals that the
            // answer to NMServerRadiosRepet has arrived.
            Assert.True(TestConfig.WaitUntil(() => com.JsonStrRadiosRepeditos != ""));
            dynamic stuff = Newtonsoft.Json.JsonConvert.DeserializeObject(com.JsonStrRadiosRepeditos);
            Assert.Equal(2, ((Newtonsoft.Json.Linq.JArray)stuff["idradio"]).Count);
            Assert.Empty(stuff["uniqueid"]);
            // the line as UpdateRadiosRepetidos writes it, read back as the duplicate-radio buttons read it
            foreach (var ConMat in stuff["idradio"])
                Assert.Equal("3", ("  " + ConMat["IDRadio"] + "    -    " + ConMat["Account"]).Substring(0, 5).Trim());
            com.Disconnect("test end");
        }

        [Fact]
        public void Wrong_password_gets_no_network()
        {
            var com = Client(new BlockingCollection<int>(), "wrong");
            // The timeout is raised to 30000 so that the 5-second check below can tell an
            // immediate refusal from a timeout. With the 3000 set in Client, a timeout would also
            // finish in under 5 seconds.
            com.ResponseTimeout = 30000;
            var started = DateTime.Now;

            Assert.Null(Login(com));
            Assert.False(com.isConnected);
            Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(5));   // refused at once, not after the wait
        }
    }
}
