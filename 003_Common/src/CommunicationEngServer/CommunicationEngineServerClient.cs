/*
 * Runs the TCP server for GUI clients. Start stores the shared mesh, users and engines, opens the
 * listener and starts an accept thread. Each accepted connection gets its own receive thread,
 * which reads framed messages until the stream ends or fails, passes each one to
 * HandleClientMessage and then drops the connection. Login checks the credentials, sends the
 * users, mesh, settings and statuses, and then sets LoggedIn; from that point the public update
 * methods, used as event handlers, broadcast to that client too. The clients list is guarded by
 * its own lock, while mesh and users are read and changed under Utils._locker.
 */
using AutoMapper;
using Common.Communication;
using Common.Logs;
using Common.MeshDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Common.CommunicationEngServer
{
    /// <summary>
    /// NMServer's server for the GUI clients (AlarmeMesh): a TCP listener whose messages, in both
    /// directions, are ClientServerProtocol's, each sent after its length (MessageFraming).
    /// A client logs in with GetMesh; only logged-in clients get the broadcasts.
    /// </summary>
    public partial class CommunicationEngineServerClient
    {
        // One connected GUI client
        private class ClientConnection
        {
            public TcpClient Client;
            public NetworkStream Stream;
            /// <summary>
            /// Written by the client's receive thread during Login and read by whichever thread
            /// broadcasts, which is why it is volatile.
            /// </summary>
            public volatile bool LoggedIn;
            /// <summary>
            /// Stays null until Login succeeds, so log lines for a client that has not logged in
            /// show no name.
            /// </summary>
            public string User;
        }

        /// <summary>
        /// UsersChanged replaces this list as a whole; it is read under Utils._locker.
        /// </summary>
        public List<UserAccount> users;
        private MeshNetwork mesh;
        private List<CommunicationEngine> comList;
        private TcpListener listener;
        /// <summary>
        /// Every access goes through lock(clients), and broadcasts work on a copy taken under that
        /// lock.
        /// </summary>
        private readonly List<ClientConnection> clients = new List<ClientConnection>();

        public CommunicationEngineServerClient()
        {
        }

        #region Start and connections
        /// <summary>
        /// Must run once before any other member is used. A null users list becomes an empty one,
        /// while comList is kept as given and may be null, which the other methods handle with
        /// null-conditional access.
        /// </summary>
        public void Start(int port, MeshNetwork mesh, List<UserAccount> users, List<CommunicationEngine> comList)
        {
            this.mesh = mesh;
            this.users = users ?? new List<UserAccount>();
            this.comList = comList;

            // Listens on every local interface.
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "GUIClientsAccept" }.Start();

            InitializeAutomationTimer();
            AppEventSource.Log.ServerCommunication("GUI clients server listening on port " + port);
        }

        private void AcceptLoop()
        {
            // The accept loop never ends; after an error it logs the error and waits one second
            // before accepting again.
            while (true)
            {
                try
                {
                    var tcp = listener.AcceptTcpClient();
                    var client = new ClientConnection { Client = tcp, Stream = tcp.GetStream() };
                    // A write that stays blocked for 30 seconds throws, and Send turns that into
                    // dropping the client.
                    client.Stream.WriteTimeout = 30000;
                    // The client joins the list as not logged in, so it gets no broadcasts until
                    // Login succeeds.
                    lock (clients)
                        clients.Add(client);
                    new Thread(() => ReceiveLoop(client)) { IsBackground = true, Name = "GUIClientReceive" }.Start();
                }
                catch (Exception e)
                {
                    AppEventSource.Log.CommunicationError("GUI clients accept " + e.Message);
                    Thread.Sleep(1000);
                }
            }
        }

        private void ReceiveLoop(ClientConnection client)
        {
            try
            {
                byte[] msg;
                // MessageFraming.Read returning null ends the loop normally. An exception from the
                // stream ends it through the outer catch, while an exception from handling one
                // message is logged and reading goes on.
                while ((msg = MessageFraming.Read(client.Stream)) != null)
                {
                    try
                    {
                        HandleClientMessage(client, msg);
                    }
                    catch (Exception e)
                    {
                        AppEventSource.Log.CommunicationError("GUI client message " + client.User + ": " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                AppEventSource.Log.ServerCommunication("GUI client " + client.User + " closed: " + e.Message);
            }
            // Reached however reading stops, so the connection is always removed from the list and
            // closed.
            Drop(client);
        }

        private void Drop(ClientConnection client)
        {
            // Drop can run twice for the same client, once from a failed Send and again when its
            // receive loop ends; the second List.Remove simply returns false.
            lock (clients)
                clients.Remove(client);
            client.Client.Close();
        }

        private void Send(ClientConnection client, byte[] msg)
        {
            try
            {
                // A failed write is logged and the client is dropped; the caller is not told and
                // carries on with its next send.
                MessageFraming.Write(client.Stream, msg);
            }
            catch (Exception e)
            {
                AppEventSource.Log.CommunicationError("Send to GUI client " + client.User + ": " + e.Message);
                Drop(client);
            }
        }
        #endregion

        #region Updates to every logged-in client
        public void UpdateClientsGeneric(byte[] msg)
        {
            List<ClientConnection> loggedIn;
            // The logged-in clients are copied under the lock and sent to after it is released, so
            // a slow client does not hold the lock; each client receives the same byte array.
            lock (clients)
                loggedIn = clients.Where(x => x.LoggedIn).ToList();
            foreach (var client in loggedIn)
                Send(client, msg);
        }

        // Controller frames go as they came; a controller error as its decoded text
        public void ForwardMessagesToClients(object sender, EventArgs e)
        {
            var args = e as ControllerMessageEventArgs;
            // Any other kind of EventArgs, or one without a message, is ignored.
            if (args == null || args.Message == null)
                return;
            // With a null DecodedMessage, the error message carries empty text.
            if (args.Result == -20)
                UpdateClientsGeneric(ClientServerProtocol.NewControllerErrorMessage(args.DecodedMessage ?? ""));
            else
                UpdateClientsGeneric(args.Message);
        }

        public void UpdateClientsQueue(object sender, EventArgs e)
        {
            // The engine that raised the event is preferred; any other sender falls back to the
            // first engine in comList.
            var com = sender as CommunicationEngine ?? comList?.FirstOrDefault();
            if (com != null)
                UpdateClientsGeneric(ClientServerProtocol.NewQueueMessage(com.queue));
        }

        public void UpdateClientsControllerConnection(object sender, EventArgs e)
        {
            // Each engine's status goes out as a separate broadcast.
            foreach (var msg in ControllerStatusMessages())
                UpdateClientsGeneric(msg);
        }

        public void UpdateClientsCloudConnection(object sender, EventArgs e)
        {
            UpdateClientsGeneric(CloudStatusMessage());
        }

        public void UpdateClientsLastDBSave(DateTime lastSave)
        {
            UpdateClientsGeneric(ClientServerProtocol.NewTypeInfoDBLastSave(lastSave));
        }

        private List<byte[]> ControllerStatusMessages()
        {
            var result = new List<byte[]>();
            var coms = comList?.ToList() ?? new List<CommunicationEngine>();
            // With no engines, one offline message is produced, named after the first master, or
            // with an empty name if there is none.
            if (coms.Count == 0)
                result.Add(ClientServerProtocol.NewControllerOffline(mesh?.MasterRadios.FirstOrDefault()?.Name ?? ""));
            foreach (var com in coms)
            {
                string name = com.master?.Name ?? "";
                // Otherwise each engine gives an online or an offline message, named after its
                // master.
                result.Add(com.isConnected ? ClientServerProtocol.NewControllerOnline(name) : ClientServerProtocol.NewControllerOffline(name));
            }
            return result;
        }

        private byte[] CloudStatusMessage()
        {
            bool online = false;
            try
            {
                // Online needs all three conditions: comCloud is set, StateCloudConect equals
                // "connected", and GetConnectCloud returns a JObject whose state is "connected".
                // Any exception counts as offline.
                if (UtilsServer.comCloud != null && UtilsServer.StateCloudConect == "connected")
                {
                    dynamic state = UtilsServer.comCloud.GetConnectCloud();
                    online = state is Newtonsoft.Json.Linq.JObject && state.state == "connected";
                }
            }
            catch (Exception)
            {
                online = false;
            }
            return online ? ClientServerProtocol.NewCLoudOnline("") : ClientServerProtocol.NewCloudOffline("");
        }
        #endregion

        #region Login and mesh download
        // GetMesh carries the hash of the user's stored password and the user name
        private void Login(ClientConnection client, byte[] msg)
        {
            UserAccount account = null;
            lock (Utils._locker)
            {
                // Users are tried in list order under the lock, and the first one whose password
                // validates the request and whose name matches is taken.
                foreach (var user in users)
                {
                    string name;
                    if (ClientServerProtocol.IsRequestValid(msg, user.Password ?? "", out name) && name == user.Name)
                    {
                        account = user;
                        break;
                    }
                }
            }
            if (account == null)
            {
                AppEventSource.Log.ServerCommunication("GUI client login refused");
                // A refused login closes the connection instead of sending a reply.
                Drop(client);
                return;
            }

            client.User = account.Name;
            // A TypeMeshSmall request selects the trimmed payload built by MeshPayload.
            bool small = ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeMeshSmall);
            List<UserAccount> currentUsers;
            lock (Utils._locker)
                currentUsers = users.ToList();
            // Users and mesh are sent before LoggedIn is set, so broadcasts reach this client only
            // after it has the whole network.
            Send(client, ClientServerProtocol.NewUsersMessage(currentUsers));
            Send(client, ClientServerProtocol.NewMeshMessage(MeshPayload(small)));
            client.LoggedIn = true; // from here on the broadcasts reach it too

            var settings = Utils.systemSettings;
            // Without system settings, the map, pin-status, database-cleanup and automation-setup
            // messages are skipped, but the statuses and the version are still sent.
            if (settings != null)
            {
                var map = settings.MapSettings;
                Send(client, ClientServerProtocol.NewTypeServerMapStartPosition(map.MapCenterLat, map.MapCenterLon, map.MapZoom, map.MapMode.ToString()));
                var pin = settings.PinStatusConfig;
                Send(client, ClientServerProtocol.NewNewRadioPositionPinStatus(settings.NewRadioSettings.NewRadioLat, settings.NewRadioSettings.NewRadioLon,
                    pin.E886InLastHours, pin.TooManyE881LastIntervalHours, pin.TooManyE881TimesMoreThanNormal));
                Send(client, ClientServerProtocol.NewTypeInfoDBCleanupConfig(settings.DBCleanup.Event, settings.DBCleanup.RSSI, settings.DBCleanup.Noise));
                Send(client, ClientServerProtocol.ActionAutomationSetup(AutomationSetupString()));
            }
            foreach (var status in ControllerStatusMessages())
                Send(client, status);
            Send(client, CloudStatusMessage());
            Send(client, ClientServerProtocol.NewNMServerVersionResp(CommonInfoAssembly.VersionNMServerCommon ?? ""));
            AppEventSource.Log.ServerCommunication("GUI client logged in: " + account.Name);
        }

        // The network as MeshNetworkDTO, compressed when large; the small one without history
        private byte[] MeshPayload(bool small)
        {
            MeshDTO.MeshNetworkDTO dto;
            lock (Utils._locker)
            {
                // The DTO is mapped under the lock; trimming and compressing it happen after the
                // lock is released.
                dto = Mapper.Map<MeshNetwork, MeshDTO.MeshNetworkDTO>(mesh);
            }
            if (small)
            {
                // The small payload empties the events, RSSI and noise lists of each master and
                // the RSSI and noise lists of each radio; the lists are kept, just emptied.
                foreach (var master in dto.MasterRadios)
                {
                    master.Events?.Clear();
                    master.RSSI?.Clear();
                    master.Noise?.Clear();
                    foreach (var radio in master.Radios)
                    {
                        radio.RSSI?.Clear();
                        radio.Noise?.Clear();
                    }
                }
            }
            return Utils.SerializeAndCompress(dto);
        }
        #endregion
    }
}
