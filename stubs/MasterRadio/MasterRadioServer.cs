// Stands in for the master radio device (the controller of the mesh): a TCP server on 127.0.0.1 that
// takes the server's connection, announces its radios with E881 Contact-ID events, and answers each
// frame through Responder. Run: mono MasterRadio.exe [--port 4001]; tests start it in-process.
using Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MasterRadioDevice
{
    public class MasterRadioServer : IDisposable
    {
        // Frame size (body + ID + CRC) of each request code, from the shared PacketType table.
        private static readonly ILookup<byte, int> Sizes = typeof(LorrevioProtocol).GetFields()
            .Select(f => f.GetValue(null)).OfType<PacketType>().ToLookup(p => p.body[0], p => p.body.Length + 4);
        // Pause after each frame sent, so that a binary frame arrives alone (the server's splitter
        // takes the rest of a buffer as one binary frame).
        private const int Pause = 30;

        public DeviceState State { get; } = DeviceState.Default();
        public bool Verbose { get; set; }
        private readonly Responder responder;
        private readonly TcpListener listener;
        private readonly object sendLock = new object();
        private NetworkStream current;

        public MasterRadioServer(int port)
        {
            responder = new Responder(State);
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "MasterRadioAccept" }.Start();
        }

        /// <summary>Sends a frame (e.g. an event) to the connected server; false when none is connected.</summary>
        public bool Send(byte[] frame)
        {
            var s = current;
            return s != null && Write(s, frame);
        }

        public void Dispose()
        {
            listener.Stop();
            current?.Close();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Serve(client);
            }
        }

        // One connection at a time: announce, then answer until the server closes it.
        private void Serve(TcpClient client)
        {
            client.NoDelay = true;
            var stream = client.GetStream();
            current = stream;
            Log("connected");
            List<byte[]> announcements;
            lock (State)
                announcements = State.Mute ? new List<byte[]>() : State.Radios.Select(u => Responder.Event(u, "E881")).ToList();
            foreach (var e in announcements)
                Write(stream, e);

            var pending = new List<byte>();
            var buffer = new byte[1024];
            try
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(buffer.Take(read));
                    int n;
                    while ((n = FrameLength(pending)) > 0)
                    {
                        byte[] frame = pending.Take(n).ToArray();
                        pending.RemoveRange(0, n);
                        Log("<- " + BitConverter.ToString(frame));
                        foreach (var reply in responder.Answer(frame))
                            Write(stream, reply);
                    }
                    if (pending.Count > 512)
                        pending.Clear();   // garbage
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            current = null;
            client.Close();
            Log("disconnected");
        }

        // The controller request is 8 bytes; a radio frame is as long as its code's body + 4 where the
        // CRC matches there, else (resized bodies) the shortest prefix whose CRC matches; 0: incomplete.
        private static int FrameLength(List<byte> pending)
        {
            if (pending.Count >= 2 && pending[0] == 0xFA && pending[1] == 0xFF)
                return pending.Count >= 8 ? 8 : 0;
            if (pending.Count < 5)
                return 0;
            byte[] b = pending.ToArray();
            uint seed = LorrevioProtocol.IsPGMCommand(b[2]) ? LorrevioMessage.PGMSeed : LorrevioMessage.DefaultSeed;
            var known = Sizes[b[2]].OrderBy(x => x).ToList();
            foreach (int n in known.Where(x => x <= b.Length).Concat(known.Any(x => x > b.Length) ? new int[0] : Enumerable.Range(5, b.Length - 4)))
            {
                byte[] frame = b.Take(n).ToArray();
                if (LorrevioMessage.checkCRC(ref frame, seed))
                    return n;
            }
            return 0;
        }

        private bool Write(NetworkStream stream, byte[] frame)
        {
            try
            {
                lock (sendLock)
                {
                    stream.Write(frame, 0, frame.Length);
                    Log("-> " + BitConverter.ToString(frame));
                    Thread.Sleep(Pause);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Log(string text)
        {
            if (Verbose)
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + text);
        }

        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--port");
            int port = at >= 0 && at + 1 < args.Length ? int.Parse(args[at + 1]) : 4001;
            var server = new MasterRadioServer(port) { Verbose = true };
            server.Start();
            Console.WriteLine("Master radio stand-in on 127.0.0.1:" + server.Port + ": master 0, radios "
                + string.Join(", ", server.State.Radios.Select(x => x.ID)) + "; Lorrevio panel behind radio 3, password " + server.State.Find(3).Panel.Password);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
