/*
 * Exercises NMServer's client server end to end over TCP. One ServerClientFixture, shared by every
 * test in ServerClientTests, loads the database and starts CommunicationEngineServerClient. It
 * also connects the master link to a MasterRadioServer device. Each test opens GuiClient
 * connections speaking the framed ClientServerProtocol and sends client messages. It waits for
 * what the server pushes back to one or all logged-in clients, then checks the shared Mesh,
 * settings or users the server changed. Because that state is shared, several tests set values
 * back at their end.
 */
using Common;
using Common.Communication;
using Common.CommunicationEngServer;
using Common.DB;
using Common.MappingsDTO;
using Common.MeshDB;
using MasterRadioDevice;
using Newtonsoft.Json.Linq;
using NMServer.DB;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Xunit;

namespace NetManager.Tests
{
    /// <summary>
    /// NMServer's GUI-client server joined as Program.OnStart joins it: the config, the network and users
    /// from the database (dbSupport), comSC.Start, then the master link with its events on comSC, against
    /// the master-radio stand-in (which announces radios 1-3).
    /// </summary>
    public class ServerClientFixture : IDisposable
    {
        /// <summary>
        /// The account every LoggedIn client uses; the fixture adds it to the loaded users when the
        /// database lacks it.
        /// </summary>
        public const string User = "operador";
        public const string Password = "e14fcd72fc01736928c70c08a0328de5"; // as stored in UserAccount
        /// <summary>
        /// Constructed with 0; the port actually used is read back through Device.Port when the
        /// config is written.
        /// </summary>
        public readonly MasterRadioServer Device = new MasterRadioServer(0);
        public readonly CommunicationEngineServerClient ComSC = new CommunicationEngineServerClient();
        public readonly MeshNetwork Mesh;
        public readonly CommunicationEngine Com;
        public readonly int Port;

        public ServerClientFixture()
        {
            Device.Start();
            Port = TestConfig.FreePort();
            var settings = TestConfig.Open(TestConfig.NewFolder(), Device.Port, Port);
            TestConfig.RegisterMappings();
            CommonInfoAssembly.VersionNMServerCommon = NMServerInfoAssembly.getNMServerVersion();
            // Mesh is loaded before ComSC.Start receives it, so the client server and the link
            // below work on one MeshNetwork instance.
            dbSupport.LoadNetworkFromDB(out Mesh, out List<UserAccount> users, settings);
            if (!users.Any(u => u.Name == User))
                users.Add(new UserAccount(User, Password, 0));

            var comList = new List<CommunicationEngine>();
            // comList is handed over while still empty; Com is added to this same list only after
            // its events are wired.
            ComSC.Start(int.Parse(settings.ServerSettings.Port), Mesh, users, comList);
            var master = Mesh.MasterRadios.First();
            master.InterMessageInterval = 20;
            master.IPEndpoint = new DnsEndPoint(settings.ControllerSettings.Address, int.Parse(settings.ControllerSettings.Port));
            Com = new CommunicationEngine(Mesh);
            // Each engine event is routed to the ComSC method that pushes it on, so controller
            // messages, errors, sent packets and connection changes reach every logged-in client.
            Com.ControllerErrorMessageReceived += ComSC.ForwardMessagesToClients;
            Com.ControllerMessageReceived += ComSC.ForwardMessagesToClients;
            Com.MessageSentToController += ComSC.UpdateClientsQueue;
            Com.ControllerConnectedDisconnected += ComSC.UpdateClientsControllerConnection;
            comList.Add(Com);
            Com.Connect(master);
            UtilsServer.com = Com;
            // The fixture is ready only once radio 3 exists in the mesh, that is, after the
            // device's announcements have been added.
            Assert.True(TestConfig.WaitUntil(() => Radio(3) != null));
        }

        /// <summary>
        /// Takes Utils._locker, the lock tests also hold while changing a radio, and returns null
        /// when the first master has no radio of that ID, which tests use to check removal.
        /// </summary>
        public Radio Radio(uint id)
        {
            lock (Utils._locker)
                return Mesh.MasterRadios.First().Radios.FirstOrDefault(x => x.RadioID == id);
        }

        public void Dispose()
        {
            // The link is disconnected before the device it talks to is disposed.
            Com.Disconnect("test end");
            Device.Dispose();
        }
    }

    /// <summary>An AlarmeMesh client as seen on the wire.</summary>
    public class GuiClient : IDisposable
    {
        private readonly TcpClient tcp;
        private readonly NetworkStream stream;

        public GuiClient(int port)
        {
            tcp = new TcpClient("127.0.0.1", port);
            stream = tcp.GetStream();
            // This timeout is what ends a wait: a read that gets nothing for 5 s throws
            // IOException, which Next turns into null.
            stream.ReadTimeout = 5000;
        }

        /// <summary>
        /// Logs in with the full mesh request and reads until the version push. In the login order
        /// checked below that push comes after users, mesh and the other start-up pushes, so later
        /// waits start past them.
        /// </summary>
        public static GuiClient LoggedIn(ServerClientFixture f)
        {
            var client = new GuiClient(f.Port);
            client.Send(ClientServerProtocol.GetMesh(false, ServerClientFixture.Password, ServerClientFixture.User));
            Assert.NotNull(client.WaitFor(ClientServerProtocol.TypeInfoNMServerVersion));
            return client;
        }

        public void Send(byte[] msg) => MessageFraming.Write(stream, msg);

        public byte[] Next()
        {
            // Any IOException, such as the read timeout, becomes null instead of failing the test.
            try { return MessageFraming.Read(stream); }
            catch (IOException) { return null; }
        }

        /// <summary>The next message that matches, skipping the others; null once 5 s pass without a message.</summary>
        public byte[] WaitFor(Func<byte[], bool> match)
        {
            byte[] msg;
            while ((msg = Next()) != null)
                if (match(msg))
                    return msg;
            return null;
        }

        /// <summary>
        /// Matches on the ClientServerProtocol type, so raw controller frames and other types are
        /// skipped.
        /// </summary>
        public byte[] WaitFor(byte[] type) => WaitFor(m => ClientServerProtocol.IsMessageOfType(m, type));

        public void Dispose() => tcp.Close();
    }

    public class ServerClientTests : IClassFixture<ServerClientFixture>
    {
        private readonly ServerClientFixture f;

        public ServerClientTests(ServerClientFixture fixture)
        {
            f = fixture;
        }

        /// <summary>
        /// Strips the protocol header and deserializes the rest into the object the server sent.
        /// </summary>
        private static object Payload(byte[] msg) => Utils.Deserialize(ClientServerProtocol.GetPayloadFromMessage(msg));

        /// <summary>
        /// Checks login order: the users list is the first message and the mesh the second; the
        /// start-up pushes then arrive in this order, since each WaitFor skips only forward.
        /// </summary>
        [Fact]
        public void Login_gets_users_then_network_then_start_up_pushes()
        {
            using (var c = new GuiClient(f.Port))
            {
                c.Send(ClientServerProtocol.GetMesh(false, ServerClientFixture.Password, ServerClientFixture.User));

                var users = (List<Common.Mesh.UserAccount>)Payload(c.Next());
                Assert.Contains(users, u => u.Name == ServerClientFixture.User);
                var mesh = c.Next();
                Assert.True(ClientServerProtocol.IsMessageOfType(mesh, ClientServerProtocol.TypeMesh));
                var dto = (Common.MeshDTO.MeshNetworkDTO)Payload(mesh);
                // Radio 3 in the DTO shows the announced radios are sent to the client.
                Assert.Contains(dto.MasterRadios.Single().Radios, r => r.RadioID == 3);

                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeServerMapStartPosition));
                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeServerNewRadioPositionPinStatus));
                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeInfoDBCleanupConfig));
                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeInfoControllerOnline));
                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeInfoCloudOffline));
                Assert.Equal(NMServerInfoAssembly.getNMServerVersion(), Payload(c.WaitFor(ClientServerProtocol.TypeInfoNMServerVersion)));
            }
        }

        /// <summary>
        /// Gives radio 1 an RSSI reading, then asks for the small mesh (first argument true); the
        /// DTO's radio 1 must carry no RSSI history.
        /// </summary>
        [Fact]
        public void Small_network_comes_without_history()
        {
            lock (Utils._locker)
                f.Radio(1).RSSI.Add(new RSSIInfo(f.Radio(1)) { RSSIGo = 40, RSSIBack = 42, Received = DateTime.Now });
            using (var c = new GuiClient(f.Port))
            {
                c.Send(ClientServerProtocol.GetMesh(true, ServerClientFixture.Password, ServerClientFixture.User));

                var dto = (Common.MeshDTO.MeshNetworkDTO)Payload(c.WaitFor(ClientServerProtocol.TypeMesh));
                var radio = dto.MasterRadios.Single().Radios.Single(r => r.RadioID == 1);
                Assert.Empty(radio.RSSI);
            }
        }

        /// <summary>
        /// A broadcast goes out right after the failed login, so a connection kept open would
        /// receive it and Next would not return null.
        /// </summary>
        [Fact]
        public void Login_with_a_wrong_password_gets_nothing()
        {
            using (var c = new GuiClient(f.Port))
            {
                c.Send(ClientServerProtocol.GetMesh(false, "wrong", ServerClientFixture.User));
                f.ComSC.UpdateClientsGeneric(ClientServerProtocol.NewSimpleMessage("broadcast"));

                Assert.Null(c.Next());   // the server ends the connection, with no message
            }
        }

        /// <summary>
        /// c1 queues one RSSI packet for radio 2; the device's raw reply must reach both logged-in
        /// clients, not only the sender.
        /// </summary>
        [Fact]
        public void Queued_packet_reaches_the_master_and_its_answer_both_clients()
        {
            using (var c1 = GuiClient.LoggedIn(f))
            using (var c2 = GuiClient.LoggedIn(f))
            {
                var queue = new ConcurrentQueue<packet>();
                queue.Enqueue(new packet { RadioID = 2, Packet = LorrevioProtocol.RSSI.Clone(), Queued = DateTime.Now });
                // The whole queue travels in one NewQueueMessage.
                c1.Send(ClientServerProtocol.NewQueueMessage(queue));

                // the stand-in's RSSI answer from radio 2, forwarded as it came
                Func<byte[], bool> answer = m => !ClientServerProtocol.IsClientServerMessage(m) && m[0] == 2 && m[1] == 0 && m[2] == LorrevioProtocol.RSSI.body[0];
                Assert.NotNull(c1.WaitFor(answer));
                Assert.NotNull(c2.WaitFor(answer));
            }
        }

        /// <summary>
        /// Device.Send injects the frame built by Responder.ControllerFrame(0, 'b'); the client
        /// must receive the ControllerErrorB resource text as ASCII, not the raw frame.
        /// </summary>
        [Fact]
        public void Controller_error_goes_to_clients_as_its_text()
        {
            using (var c = GuiClient.LoggedIn(f))
            {
                f.Device.Send(Responder.ControllerFrame(0, 'b'));

                var msg = c.WaitFor(ClientServerProtocol.TypeControllerErrorMessage);
                Assert.Equal(Common.Properties.Resources.ControllerErrorB, Encoding.ASCII.GetString(ClientServerProtocol.GetPayloadFromMessage(msg)));
            }
        }

        [Fact]
        public void Cleanup_empties_the_queue_and_tells_the_clients()
        {
            using (var c = GuiClient.LoggedIn(f))
            {
                // Maps a queue push to its packet count and every other message to -1, so one
                // function serves as filter (> 0, >= 0) and as value.
                Func<byte[], int> queued = m => ClientServerProtocol.IsMessageOfType(m, ClientServerProtocol.TypeQueue) ? ((List<packet>)Payload(m)).Count : -1;
                for (uint id = 1; id <= 3; id++)
                    f.Com.sendMessage(id, LorrevioProtocol.Noise.Clone());
                // the first is sent at once (before or after the others are queued), then the link
                // waits the master's interval (3 s) before the next, so a push shows some still queued
                Assert.NotNull(c.WaitFor(m => queued(m) > 0));
                c.Send(ClientServerProtocol.ActionCleanupQueueMessage());

                // >= 0 accepts the next queue push of any size, so the first one after the cleanup
                // request must report zero.
                Assert.Equal(0, queued(c.WaitFor(m => queued(m) >= 0)));
                Assert.True(f.Com.queue.IsEmpty);
            }
        }

        /// <summary>
        /// c1 renames radio 2: c2 must receive the new name, the fixture's mesh must hold it, and
        /// after both clients close it must be in the database, polled by reloading with
        /// Persistence.LoadNetwork("").
        /// </summary>
        [Fact]
        public void Radio_name_edit_reaches_the_other_client_and_is_saved()
        {
            using (var c1 = GuiClient.LoggedIn(f))
            using (var c2 = GuiClient.LoggedIn(f))
            {
                c1.Send(ClientServerProtocol.NewTypeRadioNameChanged(2, "Portaria"));

                var msg = c2.WaitFor(ClientServerProtocol.TypeRadioNameChanged);
                Assert.Equal("Portaria", Encoding.UTF8.GetString(ClientServerProtocol.GetPayloadFromRadioTypeMessage(msg)));
                Assert.Equal("Portaria", f.Radio(2).Name);
            }
            Assert.True(TestConfig.WaitUntil(() => Persistence.LoadNetwork("").MasterRadios.SelectMany(m => m.Radios).Any(r => r.RadioID == 2 && r.Name == "Portaria")));
        }

        [Fact]
        public void Radio_position_and_antenna_edits_are_applied()
        {
            using (var c = GuiClient.LoggedIn(f))
            {
                c.Send(ClientServerProtocol.NewTypeRadioPositionChanged(3, -23.5, -46.6));
                c.Send(ClientServerProtocol.NewTypeRadioAntennaChanged(3, 2));

                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeRadioAntennaChanged));
                Assert.Equal(-23.5, f.Radio(3).Lat);
                Assert.Equal(-46.6, f.Radio(3).Lon);
                Assert.Equal(2, f.Radio(3).AntennaType);
            }
        }

        /// <summary>
        /// Walks one radio through adding (20), an ID change to 21 and removal, each checked by its
        /// echo and then in the fixture's mesh; the removal's "NULL" account comes back as sent.
        /// </summary>
        [Fact]
        public void Radio_added_renumbered_and_removed()
        {
            using (var c = GuiClient.LoggedIn(f))
            {
                c.Send(ClientServerProtocol.NewTypeRadioAdded(20));
                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeRadioAdded));
                Assert.NotNull(f.Radio(20));

                c.Send(ClientServerProtocol.NewTypeRadioIDChanged(20, 21));
                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeRadioIDChanged));
                Assert.Null(f.Radio(20));
                Assert.NotNull(f.Radio(21));

                c.Send(ClientServerProtocol.NewTypeRadioRemoved(21, "NULL", ""));
                Assert.Equal("NULL", ClientServerProtocol.GetAccountFromTypeRadioRemoveMessage(c.WaitFor(ClientServerProtocol.TypeRadioRemoved)));
                Assert.Null(f.Radio(21));
            }
        }

        [Fact]
        public void Users_sent_by_a_client_replace_the_list_and_reach_the_others()
        {
            using (var c1 = GuiClient.LoggedIn(f))
            using (var c2 = GuiClient.LoggedIn(f))
            {
                // The list keeps the fixture's own account, so later LoggedIn calls in the shared
                // fixture can still log in.
                var users = new List<Common.Mesh.UserAccount>
                {
                    new Common.Mesh.UserAccount(ServerClientFixture.User, ServerClientFixture.Password, 0),
                    new Common.Mesh.UserAccount("novo", "c4ca4238a0b923820dcc509a6f75849b", 1)
                };
                c1.Send(ClientServerProtocol.NewUsersMessage(users));

                var received = (List<Common.Mesh.UserAccount>)Payload(c2.WaitFor(ClientServerProtocol.TypeUsers));
                Assert.Contains(received, u => u.Name == "novo");
                Assert.Contains(f.ComSC.users, u => u.Name == "novo");
            }
        }

        /// <summary>
        /// The old interval is kept and set back afterwards because the master is shared; 1500 must
        /// come back in the echo and be set on the master.
        /// </summary>
        [Fact]
        public void Inter_message_interval_is_applied_and_rebroadcast()
        {
            var master = f.Mesh.MasterRadios.First();
            int before = master.InterMessageInterval;
            using (var c = GuiClient.LoggedIn(f))
            {
                c.Send(ClientServerProtocol.NewTypeMasterInterMessageInterval(1500));

                var msg = c.WaitFor(ClientServerProtocol.TypeMasterInterMessageInterval);
                Assert.Equal(1500, ClientServerProtocol.GetInterMessageIntervalTypeMessage(msg));
                Assert.Equal(1500, master.InterMessageInterval);
            }
            master.InterMessageInterval = before;
        }

        /// <summary>
        /// The setup string is echoed verbatim, and ControllerSettings must then read 60000 as the
        /// interval, with RSSI, diagnostic and enabled on and noise off. Disabling afterwards
        /// echoes the same string with only the enable field, the one before the time ranges, set
        /// to 0.
        /// </summary>
        [Fact]
        public void Automation_setup_and_disable_are_kept_in_the_settings_and_pushed()
        {
            using (var c = GuiClient.LoggedIn(f))
            {
                c.Send(ClientServerProtocol.ActionAutomationSetup("60000;1;0;1;0;1;06:00-12:00,12:01-23:59"));
                var msg = c.WaitFor(ClientServerProtocol.TypeSetupAutomation);
                Assert.Equal("60000;1;0;1;0;1;06:00-12:00,12:01-23:59", Encoding.ASCII.GetString(ClientServerProtocol.GetPayloadFromMessage(msg)));
                var cs = Utils.systemSettings.ControllerSettings;
                Assert.Equal(60000, cs.AutomInterMessageInterval);
                Assert.True(cs.AutomRSSI && cs.AutomDiagnostic && cs.AutomEnabled && !cs.AutomNoise);

                c.Send(ClientServerProtocol.NewAutomationEnableMessage(false));
                Assert.EndsWith(";0;06:00-12:00,12:01-23:59", Encoding.ASCII.GetString(ClientServerProtocol.GetPayloadFromMessage(c.WaitFor(ClientServerProtocol.TypeSetupAutomation))));
                Assert.False(cs.AutomEnabled);
            }
        }

        /// <summary>
        /// The expected result depends on the clock. When now falls inside an ExceptionList range,
        /// no RSSI reply from radio 1 may arrive within the 5 s wait; otherwise one must. At
        /// 12:00:30, for example, neither 06:00-12:00 nor 12:01-23:59 contains now, so a poll is
        /// expected.
        /// </summary>
        [Fact]
        public void Automation_tick_polls_a_radio_outside_the_excluded_hours_only()
        {
            var cs = Utils.systemSettings.ControllerSettings;
            cs.AutomRSSI = true;
            cs.AutomNoise = cs.AutomDiagnostic = cs.AutomRemoteRead = false;
            cs.AutomEnabled = true;
            // the exception list is fixed ("06:00-12:00,12:01-23:59"), so the time of the run decides
            var now = DateTime.Now.TimeOfDay;
            // Parses each "start-end" pair into two TimeSpans and checks now against them
            // inclusively.
            bool excluded = cs.ExceptionList.Split(',').Select(x => x.Split('-').Select(TimeSpan.Parse).ToArray()).Any(x => now >= x[0] && now <= x[1]);
            using (var c = GuiClient.LoggedIn(f))
            {
                // from the first radio in ID order: radio 1, which the stand-in answers
                typeof(CommunicationEngineServerClient).GetField("automationStep", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f.ComSC, 0);
                typeof(CommunicationEngineServerClient).GetMethod("automationTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f.ComSC, new object[] { null, EventArgs.Empty });

                var answer = c.WaitFor(m => !ClientServerProtocol.IsClientServerMessage(m) && m[0] == 1 && m[1] == 0 && m[2] == LorrevioProtocol.RSSI.body[0]);
                Assert.Equal(excluded, answer == null);
            }
            cs.AutomEnabled = false;
        }

        /// <summary>
        /// Needs no login: a bare connection gets the server time, version and pong. The time is
        /// parsed in the server's format and must lie within 5 s of the test's clock.
        /// </summary>
        [Fact]
        public void Server_time_version_and_ping_are_answered()
        {
            using (var c = new GuiClient(f.Port))
            {
                c.Send(ClientServerProtocol.NewGetServerTimeInfo());
                var time = Encoding.ASCII.GetString(ClientServerProtocol.GetPayloadFromMessage(c.WaitFor(ClientServerProtocol.TypeServerTimeInfo)));
                Assert.True(Math.Abs((DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss,fff", null) - DateTime.Now).TotalSeconds) < 5);

                c.Send(ClientServerProtocol.NewNMServerVersionInfo());
                Assert.Equal(NMServerInfoAssembly.getNMServerVersion(), Payload(c.WaitFor(ClientServerProtocol.TypeInfoNMServerVersion)));

                c.Send(ClientServerProtocol.NewClientPing());
                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeServerPong));
            }
        }

        /// <summary>
        /// Calls the ComSC push methods directly; the controller push carries "Master" as its
        /// payload, and the last-save time arrives formatted as yyyy-MM-dd HH:mm:ss,fff.
        /// </summary>
        [Fact]
        public void Status_pushes_reach_logged_in_clients()
        {
            using (var c = GuiClient.LoggedIn(f))
            {
                f.ComSC.UpdateClientsControllerConnection(null, null);
                f.ComSC.UpdateClientsCloudConnection(null, null);
                f.ComSC.UpdateClientsLastDBSave(new DateTime(2024, 5, 6, 7, 8, 9));

                Assert.Equal("Master", Encoding.ASCII.GetString(ClientServerProtocol.GetPayloadFromMessage(c.WaitFor(ClientServerProtocol.TypeInfoControllerOnline))));
                Assert.NotNull(c.WaitFor(ClientServerProtocol.TypeInfoCloudOffline));
                Assert.Equal("2024-05-06 07:08:09,000", Encoding.ASCII.GetString(ClientServerProtocol.GetPayloadFromMessage(c.WaitFor(ClientServerProtocol.TypeInfoDBLastSave))));
            }
        }
    }
}
