/*
 * Checks shared parts of the Common library without any network link: frame building and CRC
 * checking, reading and saving the config section, the radio status rules, the panel zone decoding
 * of both codecs (CodecSrv and Codec), and the mapping between the models through the DTO. The
 * server model (Common.MeshDB) and the client model (Common.Mesh) are built the same way and fed
 * the same input, so each pair of assertions checks that both give the same result. Tests that
 * touch configuration first open a fresh folder through TestConfig.
 */
using AutoMapper;
using Common;
using Common.Communication;
using System;
using System.Linq;
using Xunit;

namespace NetManager.Tests
{
    public class CommonTests
    {
        [Fact]
        public void CreatedMessagePassesItsCrcCheckAndACorruptedOneFails()
        {
            // createMessage puts the 16-bit id first, low byte then high (0x0105 gives 0x05,
            // 0x01), then the packet body; it is given a copy of the shared template packet.
            var frame = LorrevioMessage.createMessage(0x0105, LorrevioProtocol.RSSI.Clone());
            Assert.Equal(0x05, frame[0]);
            Assert.Equal(0x01, frame[1]);
            Assert.Equal(LorrevioProtocol.RSSI.body[0], frame[2]);
            Assert.True(LorrevioMessage.checkCRC(ref frame, 0));

            var pgm = LorrevioMessage.createMessage(7, LorrevioProtocol.HavePGM.Clone());
            Assert.True(LorrevioMessage.checkCRC(ref pgm, 0x81C3));

            // Flipping every bit of one byte after the header must make the same check fail.
            frame[3] ^= 0xFF;
            Assert.False(LorrevioMessage.checkCRC(ref frame, 0));
        }

        [Fact]
        public void ConfigFileSettingsAreRead()
        {
            var folder = TestConfig.NewFolder();
            // Opens a config file with controller port 4123 and server port 8123 in the new
            // folder; the other asserted values are what the section reads back from it.
            var settings = TestConfig.Open(folder, 4123, 8123);

            Assert.Equal("127.0.0.1", settings.ControllerSettings.Address);
            Assert.Equal("4123", settings.ControllerSettings.Port);
            Assert.Equal("8123", settings.ServerSettings.Port);
            Assert.False(settings.NetManagerCloudSettings.ConnectCloud);
            Assert.Equal(10, settings.AutomaticBackup.KeepLastFiles);
            Assert.StartsWith(folder, settings.LogFileSettingsSrv.LogFileNameApp);

            // saved into a config file that has no section yet
            var empty = System.IO.Path.Combine(folder, "empty.config");
            System.IO.File.WriteAllText(empty, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration></configuration>");
            // Save must add the section to a file that has none; reopening the file shows the
            // controller port survived.
            settings.Save(empty);
            Assert.Equal("4123", SystemConfigSection.Open(empty, true).ControllerSettings.Port);

            // a character typed amid the masked cloud password goes where it was typed
            var cloud = new SystemConfigSection().NetManagerCloudSettings;
            cloud.SenhaCloud = "abcdef";
            // The setter gets the masked text: each mark keeps the stored character at its place
            // and another character is inserted, so abcdef with x typed after the third mark reads
            // back through SenhaCloudCrypto as abcxdef.
            cloud.SenhaCloud = "●●●x●●●";
            Assert.Equal("abcxdef", UtilsServer.DecryptPlainText(cloud.SenhaCloudCrypto));
        }

        [Fact]
        public void RadioStatusRulesOfBothModels()
        {
            TestConfig.Open(TestConfig.NewFolder());
            var server = new Common.MeshDB.MeshNetwork();
            server.AddMasterRadio(0, "Master", "127.0.0.1:4001");
            var serverMaster = server.MasterRadios.First();
            Assert.Equal(0, serverMaster.lastVersion);   // no radio yet
            serverMaster.AddRadio(1, "Radio 1");
            var serverRadio = serverMaster.Radios.Single();
            var client = new Common.Mesh.MeshNetwork();
            client.AddMasterRadio(0, "Master", "127.0.0.1:4001");
            var clientMaster = client.MasterRadios.First();
            Assert.Equal(0, clientMaster.lastRevision);
            clientMaster.AddRadio(1, "Radio 1");
            var clientRadio = clientMaster.Radios.Single();

            // firmware 7.1 is newer than the v13 minimum 6.4; 6.3 is not
            serverRadio.VersionHW = clientRadio.VersionHW = HWVersions.v13;
            serverRadio.VersionFW = clientRadio.VersionFW = 7;
            serverRadio.RevisionFW = clientRadio.RevisionFW = 1;
            Assert.Equal(Common.Properties.Resources.LabelFirmwareStatusOK, serverRadio.FirmwareStatusString);
            Assert.Equal(Common.Properties.Resources.LabelFirmwareStatusOK, clientRadio.FirmwareStatusString);
            serverRadio.VersionFW = clientRadio.VersionFW = 6;
            serverRadio.RevisionFW = clientRadio.RevisionFW = 3;
            Assert.Equal(Common.Properties.Resources.LabelFirmwareStatusUpdate, serverRadio.FirmwareStatusString);
            Assert.Equal(Common.Properties.Resources.LabelFirmwareStatusUpdate, clientRadio.FirmwareStatusString);

            // an event just received is recent communication; one from two periodic tests ago is not
            serverRadio.LastEventReceivedTime = clientRadio.LastEventReceivedTime = DateTime.Now;
            Assert.True(serverMaster.isAnyRecentCommunication(1));
            Assert.True(clientMaster.isAnyRecentCommunication(1));
            // Two periodic test periods plus ten minutes back falls outside the window
            // isAnyRecentCommunication checks, so the server master now reports none.
            serverRadio.LastEventReceivedTime = DateTime.Now.AddMinutes(-2 * (serverMaster.PeriodicTest + 5));
            Assert.False(serverMaster.isAnyRecentCommunication(1));

            // a radio with no signal list reads as having no RSSI
            clientRadio.RSSI = null;
            Assert.Equal(2, clientRadio.RSSIStatusColor);
        }

        [Fact]
        public void JflZoneReplyOfA99ZonePanelIsDecodedByBothCodecs()
        {
            TestConfig.Open(TestConfig.NewFolder());
            // Builds a JFL reply: the JFL packet id at index 2, a length at index 4 equal to data
            // length + 2, the command at 5, then the data and three zero bytes. The first trailing
            // byte becomes 0xFF minus the XOR of the f[4] bytes from index 4 (length, command and
            // data), and Seal finishes the frame; for the model frame the data has 6 bytes, so
            // f[4] is 8.
            byte[] Frame(byte command, params byte[] data)
            {
                var f = new byte[] { 2, 0, LorrevioProtocol.JFL.body[0], 0, (byte)(data.Length + 2), command }.Concat(data).Concat(new byte[3]).ToArray();
                f[f.Length - 3] = (byte)(0xFF - f.Skip(4).Take(f[4]).Aggregate(0, (x, b) => x ^ b));
                return MasterRadioDevice.Responder.Seal(f);
            }
            // The 0xCA model reply carries the 99 that makes the later status reply read as a
            // 99-zone panel.
            var model = Frame(0xCA, 0xC2, 0, 0, 8, 99, 0);
            // One bit per zone, zone 1 in bit 0 of byte 0; zone 99 is index 98 = 12 × 8 + 2, so
            // bit 2 (0x04) of byte 12, and 14 bytes cover 112 zones.
            var zones = new byte[14];
            zones[0] = 0x01;    // zone 1 triggered
            zones[12] = 0x04;   // zone 99 triggered
            var status = Frame(0xC5, zones);
            string decoded = "", package = "";
            uint remoteRead = 0, newRadio = 0;
            byte[] response = null;

            var server = new Common.MeshDB.MeshNetwork();
            server.AddMasterRadio(0, "Master", "127.0.0.1:4001");
            server.MasterRadios.First().AddRadio(2, "Radio 2");
            var codecSrv = new CodecSrv();
            // The model reply goes first; the status reply then returns 2, the radio id in its
            // first two bytes, and zone 2 stays Closed because bit 1 of byte 0 is clear.
            codecSrv.handleMessage(model, server.MasterRadios.First(), ref decoded, ref package, ref remoteRead, ref newRadio, ref response);
            Assert.Equal(2, codecSrv.handleMessage(status, server.MasterRadios.First(), ref decoded, ref package, ref remoteRead, ref newRadio, ref response));
            var serverZones = server.MasterRadios.First().Radios.Single().JFLCentral.Zones;
            Assert.Equal(new[] { Common.MeshDB.ZoneStatus.ClosedTriggered, Common.MeshDB.ZoneStatus.Closed, Common.MeshDB.ZoneStatus.ClosedTriggered },
                new[] { serverZones[0].Status, serverZones[1].Status, serverZones[98].Status });

            // The client codec gets the same two frames and must give the same statuses in its own
            // enum.
            var client = new Common.Mesh.MeshNetwork();
            client.AddMasterRadio(0, "Master", "127.0.0.1:4001");
            client.MasterRadios.First().AddRadio(2, "Radio 2");
            var codec = new Codec();
            codec.handleMessage(model, client.MasterRadios.First(), ref decoded, ref package, ref remoteRead, ref newRadio, ref response);
            Assert.Equal(2, codec.handleMessage(status, client.MasterRadios.First(), ref decoded, ref package, ref remoteRead, ref newRadio, ref response));
            var clientZones = client.MasterRadios.First().Radios.Single().JFLCentral.Zones;
            Assert.Equal(new[] { Common.Mesh.ZoneStatus.ClosedTriggered, Common.Mesh.ZoneStatus.Closed, Common.Mesh.ZoneStatus.ClosedTriggered },
                new[] { clientZones[0].Status, clientZones[1].Status, clientZones[98].Status });
        }

        [Fact]
        public void ServerNetworkMapsToTheClientModelAndBack()
        {
            TestConfig.Open(TestConfig.NewFolder());
            // RegisterMappings sets up the AutoMapper maps used here in both directions;
            // Mapper.Map has no map without it.
            TestConfig.RegisterMappings();

            var mesh = new Common.MeshDB.MeshNetwork();
            mesh.AddMasterRadio(0, "Master", "127.0.0.1:4001");
            var master = mesh.MasterRadios.First();
            master.AddRadio(5, "Radio 5");

            var dto = Mapper.Map<Common.MeshDB.MeshNetwork, Common.MeshDTO.MeshNetworkDTO>(mesh);
            var client = Mapper.Map<Common.MeshDTO.MeshNetworkDTO, Common.Mesh.MeshNetwork>(dto);
            var clientMaster = client.MasterRadios.First();
            var clientRadio = clientMaster.Radios.Single();
            Assert.Equal("Radio 5", clientRadio.Name);
            Assert.Equal(5u, clientRadio.RadioID);
            // The client radio must point at the very master object that holds it, not at a copy.
            Assert.Same(clientMaster, clientRadio.MasterRd);

            // Mapping the client model back must keep the radio's name.
            var back = Mapper.Map<Common.Mesh.MeshNetwork, Common.MeshDB.MeshNetwork>(client);
            Assert.Equal("Radio 5", back.MasterRadios.First().Radios.Single().Name);
        }
    }
}
