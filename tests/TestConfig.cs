using Common;
using Common.DBSupport;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Common.DB;

// The tests share the process's one NHibernate configuration and the static Utils settings.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace NetManager.Tests
{
    /// <summary>
    /// NMServer's own config file (NMServer.exe.config, beside the tests) copied into a new temp
    /// folder, with its Windows folder pointed there, as the README's run does.
    /// </summary>
    public static class TestConfig
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "nmtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string Write(string folder, int controllerPort = 4001, int serverPort = 8080)
        {
            var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NMServer.exe.config");
            var text = File.ReadAllText(source)
                .Replace(@"C:\Lorrevio\Net Manager\", folder + Path.DirectorySeparatorChar)
                .Replace("Port=\"4001\"", "Port=\"" + controllerPort + "\"")
                .Replace("<ServerSettings Port=\"8080\"", "<ServerSettings Port=\"" + serverPort + "\"");
            var path = Path.Combine(folder, "NMServer.exe.config");
            File.WriteAllText(path, text);
            return path;
        }

        private static readonly Lazy<string> database = new Lazy<string>(() =>
        {
            // NHibernate's settings of NMServer's config file, given in code as the program's own
            // config file gives them to dbSupport (the tests' host has another config file).
            var folder = NewFolder();
            var hibernate = XDocument.Load(Write(folder)).Root.Elements().First(e => e.Name.LocalName == "hibernate-configuration");
            var configured = new SessionConfiguration("").Configure(XmlReader.Create(new StringReader(hibernate.ToString())));
            foreach (var property in configured.Properties)
                PersistenceConfigurationContext.Data.SetProperty(property.Key, property.Value);
            PersistenceConfigurationContext.Data.AddAssembly(typeof(Persistence).Assembly);
            return Path.Combine(folder, "netmanager.db");
        });

        /// <summary>The process's database file (NMServer's NHibernate settings); missing until dbSupport creates it.</summary>
        public static string Database => database.Value;

        /// <summary>Registers the AutoMapper maps as the programs do, once per process at a time.</summary>
        public static void RegisterMappings()
        {
            AutoMapper.Mapper.Reset();
            Common.MappingsDTO.AutoMapperConfig.RegisterMappings();
        }

        /// <summary>Polls the condition until it holds (true) or the time is up (false).</summary>
        public static bool WaitUntil(Func<bool> condition, int seconds = 10)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(20))
                if (DateTime.Now > until)
                    return false;
            return true;
        }

        /// <summary>
        /// The server's master link as NMServer joins it (UtilsServer.com), started to the device stand-in
        /// and returned once the radios it announces (1-3) are in the network.
        /// </summary>
        public static Common.Communication.CommunicationEngine ConnectToDevice(MasterRadioDevice.MasterRadioServer device, out Common.MeshDB.MeshNetwork mesh)
        {
            Utils.systemSettings = SystemConfigSection.Open(Path.Combine(Path.GetTempPath(), "nmtest-" + Guid.NewGuid() + ".config"), true);
            device.Start();
            mesh = new Common.MeshDB.MeshNetwork();
            mesh.AddMasterRadio(0, "Master", "127.0.0.1:" + device.Port);
            var master = mesh.MasterRadios.First();
            master.InterMessageInterval = 20;
            var com = new Common.Communication.CommunicationEngine(mesh);
            UtilsServer.com = com;
            com.Connect(master);
            Xunit.Assert.True(WaitUntil(() => { lock (Utils._locker) return master.Radios.Count == 3; }));
            return com;
        }

        public static SystemConfigSection Open(string folder, int controllerPort = 4001, int serverPort = 8080)
        {
            var settings = SystemConfigSection.Open(Write(folder, controllerPort, serverPort), true);
            var configured = Database;
            Utils.systemSettings = settings;
            return settings;
        }
    }
}
