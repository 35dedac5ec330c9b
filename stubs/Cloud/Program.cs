// Stands in for the cloud service and its sign-in endpoint (see CloudServer): the command line.
// mono Cloud.exe [--port 3300] [--email E --password P] [--commands FILE]
// Once a NetManager is connected, sends each line of FILE, then each line typed on stdin (one JSON
// command a line, e.g. {"cmd":"get_zonas","radioId":5,"password":"1234","central":"CWR-32"}),
// and prints every message it receives.
using System;
using System.IO;
using System.Threading;

namespace CloudService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 3300;
            string email = null, password = null, commands = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--email") email = args[i + 1];
                else if (args[i] == "--password") password = args[i + 1];
                else if (args[i] == "--commands") commands = args[i + 1];
            }

            var cloud = new CloudServer(port) { Email = email, Password = password, Verbose = true };
            Console.WriteLine("Cloud stand-in: " + cloud.Url + ", sign-in " + cloud.TokenUrl);

            if (commands != null)
            {
                while (!cloud.WaitConnected(1000)) { }
                foreach (var line in File.ReadAllLines(commands))
                    if (line.Trim().Length > 0)
                        cloud.Send(line.Trim());
            }

            string input;
            while ((input = Console.ReadLine()) != null)
            {
                if (input.Trim().Length == 0)
                    continue;
                if (!cloud.WaitConnected(0))
                    Console.WriteLine("no NetManager connected");
                else
                    cloud.Send(input.Trim());
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
