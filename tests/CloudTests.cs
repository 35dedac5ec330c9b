/*
 * Runs the server's cloud path end to end: CloudFixture connects a CommunicationEngine to a
 * MasterRadioServer and starts the cloud link against a local CloudServer, once for the whole
 * class. Each test sends a JSON command through CloudServer, waits for the respNM or eventNM
 * message that comes back, and checks it together with the device state the command changed. The
 * engine, the device state and the static UtilsServer.comCloud are shared by every test, so a
 * change one test makes on the panel is still there for the next.
 */
using CloudService;
using Common;
using Common.Communication;
using MasterRadioDevice;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xunit;

namespace NetManager.Tests
{
    /// <summary>
    /// NMServer's cloud path: the master link as Program.OnStart joins it (UtilsServer.com) to the
    /// master-radio stand-in (Lorrevio panel behind radio 3), and the cloud link started by
    /// CommunicationEngine.InitializeCloudConnection against the cloud stand-in.
    /// </summary>
    public class CloudFixture : IDisposable
    {
        /// <summary>
        /// Mac is the controller address written into the cloud settings; every reply and event
        /// checked below must carry it back as mac_addr.
        /// </summary>
        public const string Email = "nm@example.com", CloudPassword = "segredo-1", Mac = "00:1A:2B:3C:4D:5E";
        public readonly MasterRadioServer Device = new MasterRadioServer(0);
        public readonly CloudServer Cloud = new CloudServer(0);
        /// <summary>
        /// The master link built for Device, kept so Dispose can disconnect it.
        /// </summary>
        private readonly CommunicationEngine com;

        public CloudFixture()
        {
            // The device link comes first, so cloud commands for radio 3 have a link to reach the
            // panel through.
            com = TestConfig.ConnectToDevice(Device, out _);

            Cloud.Email = Email;
            Cloud.Password = CloudPassword;
            // The settings carry the same email and password the cloud server was given, so the
            // sign-in matches, and both URLs point the cloud link at that server.
            var settings = new SystemConfigSection();
            var cloud = settings.NetManagerCloudSettings;
            cloud.ConnectCloud = true;
            cloud.EmailCloud = Email;
            cloud.SenhaCloud = CloudPassword;
            cloud.MacControladora = Mac;
            cloud.UrlCloud = Cloud.Url;
            cloud.UrlTokenCloud = Cloud.TokenUrl;
            // Creates UtilsServer.comCloud from these settings; the lines below and the tests use
            // it directly.
            CommunicationEngine.InitializeCloudConnection(settings);
            // The first two starts wait for the sign-in service (20 s timer each): skip the wait.
            UtilsServer.comCloud.StartConnection();
            UtilsServer.comCloud.StartConnection();
            // Waits up to 10 s for the link; the result is not checked here, but
            // CloudSignsInAndConnects fails if it never connected.
            Cloud.WaitConnected(10000);
        }

        /// <summary>Sends a cloud command and returns the respNM for radio 3 whose resultNM.cmd is cmd.</summary>
        public JObject Command(string command, string cmd)
        {
            Assert.True(Cloud.Send(command));
            // Only the answer for radio 3 whose resultNM.cmd is the expected name matches, so
            // events and other replies arriving meanwhile are skipped.
            var resp = Cloud.WaitFor(j => (string)j["cmd"] == "respNM" && (int?)j["radioID"] == 3 && (string)j["resultNM"]?["cmd"] == cmd, 20000);
            Assert.NotNull(resp);
            Assert.Equal(Mac, (string)resp["mac_addr"]);
            return (JObject)resp["resultNM"];
        }

        public void Dispose()
        {
            // Clears the static cloud link before stopping the servers, so UtilsServer.comCloud no
            // longer refers to this fixture's link.
            UtilsServer.comCloud = null;
            Cloud.Dispose();
            com.Disconnect("test end");
            Device.Dispose();
        }
    }

    public class CloudTests : IClassFixture<CloudFixture>
    {
        private const string Panel = "123456";
        private readonly CloudFixture f;

        public CloudTests(CloudFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void CloudSignsInAndConnects()
        {
            // The cloud server records the MAC the NetManager signed in with.
            Assert.Equal(CloudFixture.Mac, f.Cloud.NetManager);
            var state = UtilsServer.comCloud.GetConnectCloud();
            Assert.Equal("connected", (string)state.state);
            Assert.Equal(CloudFixture.Mac, (string)state.macControladora);
        }

        [Fact]
        public void CloudArmReachesThePanelAndAnswers()
        {
            // Arms partition 2 (id 2) with the panel password; the device stores partition 2 at
            // PartitionMode index 1.
            var result = f.Command("{\"cmd\":\"arma_particao\",\"radioId\":3,\"password\":\"" + Panel + "\",\"id\":2}", "update_partition");
            Assert.Equal(2, (int)result["part"]);
            Assert.Equal("armada", (string)result["status"]);
            Assert.Equal(2, f.Device.State.Find(3).Panel.PartitionMode[1]);
        }

        [Fact]
        public void CloudGetZonasReadsBothBlocks()
        {
            // The answer lists zones 1 to 8 in order, which needs both zone blocks of the panel;
            // zone 3 (index 2) is open and zone 1 closed.
            var result = f.Command("{\"cmd\":\"get_zonas\",\"radioId\":3,\"password\":\"" + Panel + "\",\"central\":\"CWR-128\"}", "get_status_zonas");
            var zones = (JArray)result["result"];
            Assert.Equal(Enumerable.Range(1, 8), zones.Select(z => (int)z["zona"]));
            Assert.Equal("aberta", (string)zones[2]["status"]);
            Assert.Equal("fechada", (string)zones[0]["status"]);
        }

        [Fact]
        public void CloudPulsePgmReachesTheRadio()
        {
            var radio = f.Device.State.Find(3);
            int before = radio.PGMPulses;
            // pulsa_pgm gets no respNM that is waited for here, so the test polls the device's
            // pulse counter until it has grown by exactly one.
            Assert.True(f.Cloud.Send("{\"cmd\":\"pulsa_pgm\",\"radioId\":3,\"tempo\":2}"));
            Assert.True(TestConfig.WaitUntil(() => radio.PGMPulses == before + 1, 15));
        }

        [Fact]
        public void CloudGetsThePanelEvents()
        {
            // An event frame for account 1003, code E130, partition 1, zone 4; the cloud must get
            // it as eventNM with these fields and the controller MAC.
            Assert.True(f.Device.Send(Responder.Event("1003", "E130", 1, 4)));
            var ev = f.Cloud.WaitFor(j => (string)j["cmd"] == "eventNM" && (string)j["eventCloud"]?["evento"] == "E130", 10000);
            Assert.NotNull(ev);
            var e = ev["eventCloud"];
            Assert.Equal(new object[] { "event", CloudFixture.Mac, "1003", 1, 4 },
                new object[] { (string)e["cmd"], (string)e["mac_addr"], (string)e["conta"], (int)e["part"], (int)e["zona"] });
        }

        [Fact]
        public void CloudCommandLongerThanOneReceiveBufferIsReadWhole()
        {
            // A 2000-character extra field makes the command longer than one receive buffer;
            // getting all 8 zones back shows it was parsed as one command.
            var result = f.Command("{\"cmd\":\"get_zonas\",\"radioId\":3,\"password\":\"" + Panel + "\",\"central\":\"CWR-128\",\"nota\":\"" + new string('x', 2000) + "\"}", "get_status_zonas");
            Assert.Equal(8, ((JArray)result["result"]).Count);
        }

        [Fact]
        public void CloudWrongPanelPasswordIsAnswered()
        {
            // A wrong password is answered with an error and the refused action, and partition 1
            // (PartitionMode index 0) stays at 0.
            var result = f.Command("{\"cmd\":\"arma_particao\",\"radioId\":3,\"password\":\"654321\",\"id\":1}", "update_partition");
            Assert.Equal("wrong password", (string)result["error"]);
            Assert.Equal("arma_particao", (string)result["action"]);
            Assert.Equal(0, f.Device.State.Find(3).Panel.PartitionMode[0]);
        }
    }
}
