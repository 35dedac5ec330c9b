// Stands in for the cloud service that NMServer's ConnectionCloud joins, and for its sign-in endpoint.
// One TcpListener on 127.0.0.1 serves both (Mono 6.8's HttpListener does not upgrade to WebSockets):
//   POST /token {"email","password",...}  -> {"idToken": ...} (400 INVALID_PASSWORD for other credentials)
//   GET /AppCentral?netmanager=<mac>&id_token=<token>, upgraded to a WebSocket (RFC 6455): "auth_ok" for
//   a token it handed out, then the commands it is given; each message received (respNM, eventNM) is
//   printed and kept for WaitFor.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace CloudService
{
    public class CloudServer : IDisposable
    {
        private const string WebSocketGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";

        public int Port { get; }
        /// <summary>The sign-in's account; null accepts any.</summary>
        public string Email { get; set; }
        public string Password { get; set; }
        public bool Verbose { get; set; }
        /// <summary>MAC of the connected NetManager (its netmanager= query), null when none is connected.</summary>
        public string NetManager { get; private set; }

        private readonly TcpListener listener;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly List<string> received = new List<string>();
        private readonly object sendLock = new object();
        private Stream client;

        public CloudServer(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "CloudAccept" }.Start();
        }

        public string Url => "ws://127.0.0.1:" + Port + "/AppCentral";
        public string TokenUrl => "http://127.0.0.1:" + Port + "/token";

        public bool WaitConnected(int timeoutMs)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (NetManager == null && DateTime.Now < end)
                Thread.Sleep(50);
            return NetManager != null;
        }

        /// <summary>Sends one command (a JSON text) to the connected NetManager.</summary>
        public bool Send(string command)
        {
            lock (sendLock)
            {
                if (client == null)
                    return false;
                try
                {
                    WriteFrame(client, 0x1, Encoding.UTF8.GetBytes(command));
                    if (Verbose)
                        Console.WriteLine("-> " + command);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }

        /// <summary>Takes the first message received whose JSON matches (waiting up to timeoutMs); null if none came.</summary>
        public JObject WaitFor(Func<JObject, bool> match, int timeoutMs)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (received)
            {
                while (true)
                {
                    foreach (var text in received)
                    {
                        JObject json;
                        try { json = JObject.Parse(text); } catch (Exception) { continue; }
                        if (match(json))
                        {
                            received.Remove(text);
                            return json;
                        }
                    }
                    var left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                        return null;
                    Monitor.Wait(received, left);
                }
            }
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(tcp)) { IsBackground = true, Name = "CloudClient" }.Start();
            }
        }

        private void Serve(TcpClient tcp)
        {
            var stream = tcp.GetStream();
            try
            {
                string[] head = ReadHead(stream);
                string[] request = head[0].Split(' ');
                var headers = head.Skip(1).Select(h => h.Split(new[] { ':' }, 2)).Where(h => h.Length == 2)
                    .ToDictionary(h => h[0].Trim().ToLowerInvariant(), h => h[1].Trim());
                string path = request[1].Split('?')[0];
                var query = request[1].Contains("?") ? request[1].Substring(request[1].IndexOf('?') + 1).Split('&')
                    .Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "") : new Dictionary<string, string>();

                if (request[0] == "POST" && path == "/token")
                    SignIn(stream, headers);
                else if (path == "/AppCentral" && headers.ContainsKey("sec-websocket-key"))
                    WebSocket(stream, headers["sec-websocket-key"], query);
                else
                    Answer(stream, "404 Not Found", "{\"error\":{\"code\":404,\"message\":\"NOT_FOUND\"}}");
            }
            catch (Exception e)
            {
                if (Verbose)
                    Console.WriteLine("cloud: connection ended: " + e.Message);
            }
            finally
            {
                tcp.Close();
            }
        }

        private void SignIn(Stream stream, Dictionary<string, string> headers)
        {
            int length = headers.TryGetValue("content-length", out string l) ? int.Parse(l) : 0;
            var body = JObject.Parse(Encoding.UTF8.GetString(ReadExactly(stream, length)));
            string email = (string)body["email"];
            if ((Email != null && email != Email) || (Password != null && (string)body["password"] != Password))
            {
                Console.WriteLine("sign-in refused: " + email);
                Answer(stream, "400 Bad Request", "{\"error\":{\"code\":400,\"message\":\"INVALID_PASSWORD\"}}");
                return;
            }
            string token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            lock (tokens)
                tokens.Add(token);
            Console.WriteLine("sign-in: " + email);
            Answer(stream, "200 OK", new JObject { ["idToken"] = token }.ToString());
        }

        private void WebSocket(Stream stream, string key, Dictionary<string, string> query)
        {
            string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + WebSocketGuid)));
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(head, 0, head.Length);

            query.TryGetValue("id_token", out string token);
            query.TryGetValue("netmanager", out string mac);
            bool known;
            lock (tokens)
                known = token != null && tokens.Contains(token);
            if (!known)
            {
                Console.WriteLine("NetManager " + mac + " refused: unknown id_token");
                WriteFrame(stream, 0x1, Encoding.UTF8.GetBytes("auth_error"));
                WriteFrame(stream, 0x8, new byte[] { 0x03, 0xE8 });
                return;
            }
            lock (sendLock)
            {
                client = stream;
                WriteFrame(stream, 0x1, Encoding.UTF8.GetBytes("auth_ok"));
            }
            NetManager = mac;
            Console.WriteLine("NetManager " + mac + " connected");
            try
            {
                ReadMessages(stream);
            }
            finally
            {
                lock (sendLock)
                {
                    if (client == stream)
                    {
                        client = null;
                        NetManager = null;
                    }
                }
                Console.WriteLine("NetManager " + mac + " disconnected");
            }
        }

        // Client frames are masked; text messages may come in fragments (continuation frames).
        private void ReadMessages(Stream stream)
        {
            var message = new List<byte>();
            while (true)
            {
                byte[] b = ReadExactly(stream, 2);
                int opcode = b[0] & 0x0F;
                bool fin = (b[0] & 0x80) != 0;
                long length = b[1] & 0x7F;
                if (length == 126)
                {
                    byte[] l = ReadExactly(stream, 2);
                    length = (l[0] << 8) | l[1];
                }
                else if (length == 127)
                {
                    byte[] l = ReadExactly(stream, 8);
                    length = 0;
                    for (int i = 0; i < 8; i++)
                        length = (length << 8) | l[i];
                }
                byte[] mask = (b[1] & 0x80) != 0 ? ReadExactly(stream, 4) : new byte[4];
                byte[] payload = ReadExactly(stream, (int)length);
                for (int i = 0; i < payload.Length; i++)
                    payload[i] ^= mask[i % 4];

                if (opcode == 0x8)
                {
                    lock (sendLock)
                        WriteFrame(stream, 0x8, payload.Take(2).ToArray());
                    return;
                }
                if (opcode == 0x9)
                {
                    lock (sendLock)
                        WriteFrame(stream, 0xA, payload);
                    continue;
                }
                if (opcode != 0x0 && opcode != 0x1 && opcode != 0x2)
                    continue;
                message.AddRange(payload);
                if (!fin)
                    continue;
                string text = Encoding.UTF8.GetString(message.ToArray());
                message.Clear();
                Console.WriteLine("<- " + text);
                lock (received)
                {
                    received.Add(text);
                    Monitor.PulseAll(received);
                }
            }
        }

        private static void WriteFrame(Stream stream, int opcode, byte[] payload)
        {
            var frame = new List<byte> { (byte)(0x80 | opcode) };
            if (payload.Length < 126)
                frame.Add((byte)payload.Length);
            else if (payload.Length < 65536)
                frame.AddRange(new byte[] { 126, (byte)(payload.Length >> 8), (byte)payload.Length });
            else
            {
                frame.Add(127);
                for (int i = 7; i >= 0; i--)
                    frame.Add((byte)((long)payload.Length >> (8 * i)));
            }
            frame.AddRange(payload);
            stream.Write(frame.ToArray(), 0, frame.Count);
            stream.Flush();
        }

        private static void Answer(Stream stream, string status, string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/json; charset=UTF-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }

        // The request line and headers, read byte by byte up to the empty line.
        private static string[] ReadHead(Stream stream)
        {
            var head = new List<byte>();
            while (head.Count < 4 || head[head.Count - 4] != '\r' || head[head.Count - 3] != '\n' || head[head.Count - 2] != '\r' || head[head.Count - 1] != '\n')
            {
                int b = stream.ReadByte();
                if (b < 0)
                    throw new IOException("closed before the request head ended");
                head.Add((byte)b);
            }
            return Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] data = new byte[count];
            int at = 0;
            while (at < count)
            {
                int read = stream.Read(data, at, count - at);
                if (read <= 0)
                    throw new IOException("connection closed");
                at += read;
            }
            return data;
        }

        public void Dispose()
        {
            listener.Stop();
            lock (sendLock)
                client?.Close();
        }
    }
}
