using AutoMapper;
using Common;
using Common.Communication;
using System.Linq;
using Xunit;

namespace NetManager.Tests
{
    public class CommonTests
    {
        [Fact]
        public void CreatedMessagePassesItsCrcCheckAndACorruptedOneFails()
        {
            var frame = LorrevioMessage.createMessage(0x0105, LorrevioProtocol.RSSI.Clone());
            Assert.Equal(0x05, frame[0]);
            Assert.Equal(0x01, frame[1]);
            Assert.Equal(LorrevioProtocol.RSSI.body[0], frame[2]);
            Assert.True(LorrevioMessage.checkCRC(ref frame, 0));

            var pgm = LorrevioMessage.createMessage(7, LorrevioProtocol.HavePGM.Clone());
            Assert.True(LorrevioMessage.checkCRC(ref pgm, 0x81C3));

            frame[3] ^= 0xFF;
            Assert.False(LorrevioMessage.checkCRC(ref frame, 0));
        }

        [Fact]
        public void ConfigFileSettingsAreRead()
        {
            var folder = TestConfig.NewFolder();
            var settings = TestConfig.Open(folder, 4123, 8123);

            Assert.Equal("127.0.0.1", settings.ControllerSettings.Address);
            Assert.Equal("4123", settings.ControllerSettings.Port);
            Assert.Equal("8123", settings.ServerSettings.Port);
            Assert.False(settings.NetManagerCloudSettings.ConnectCloud);
            Assert.Equal(10, settings.AutomaticBackup.KeepLastFiles);
            Assert.StartsWith(folder, settings.LogFileSettingsSrv.LogFileNameApp);
        }

        [Fact]
        public void ServerNetworkMapsToTheClientModelAndBack()
        {
            TestConfig.Open(TestConfig.NewFolder());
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
            Assert.Same(clientMaster, clientRadio.MasterRd);

            var back = Mapper.Map<Common.Mesh.MeshNetwork, Common.MeshDB.MeshNetwork>(client);
            Assert.Equal("Radio 5", back.MasterRadios.First().Radios.Single().Name);
        }
    }
}
