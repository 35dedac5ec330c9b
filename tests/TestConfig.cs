using Common;
using System;
using System.IO;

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

        public static SystemConfigSection Open(string folder, int controllerPort = 4001, int serverPort = 8080)
        {
            var settings = SystemConfigSection.Open(Write(folder, controllerPort, serverPort), true);
            Utils.systemSettings = settings;
            return settings;
        }
    }
}
