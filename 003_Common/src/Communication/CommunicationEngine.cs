/*
 * Keeps one TCP link to a master radio on two background threads. The constructor starts a sender
 * that writes the queue's head packet and then pauses for the master's interval. Connect opens the
 * socket under connectionLock and starts a receiver tied to that stream. The receiver joins
 * leftover bytes to each read, and HandleBuffer and HandleFrame decode the frames, raise events,
 * queue remote reads and write replies. A failed write or read calls Disconnect, which clears
 * isConnected, the master's flag and the stream; a receiver whose stream is no longer current
 * exits without logging.
 */
using Common.CommunicationEngServerCloud;
using Common.Logs;
using Common.MeshDB;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Common.Communication
{
    /// <summary>
    /// What a frame from the master radio gave: the frame itself, handleMessage's result and texts.
    /// </summary>
    public class ControllerMessageEventArgs : EventArgs
    {
        public byte[] Message { get; set; }
        /// <summary>
        /// A result of -20 goes to ControllerErrorMessageReceived, -2 and above to
        /// ControllerMessageReceived; other results raise no event.
        /// </summary>
        public int Result { get; set; }
        public string DecodedMessage { get; set; }
        public string PackageIn { get; set; }
    }

    /// <summary>
    /// NMServer's link to one master radio over TCP: sends the queued packets paced by the master's
    /// inter-message interval, splits and decodes what the master sends into the network, and
    /// reports each result through its events.
    /// </summary>
    public class CommunicationEngine
    {
        // Controller status request (frame type 1, addressed 0xFFFA); the master answers with a
        // type 2 frame whose byte 4 is 'o' (ok) or an error letter.
        public static readonly byte[] KeepaliveMessage = { 0xFA, 0xFF, 0x00, 0x01, (byte)'k', 0x00, 0x00, 0x00 };

        public event EventHandler<ControllerMessageEventArgs> ControllerMessageReceived;
        public event EventHandler<ControllerMessageEventArgs> ControllerErrorMessageReceived;
        public event EventHandler MessageSentToController;
        public event EventHandler ControllerConnectedDisconnected;

        private readonly MeshNetwork mesh;
        private readonly CodecSrv codec = new CodecSrv();
        /// <summary>
        /// Serializes Connect and Disconnect so isConnected, client and stream change together.
        /// </summary>
        private readonly object connectionLock = new object();
        private TcpClient client;
        private NetworkStream stream;
        /// <summary>
        /// Wakes SendLoop at once after an enqueue or a connect; otherwise the loop polls every
        /// 1000 ms.
        /// </summary>
        private readonly AutoResetEvent queueSignal = new AutoResetEvent(false);

        /// <summary>
        /// SendLoop only peeks here and dequeues after a successful write, so a packet whose write
        /// fails stays at the head and is retried after a reconnect.
        /// </summary>
        public ConcurrentQueue<packet> queue { get; } = new ConcurrentQueue<packet>();
        public MasterRadio master { get; set; }
        public bool isConnected { get; private set; }
        /// <summary>
        /// Set at construction, at each connect attempt and on every received buffer, complete
        /// frame or not.
        /// </summary>
        public DateTime LastPing { get; set; }

        public CommunicationEngine(MeshNetwork mesh)
        {
            this.mesh = mesh;
            LastPing = DateTime.Now;
            // A background thread, so it does not keep the process alive; it loops for the
            // engine's lifetime.
            var sender = new Thread(SendLoop) { IsBackground = true, Name = "MasterSend" };
            sender.Start();
        }

        public static void InitializeCloudConnection(SystemConfigSection systemSettings)
        {
            var cloud = systemSettings.NetManagerCloudSettings;
            // Does nothing unless the cloud is enabled; the URLs are stored before the connection
            // is built, and the stored password is decrypted for it.
            if (!cloud.ConnectCloud)
                return;
            UtilsServer.CloudTokenUrl = cloud.UrlTokenCloud;
            UtilsServer.CloudUrl = cloud.UrlCloud;
            UtilsServer.comCloud = new ConnectionCloud(cloud.EmailCloud, UtilsServer.DecryptPlainText(cloud.SenhaCloudCrypto), cloud.MacControladora);
            UtilsServer.comCloud.StartConnection();
        }

        /// <summary>Connects to the master's endpoint; null reconnects the current master.</summary>
        public void Connect(MasterRadio newMaster)
        {
            if (newMaster != null)
                master = newMaster;
            if (master == null)
                return;

            lock (connectionLock)
            {
                // Repeated calls while connected return here, so a second socket is never opened.
                if (isConnected)
                    return;
                LastPing = DateTime.Now;
                try
                {
                    var endpoint = master.IPEndpoint;
                    client = new TcpClient();
                    client.Connect(endpoint.Host, endpoint.Port);
                    stream = client.GetStream();
                    isConnected = true;
                    master.isConnected = true;
                }
                catch (Exception e)
                {
                    // On failure isConnected stays false and no event is raised.
                    AppEventSource.Log.CommunicationError("Connect " + master.IPEndpoint + " " + e.Message);
                    client?.Close();
                    client = null;
                    return;
                }
                // The receiver captures this stream so that, after a reconnect, an old receiver
                // can tell its stream is stale.
                var receiver = new Thread(() => ReceiveLoop(stream)) { IsBackground = true, Name = "MasterReceive" };
                receiver.Start();
            }
            // The event and the signal are raised outside the lock; the signal lets queued packets
            // go out immediately.
            ControllerConnectedDisconnected?.Invoke(this, EventArgs.Empty);
            queueSignal.Set();
        }

        public void Disconnect(string reason)
        {
            lock (connectionLock)
            {
                // A no-op when already disconnected, so failures from Write and ReceiveLoop
                // together are reported once.
                if (!isConnected)
                    return;
                AppEventSource.Log.CommunicationError("Disconnect " + master?.Name + ": " + reason);
                isConnected = false;
                if (master != null)
                    master.isConnected = false;
                // Closing the client ends the blocked Read in ReceiveLoop, which then finds stream
                // no longer matches and exits quietly.
                client?.Close();
                client = null;
                stream = null;
            }
            ControllerConnectedDisconnected?.Invoke(this, EventArgs.Empty);
        }

        public void sendKeepaliveMessageToController()
        {
            // Written straight to the stream, outside the queue and its pacing.
            if (isConnected)
                Write(KeepaliveMessage);
        }

        public void sendMessage(uint radioId, PacketType packet)
        {
            queue.Enqueue(new packet { RadioID = radioId, Packet = packet, Queued = DateTime.Now });
            queueSignal.Set();
        }

        public void CleanupQueue()
        {
            // Drops every pending packet; the event then lets listeners refresh their queue view.
            while (queue.TryDequeue(out _)) { }
            MessageSentToController?.Invoke(this, EventArgs.Empty);
        }

        private bool Write(byte[] data)
        {
            try
            {
                // Taken as a local because Disconnect may null the field; locking it keeps the
                // sender, keepalive and reply writes from interleaving their bytes.
                var s = stream;
                if (s == null)
                    return false;
                lock (s)
                {
                    s.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any write exception drops the connection.
                Disconnect("write error " + e.Message);
                return false;
            }
        }

        // Sends one queued packet, then waits the master's inter-message interval.
        private void SendLoop()
        {
            while (true)
            {
                if (!isConnected || !queue.TryPeek(out packet next))
                {
                    queueSignal.WaitOne(1000);
                    continue;
                }
                if (Write(codec.createMessage(next.RadioID, next.Packet)))
                {
                    queue.TryDequeue(out _);
                    MessageSentToController?.Invoke(this, EventArgs.Empty);
                }
                // With no master the default of 5000 ms applies; the floor of 10 ms means an
                // interval of 0 still sleeps 10 ms. The pause follows every attempt, failed or
                // not.
                int interval = master?.InterMessageInterval ?? Definitions.defaultInterMessageInterval;
                Thread.Sleep(Math.Max(interval, 10));
            }
        }

        private void ReceiveLoop(NetworkStream s)
        {
            var buffer = new byte[4096];
            // Holds the bytes of a frame still incomplete after the last read.
            byte[] pending = new byte[0];
            try
            {
                while (true)
                {
                    int read = s.Read(buffer, 0, buffer.Length);
                    // A return of 0 means the controller closed the connection.
                    if (read <= 0)
                        break;
                    // For example, 3 pending bytes plus a 100-byte read give 103 bytes to split.
                    var data = pending.Concat(buffer.Take(read)).ToArray();
                    pending = HandleBuffer(data);
                }
            }
            catch (Exception e)
            {
                // Only the receiver of the current stream logs and disconnects.
                if (stream == s)
                    AppEventSource.Log.CommunicationError("Receive " + e.Message);
            }
            if (stream == s)
                Disconnect("connection closed by the controller");
        }

        /// <summary>
        /// Splits a received buffer into frames, decodes each into the network and raises the
        /// events; returns the bytes of an incomplete last frame, to be completed by the next read.
        /// </summary>
        public byte[] HandleBuffer(byte[] data)
        {
            LastPing = DateTime.Now;
            var frames = codec.messageBreaker(data);
            int used = 0;
            foreach (var frame in frames)
            {
                // The frames' summed length is taken as the prefix of data they consumed.
                used += frame.Length;
                HandleFrame(frame);
            }
            var rest = data.Skip(used).ToArray();
            // A leftover above 1024 bytes is discarded, so data that never forms a frame cannot
            // grow without bound: 40 bytes used of 1100 leaves 1060, which is dropped.
            return rest.Length > 1024 ? new byte[0] : rest;
        }

        private void HandleFrame(byte[] frame)
        {
            string decoded = "", packageIn = "";
            uint remoteRead = 0, newRadio = 0;
            byte[] response = null;
            // handleMessage fills the texts, a radio to read remotely (0 for none) and any bytes
            // to answer the master with.
            int result = codec.handleMessage(frame, master, ref decoded, ref packageIn, ref remoteRead, ref newRadio, ref response);
            var args = new ControllerMessageEventArgs { Message = frame, Result = result, DecodedMessage = decoded, PackageIn = packageIn };

            if (result == -20)
                ControllerErrorMessageReceived?.Invoke(this, args);
            else if (result >= -2)
                ControllerMessageReceived?.Invoke(this, args);

            if (remoteRead != 0)
                sendMessage(remoteRead, LorrevioProtocol.RemoteRead.Clone());
            if (response != null && response.Length > 0)
                Write(response);
        }
    }
}
