/*
 * Keeps a client's TCP link to NMServer. LoadNetworkFromServer connects, starts the receiving
 * thread, sends the login request, and blocks on ManualResetEvents until that thread hands over
 * the network and the server time. Disconnect also sets meshReceived, so a waiting login wakes up
 * at once. Packets for the radios go through the outgoing queue and are only sent while logged in,
 * and radio edits and automation setup go straight to the server. Every property change and UI
 * event is sent through Post, so bindings see them on the dispatcher's thread.
 */
using Common.Communication;
using Common.Logs;
using Common.Mesh;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace Common.CommunicationEng
{
    /// <summary>
    /// The client's link to NMServer: ClientServerProtocol messages over TCP, each written and read
    /// with MessageFraming. LoadNetworkFromServer logs in with User and PasswordHash and returns the
    /// downloaded network; the other methods send the client's requests. What the server sends is
    /// taken in on a receiving thread (CommunicationEngine.Receive.cs): the network changes there
    /// under Utils._locker, as in Codec, while the engine's own properties change, and
    /// UIChangeableDataReceived is raised, on the dispatcher's thread.
    /// </summary>
    public partial class CommunicationEngine : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by Raise on the dispatcher's thread, with a RadioIDEvent.
        /// </summary>
        public delegate void ChangedEventHandler(object sender, EventArgs e);

        /// <summary>Raised with a RadioIDEvent whenever received data changes what the screen shows.</summary>
        public event ChangedEventHandler UIChangeableDataReceived;
        /// <summary>
        /// Raised by Set, AddLog and ConnectionChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // No message from the server (pong included) for this long ends the connection.
        private static readonly TimeSpan PingTimeout = new TimeSpan(0, 0, 90);

        /// <summary>
        /// Null means no UI thread, in which case Post runs actions at once on the calling thread.
        /// </summary>
        private readonly Dispatcher dispatcher;
        /// <summary>
        /// Used only by the receiving thread, to decode master-radio frames into the network.
        /// </summary>
        private readonly Codec codec = new Codec();
        /// <summary>
        /// Guards the swap of client and stream between Connect and Disconnect; readers take a copy
        /// of stream without locking.
        /// </summary>
        private readonly object connectionLock = new object();
        /// <summary>
        /// Also locked as a whole, so that FlushQueue's count of packets sent and its dequeues
        /// cannot interleave with new packets being added.
        /// </summary>
        private readonly ConcurrentQueue<packet> outgoing = new ConcurrentQueue<packet>();
        private TcpClient client;
        private NetworkStream stream;
        private MeshNetwork mesh;
        /// <summary>
        /// Volatile because it is written by the login and Disconnect threads and read by the
        /// receiving thread and FlushQueue.
        /// </summary>
        private volatile bool loggedIn;
        /// <summary>
        /// Written by the receiving thread and Connect, and compared by Ping against PingTimeout.
        /// </summary>
        private DateTime lastReceived;

        // What the login waits for, filled in by the receiving thread.
        private readonly ManualResetEvent meshReceived = new ManualResetEvent(false);
        /// <summary>
        /// Set when the server-time answer arrives; the login waits for it for at most 5 seconds.
        /// </summary>
        private readonly ManualResetEvent timeReceived = new ManualResetEvent(false);
        /// <summary>
        /// Stays null unless the network arrives, so a wake-up caused by Disconnect reads as a
        /// failed login.
        /// </summary>
        private MeshNetwork loadedMesh;
        private List<UserAccount> loadedUsers;
        private TimeSpan loadedTimeDif;

        /// <summary>
        /// The dispatcher may be null; see Post.
        /// </summary>
        public CommunicationEngine(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        #region Login data and state

        /// <summary>Set by the Login window before LoadNetworkFromServer: the user's name.</summary>
        public string User { get; set; }

        /// <summary>Set by the Login window: the password as stored for the user (ACL.GetMd5HashPassword).</summary>
        public string PasswordHash { get; set; }

        /// <summary>How long (ms) to wait for the connection and for the network after logging in.</summary>
        public int ResponseTimeout { get; set; } = 30000;

        /// <summary>
        /// Backing fields keep these defaults until the server sends its values; the version stays
        /// "N.N.N.N" until TypeInfoNMServerVersion arrives.
        /// </summary>
        private List<UserAccount> _GlobalUsers = new List<UserAccount>();
        private Automation _automation;
        private string _NMServerVersion = "N.N.N.N";
        private string _JsonStrRadiosRepeditos = "";
        private TimeSpan _serverTimeDif;
        private bool _isControllerConnected, _isCloudConnected, _isConnecting, _ErrorDuringConnection;
        private DateTime _isControllerConnectedLastUpdate, _isCloudConnectedLastUpdate, _disconnectedSince;
        private string _PackageIn = "", _PackageOut = "", _StatusBarMessage = "", _ComLog = "", _EventLog = "";
        /// <summary>
        /// Days kept for events, RSSI and noise, until TypeInfoDBCleanupConfig replaces them.
        /// </summary>
        private int _evPreserveDays = 3, _rssiPreserveDays = 30, _noisePreserveDays = 30;
        private List<string> _queue = new List<string>();

        /// <summary>
        /// Each setter goes through Set and raises PropertyChanged under the property's own name,
        /// which comes from CallerMemberName.
        /// </summary>
        public List<UserAccount> GlobalUsers { get { return _GlobalUsers; } set { Set(ref _GlobalUsers, value); } }
        public Automation automation { get { return _automation; } set { Set(ref _automation, value); } }
        public string NMServerVersion { get { return _NMServerVersion; } set { Set(ref _NMServerVersion, value); } }
        public string JsonStrRadiosRepeditos { get { return _JsonStrRadiosRepeditos; } set { Set(ref _JsonStrRadiosRepeditos, value); } }
        /// <summary>Server clock minus this computer's clock.</summary>
        public TimeSpan serverTimeDif { get { return _serverTimeDif; } set { Set(ref _serverTimeDif, value); } }
        public bool isControllerConnected { get { return _isControllerConnected; } set { Set(ref _isControllerConnected, value); } }
        public DateTime isControllerConnectedLastUpdate { get { return _isControllerConnectedLastUpdate; } set { Set(ref _isControllerConnectedLastUpdate, value); } }
        public bool isCloudConnected { get { return _isCloudConnected; } set { Set(ref _isCloudConnected, value); } }
        public DateTime isCloudConnectedLastUpdate { get { return _isCloudConnectedLastUpdate; } set { Set(ref _isCloudConnectedLastUpdate, value); } }
        /// <summary>Logged in: connected and the network downloaded.</summary>
        public bool isConnected { get { return stream != null && loggedIn; } }
        /// <summary>The TCP connection to the server is open.</summary>
        public bool isReallyConnected { get { return stream != null; } }
        public bool isConnecting { get { return _isConnecting; } set { Set(ref _isConnecting, value); } }
        public DateTime disconnectedSince { get { return _disconnectedSince; } set { Set(ref _disconnectedSince, value); } }
        public bool ErrorDuringConnection { get { return _ErrorDuringConnection; } set { Set(ref _ErrorDuringConnection, value); } }
        public string PackageIn { get { return _PackageIn; } set { Set(ref _PackageIn, value); } }
        public string PackageOut { get { return _PackageOut; } set { Set(ref _PackageOut, value); } }
        public string StatusBarMessage { get { return _StatusBarMessage; } set { Set(ref _StatusBarMessage, value); } }
        public string ComLog { get { return _ComLog; } set { Set(ref _ComLog, value); } }
        public string EventLog { get { return _EventLog; } set { Set(ref _EventLog, value); } }
        public int evPreserveDays { get { return _evPreserveDays; } set { Set(ref _evPreserveDays, value); } }
        public int rssiPreserveDays { get { return _rssiPreserveDays; } set { Set(ref _rssiPreserveDays, value); } }
        public int noisePreserveDays { get { return _noisePreserveDays; } set { Set(ref _noisePreserveDays, value); } }
        /// <summary>The server's queue of packets for the radios, one line each (radio ID and packet).</summary>
        public List<string> queue { get { return _queue; } set { Set(ref _queue, value); } }

        /// <summary>
        /// Notifies even when the value is unchanged.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            Notify(name);
        }

        private void Notify(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region Connection

        /// <summary>
        /// Connects to the server, logs in and waits for the network; null when the server cannot be
        /// reached or sends no network within ResponseTimeout (a refused login gets no answer).
        /// </summary>
        public MeshNetwork LoadNetworkFromServer(ServerInfo server, bool small)
        {
            // A null server returns null without touching the current connection.
            if (server == null)
                return null;
            isConnecting = true;
            try
            {
                // Drops any earlier connection first. Disconnect sets meshReceived, so the Reset
                // must come after it, or the wait below would return at once.
                Disconnect("new connection");
                meshReceived.Reset();
                timeReceived.Reset();
                loadedMesh = null;
                loadedUsers = null;

                // int.Parse throws on a port that is not a number, which the catch below turns
                // into a failed login.
                if (!Connect(server.Address, int.Parse(server.Port)))
                {
                    ErrorDuringConnection = true;
                    return null;
                }
                // Empty strings stand in for a null user or hash.
                Send(ClientServerProtocol.GetMesh(small, PasswordHash ?? "", User ?? ""));
                // The receiving thread sets meshReceived on the network, and Disconnect sets it on
                // a lost connection; in the second case loadedMesh is still null, so both give a
                // failed login.
                if (!meshReceived.WaitOne(ResponseTimeout) || loadedMesh == null)
                {
                    AppEventSource.Log.ServerCommunication("No network from " + server + " for user " + User);
                    Disconnect("login failed");
                    ErrorDuringConnection = true;
                    return null;
                }
                // From here on, network messages are ignored and FlushQueue may send.
                loggedIn = true;
                ConnectionChanged();
                if (loadedUsers != null)
                    GlobalUsers = loadedUsers;

                Send(ClientServerProtocol.NewGetServerTimeInfo());
                Send(ClientServerProtocol.NewNMServerVersionInfo());
                // Without an answer within 5 s, serverTimeDif keeps its previous value, and a
                // later answer is still posted by the receiving thread.
                if (timeReceived.WaitOne(5000))
                    serverTimeDif = loadedTimeDif;

                // The default DateTime marks the client as connected.
                disconnectedSince = new DateTime();
                // Sends the packets queued while the client was offline.
                FlushQueue();
                return loadedMesh;
            }
            catch (Exception e)
            {
                AppEventSource.Log.CommunicationError("LoadNetworkFromServer " + e.Message);
                Disconnect("error during login");
                ErrorDuringConnection = true;
                return null;
            }
            finally
            {
                // Runs on every path, the early returns included.
                isConnecting = false;
            }
        }

        /// <summary>
        /// Returns false on a timeout or error; it only changes the engine's state once the
        /// connection is open.
        /// </summary>
        private bool Connect(string address, int port)
        {
            var tcp = new TcpClient();
            try
            {
                // Wait throws an AggregateException when the connection fails, so the log line
                // uses its inner exception's message.
                if (!tcp.ConnectAsync(address, port).Wait(ResponseTimeout))
                {
                    tcp.Close();
                    return false;
                }
            }
            catch (Exception e)
            {
                AppEventSource.Log.CommunicationError("Connect " + address + ":" + port + " " + e.InnerException?.Message);
                tcp.Close();
                return false;
            }
            NetworkStream s = tcp.GetStream();
            lock (connectionLock)
            {
                client = tcp;
                stream = s;
                lastReceived = DateTime.Now;
            }
            // A background thread does not keep the process alive; it gets the new stream so it
            // can tell when it has been replaced.
            new Thread(() => ReceiveLoop(s)) { IsBackground = true, Name = "NMServerReceive" }.Start();
            ConnectionChanged();
            return true;
        }

        /// <summary>
        /// Does nothing when already disconnected, so repeated calls from several threads log and
        /// notify only once.
        /// </summary>
        public void Disconnect(string reason)
        {
            lock (connectionLock)
            {
                if (stream == null)
                    return;
                AppEventSource.Log.ServerCommunication("Disconnect: " + reason);
                loggedIn = false;
                // Closing the client ends the blocking read, so the receiving thread leaves its
                // loop and sees that the stream is no longer its own.
                client.Close();
                client = null;
                stream = null;
            }
            // Releases a login that is waiting for the network.
            meshReceived.Set();
            disconnectedSince = DateTime.Now;
            ConnectionChanged();
        }

        /// <summary>
        /// isConnected and isReallyConnected are computed values, so their changes are raised here
        /// by hand, on the dispatcher's thread.
        /// </summary>
        private void ConnectionChanged()
        {
            Post(() =>
            {
                Notify(nameof(isConnected));
                Notify(nameof(isReallyConnected));
            });
        }

        /// <summary>Keepalive (every 30 s): a ping, or the end of a connection the server no longer answers.</summary>
        public void Ping()
        {
            if (!isConnected)
                return;
            // Every received message updates lastReceived; for example, with 90 s or more since
            // the last one, the connection is closed instead of pinged.
            if (DateTime.Now - lastReceived > PingTimeout)
            {
                Disconnect("no answer from the server");
                return;
            }
            Send(ClientServerProtocol.NewClientPing());
        }

        /// <summary>
        /// Returns false when not connected or when the write fails; a failed write also
        /// disconnects.
        /// </summary>
        private bool Send(byte[] message)
        {
            // Copied once, so a Disconnect on another thread cannot set it to null between the
            // check and the write.
            var s = stream;
            if (s == null)
                return false;
            try
            {
                MessageFraming.Write(s, message);
                return true;
            }
            catch (Exception e)
            {
                AppEventSource.Log.CommunicationError("Send " + e.Message);
                Disconnect("write error");
                return false;
            }
        }

        /// <summary>Runs on the dispatcher's thread (at once when there is none).</summary>
        private void Post(Action action)
        {
            // Without a dispatcher the action runs at once on the caller's thread, which may be
            // the receiving thread.
            if (dispatcher == null)
                action();
            else
                dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        private void Raise(int radioID)
        {
            // Posted, so handlers run on the dispatcher's thread and after any property changes
            // posted before them.
            Post(() => UIChangeableDataReceived?.Invoke(this, new RadioIDEvent(radioID)));
        }

        #endregion

        #region Client requests

        /// <summary>Queues a packet for a radio (0 the master) on the server; sent when logged in.</summary>
        public void sendMessage(uint radioId, PacketType packet)
        {
            // Queued with the time, whether or not the client is logged in.
            lock (outgoing)
                outgoing.Enqueue(new packet { RadioID = radioId, Packet = packet, Queued = DateTime.Now });
            Post(() =>
            {
                PackageOut = packet.name;
                AddLog(ref _ComLog, nameof(ComLog), "> " + radioId + " " + packet.name);
            });
            // Sends at once when logged in; otherwise the packet waits for the next FlushQueue
            // after login.
            FlushQueue();
        }

        /// <summary>
        /// Runs under the queue lock, so the packets counted before a send are the same ones
        /// dequeued after it.
        /// </summary>
        private void FlushQueue()
        {
            lock (outgoing)
            {
                // Stops when not logged in, or when the queue is empty.
                while (loggedIn && !outgoing.IsEmpty)
                {
                    // At most 50 packets are dequeued for each message sent.
                    int count = Math.Min(outgoing.Count, 50);
                    // A failed send leaves every packet in the queue for a later flush.
                    if (!Send(ClientServerProtocol.NewQueueMessage(outgoing)))
                        return;
                    for (int i = 0; i < count; i++)
                        outgoing.TryDequeue(out _);
                }
            }
        }

        /// <summary>
        /// Clears the local queue as well as the server's, so packets that were never sent do not
        /// refill the server's queue later.
        /// </summary>
        public void cleanupMessageQueue()
        {
            lock (outgoing)
                while (outgoing.TryDequeue(out _)) { }
            Send(ClientServerProtocol.ActionCleanupQueueMessage());
        }

        /// <summary>Probes every radio ID in the range with a remote read.</summary>
        public void Discovery(int startID, int endID)
        {
            // Both ends are included: 10 to 12 queues three reads; a start above the end queues
            // none.
            for (int id = startID; id <= endID; id++)
                sendMessage((uint)id, LorrevioProtocol.RemoteRead);
        }

        // Radio edits go to the server, which applies, saves and sends them back to every client.
        public void BroadcastRadioPosition(int radio, double? lat, double? lon)
        {
            // A position is only sent when both coordinates are present.
            if (lat.HasValue && lon.HasValue)
                Send(ClientServerProtocol.NewTypeRadioPositionChanged(radio, lat, lon));
        }

        public void BroadcastRadioName(int radio, string name)
        {
            Send(ClientServerProtocol.NewTypeRadioNameChanged(radio, name));
        }

        public void BroadcastRadioID(int radio, int newID)
        {
            Send(ClientServerProtocol.NewTypeRadioIDChanged(radio, newID));
        }

        public void BroadcastRadioAntenna(int radio, int antenna)
        {
            Send(ClientServerProtocol.NewTypeRadioAntennaChanged(radio, antenna));
        }

        public void BroadcastRadioAdded(int radio)
        {
            Send(ClientServerProtocol.NewTypeRadioAdded(radio));
        }

        public void BroadcastRadioRemoved(int radio, string account, string password)
        {
            Send(ClientServerProtocol.NewTypeRadioRemoved(radio, account, password));
        }

        public void BroadcastInterMessageInterval(int interval)
        {
            Send(ClientServerProtocol.NewTypeMasterInterMessageInterval(interval));
        }

        public void BroadcastUsers(List<UserAccount> users)
        {
            Send(ClientServerProtocol.NewUsersMessage(users));
        }

        public void AutomationRefresh()
        {
            Send(ClientServerProtocol.NewAutomationRefreshMessage());
        }

        /// <summary>
        /// Builds an Automation only to use its ToSetupString. For example, interval 30000 with
        /// RSSI and enabled on and one period from 06:00 to 12:00 gives
        /// "30000;1;0;0;0;1;06:00-12:00".
        /// </summary>
        public void AutomationSetup(int interMessageInterval, List<Tuple<TimeSpan, TimeSpan>> exceptionList, bool rssi, bool noise, bool diagnostic, bool remoteRead, bool enabled)
        {
            var setup = new Automation
            {
                InterMessageInterval = interMessageInterval,
                exceptionList = exceptionList,
                RSSI = rssi,
                Noise = noise,
                Diagnostic = diagnostic,
                RemoteRead = remoteRead,
                Enabled = enabled
            };
            Send(ClientServerProtocol.ActionAutomationSetup(setup.ToSetupString()));
        }

        public void NMServerRadiosRepet()
        {
            Send(ClientServerProtocol.NewNMServerRadiosRepet());
        }

        #endregion
    }
}
