/*
 * Handles what NMServer sends, on the receiving thread that Connect starts. ReceiveLoop reads
 * framed messages until the stream ends, and HandleMessage dispatches each one by its class or
 * type. Client-server messages either change the network under Utils._locker or set engine
 * properties through Post on the dispatcher's thread. Any other message is a master-radio frame,
 * which Codec decodes into the network. During login the network, users and server time are also
 * kept in the loaded* fields and signalled through meshReceived and timeReceived, which
 * LoadNetworkFromServer waits on. Changes the screen shows are reported through Raise, with a
 * radio ID or a negative code.
 */
using AutoMapper;
using Common.Communication;
using Common.Logs;
using Common.Mesh;
using Common.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using static Common.Communication.ClientServerProtocol;

namespace Common.CommunicationEng
{
    /// <summary>The messages from NMServer.</summary>
    public partial class CommunicationEngine
    {
        /// <summary>
        /// Largest size, in characters, of ComLog and EventLog; AddLog cuts the oldest text beyond
        /// it.
        /// </summary>
        private const int LogSize = 30000;

        /// <summary>
        /// The loop is given its own stream, so after a reconnect an old loop can tell that it no
        /// longer owns the engine's stream.
        /// </summary>
        private void ReceiveLoop(NetworkStream s)
        {
            try
            {
                byte[] msg;
                // MessageFraming.Read returning null ends the loop, which is treated as the server
                // closing the connection.
                while ((msg = MessageFraming.Read(s)) != null)
                {
                    // Every message, pong included, counts as a sign of life for Ping's 90-second
                    // timeout.
                    lastReceived = DateTime.Now;
                    // An error in one message is logged and the loop goes on with the next, so one
                    // bad message does not drop the connection.
                    try
                    {
                        HandleMessage(msg);
                    }
                    catch (Exception e)
                    {
                        AppEventSource.Log.CommunicationError("Message from the server: " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                // A read that fails after Disconnect or a new connection has replaced the stream
                // is expected, so it is neither logged nor allowed to close the newer connection.
                if (stream == s)
                    AppEventSource.Log.CommunicationError("Receive " + e.Message);
            }
            if (stream == s)
                Disconnect("connection closed by the server");
        }

        /// <summary>
        /// Each message is matched against one branch only; a type that no branch matches is
        /// dropped, and still counts as a sign of life through lastReceived.
        /// </summary>
        private void HandleMessage(byte[] msg)
        {
            if (!IsClientServerMessage(msg))
            {
                HandleControllerFrame(msg);
                return;
            }
            // Each branch below assumes its own layout for this payload; the ones that read fixed
            // offsets need it to be long enough.
            byte[] payload = GetPayload(msg);

            // The network is only taken during login; once loggedIn is set, any later network
            // message is ignored, so the client's copy is never replaced under the screens.
            if (IsMessageOfClass(msg, TypeMesh))
            {
                if (loggedIn)
                    return;
                var dto = (MeshDTO.MeshNetworkDTO)Utils.Deserialize(payload);
                // The network is swapped under the same lock that Codec and ApplyRadioChange use
                // when they change it.
                lock (Utils._locker)
                    mesh = Mapper.Map<MeshDTO.MeshNetworkDTO, MeshNetwork>(dto);
                loadedMesh = mesh;
                // Wakes LoadNetworkFromServer, which then returns loadedMesh.
                meshReceived.Set();
            }
            else if (IsMessageOfType(msg, TypeUsers))
            {
                var users = (List<UserAccount>)Utils.Deserialize(payload);
                // Also stored directly, because LoadNetworkFromServer reads loadedUsers on its own
                // thread right after the network arrives.
                loadedUsers = users;
                Post(() => GlobalUsers = users);
            }
            else if (IsMessageOfType(msg, TypeQueue))
            {
                // Each queued packet becomes a text line: the radio ID, a space, and the packet's
                // name (empty when there is no packet).
                var lines = ((List<packet>)Utils.Deserialize(payload)).Select(p => p.RadioID + " " + p.Packet?.name).ToList();
                Post(() => queue = lines);
            }
            else if (IsMessageOfClass(msg, TypeSimpleMessage))
            {
                string text = GetPayloadTextMessage(msg);
                Post(() =>
                {
                    StatusBarMessage = text;
                    AddLog(ref _ComLog, nameof(ComLog), text);
                });
            }
            else if (IsMessageOfType(msg, TypeInfoControllerOnline) || IsMessageOfType(msg, TypeInfoControllerOffline))
            {
                bool online = IsMessageOfType(msg, TypeInfoControllerOnline);
                Post(() =>
                {
                    isControllerConnected = online;
                    isControllerConnectedLastUpdate = DateTime.Now;
                });
            }
            else if (IsMessageOfType(msg, TypeInfoCloudOnline) || IsMessageOfType(msg, TypeInfoCloudOffline))
            {
                bool online = IsMessageOfType(msg, TypeInfoCloudOnline);
                Post(() =>
                {
                    isCloudConnected = online;
                    isCloudConnectedLastUpdate = DateTime.Now;
                });
            }
            else if (IsMessageOfType(msg, TypeInfoDBLastSave))
            {
                // The payload is ASCII text with milliseconds after a comma; a text in another
                // form throws, and ReceiveLoop logs it.
                var saved = DateTime.ParseExact(Encoding.ASCII.GetString(payload), "yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture);
                lock (Utils._locker)
                    if (mesh != null)
                        mesh.LastUpdate = saved;
            }
            else if (IsMessageOfType(msg, TypeInfoDBCleanupConfig))
            {
                // Three 32-bit integers at byte offsets 0, 4 and 8 give the days kept for events,
                // RSSI and noise, so the payload needs at least 12 bytes.
                int ev = BitConverter.ToInt32(payload, 0), rssi = BitConverter.ToInt32(payload, 4), noise = BitConverter.ToInt32(payload, 8);
                Post(() =>
                {
                    evPreserveDays = ev;
                    rssiPreserveDays = rssi;
                    noisePreserveDays = noise;
                });
            }
            else if (IsMessageOfType(msg, TypeInfoNMServerVersion) && payload.Length > 0)
            {
                var version = (string)Utils.Deserialize(payload);
                Post(() => NMServerVersion = version);
            }
            else if (IsMessageOfType(msg, TypeInfoNMServerRadiosRepet) && payload.Length > 0)
            {
                var json = (string)Utils.Deserialize(payload);
                Post(() => JsonStrRadiosRepeditos = json);
                // Raise posts itself to the dispatcher after the Post above, so handlers read the
                // new JSON.
                Raise(NewNMServerRadiosRepetReceived);
            }
            else if (IsMessageOfClass(msg, TypeRadioNameChanged))
            {
                // Every message of the radio-change class goes here, and the exact type is chosen
                // inside ApplyRadioChange; the screens refresh only when something actually
                // changed.
                if (ApplyRadioChange(msg, payload))
                    Raise(-99);
            }
            else if (IsMessageOfType(msg, TypeMasterInterMessageInterval))
            {
                int interval = GetInterMessageIntervalTypeMessage(msg);
                var master = mesh?.MasterRadios.FirstOrDefault();
                if (master == null)
                    return;
                lock (Utils._locker)
                    master.InterMessageInterval = interval;
                Raise(-101);
            }
            else if (IsMessageOfType(msg, TypeServerTimeInfo))
            {
                // Same text format as the last-save time.
                var serverTime = DateTime.ParseExact(Encoding.ASCII.GetString(payload), "yyyy-MM-dd HH:mm:ss,fff", CultureInfo.InvariantCulture);
                // Server clock minus local clock; for example, server 10:00:05 against local
                // 10:00:00 gives +5 s.
                var dif = serverTime - DateTime.Now;
                loadedTimeDif = dif;
                // Lets LoadNetworkFromServer take loadedTimeDif if it arrives within its 5-second
                // wait.
                timeReceived.Set();
                Post(() => serverTimeDif = dif);
            }
            else if (IsMessageOfType(msg, TypeSetupAutomation))
            {
                // An unreadable setup (fewer than seven fields or a bad interval) gives null and
                // is ignored.
                var received = Automation.FromSetupString(Encoding.ASCII.GetString(payload));
                if (received == null)
                    return;
                Post(() => automation = received);
                Raise(-144);
            }
            // Pong, map start and pin status need nothing here: any message keeps the link alive.
        }

        /// <summary>Applies a radio edit sent back by the server to the network; false if nothing changed.</summary>
        private bool ApplyRadioChange(byte[] msg, byte[] payload)
        {
            // Radio ID 0 stands for the master radio itself; the other IDs are looked up among its
            // radios.
            var master = mesh?.MasterRadios.FirstOrDefault();
            if (master == null)
                return false;
            uint id = (uint)GetRadioFromRadioTypeMessage(msg);
            lock (Utils._locker)
            {
                BaseRadio radio = id == 0 ? master : (BaseRadio)master.Radios.FirstOrDefault(x => x.RadioID == id);
                if (IsMessageOfType(msg, TypeRadioAdded))
                {
                    // An add for an ID that is already present changes nothing; this includes ID
                    // 0, which always finds the master.
                    if (radio != null)
                        return false;
                    // As the server adds it (and Codec a radio it finds).
                    master.AddRadio(id, Resources.LabelRadioNameAddedAutomatically, Utils.GetLatNewRadio(), Utils.GetLonNewRadio());
                    return true;
                }
                if (radio == null)
                    return false;
                if (IsMessageOfType(msg, TypeRadioNameChanged))
                    radio.Name = Encoding.UTF8.GetString(GetPayloadFromRadioTypeMessage(msg));
                else if (IsMessageOfType(msg, TypeRadioPositionChanged))
                {
                    // The coordinates are doubles at byte offsets 4 and 12, so the payload needs
                    // at least 20 bytes.
                    radio.Lat = BitConverter.ToDouble(payload, 4);
                    radio.Lon = BitConverter.ToDouble(payload, 12);
                }
                else if (IsMessageOfType(msg, TypeRadioIDChanged))
                    radio.RadioID = (uint)GetNewRadioIDFromRadioTypeMessage(msg);
                else if (IsMessageOfType(msg, TypeRadioAntennaChanged))
                    radio.AntennaType = GetNewRadioAntennaFromRadioTypeMessage(msg);
                else if (IsMessageOfType(msg, TypeRadioRemoved) && radio is Radio removed)
                    master.Radios.Remove(removed);
                else
                    return false;
            }
            // Only the branches that applied a change get here; the unknown types and the missing
            // radios have already returned false.
            return true;
        }

        /// <summary>
        /// A frame of the master radio forwarded by the server: decoded into the network with Codec
        /// and reported as the radio's ID (0 the master), or -1 for an event.
        /// </summary>
        private void HandleControllerFrame(byte[] frame)
        {
            // Frames that arrive before any network is loaded are dropped.
            var master = mesh?.MasterRadios.FirstOrDefault();
            if (master == null)
                return;
            string decoded = "", packageIn = "";
            uint remoteRead = 0, newRadio = 0;
            byte[] response = null;
            // The server itself sends the follow-up reads and answers (remoteRead, response).
            int result = codec.handleMessage(frame, master, ref decoded, ref packageIn, ref remoteRead, ref newRadio, ref response);

            Post(() =>
            {
                if (!string.IsNullOrEmpty(packageIn))
                {
                    PackageIn = packageIn;
                    // The log line is "< ", the radio ID when the result is not negative, and the
                    // frame text; for example result 5 gives "< 5 …", and result -1 gives "<  …".
                    AddLog(ref _ComLog, nameof(ComLog), "< " + (result >= 0 ? result.ToString() : "") + " " + packageIn);
                }
                // -20 shows the decoded text in the status bar; -1 and -2 add it to the event log;
                // other negative results only log the frame.
                if (result == -20)
                    StatusBarMessage = decoded;
                else if ((result == -1 || result == -2) && !string.IsNullOrEmpty(decoded))
                    AddLog(ref _EventLog, nameof(EventLog), decoded);
            });
            // -1 and -2 are both reported as -1, the event code, so the screens need only one
            // event case.
            if (result >= 0)
                Raise(result);
            else if (result == -1 || result == -2)
                Raise(-1);
        }

        /// <summary>
        /// Takes the backing field by reference and then notifies by name, because writing the
        /// field does not go through the property setter; it is only called from actions posted to
        /// the dispatcher.
        /// </summary>
        private void AddLog(ref string log, string name, string line)
        {
            // Each entry gets a time prefix and its own line.
            log = (log ?? "") + DateTime.Now.ToString("HH:mm:ss ") + line + Environment.NewLine;
            // Keeps only the last LogSize characters; for example, a log of 30,010 characters
            // loses its first 10.
            if (log.Length > LogSize)
                log = log.Substring(log.Length - LogSize);
            Notify(name);
        }
    }
}
