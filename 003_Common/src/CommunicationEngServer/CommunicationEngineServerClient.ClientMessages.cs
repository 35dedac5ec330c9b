/*
 * Dispatches each framed message from a GUI client and applies the network edits it carries.
 * HandleClientMessage answers login, ping, version and server-time requests on any connection, and
 * handles everything else only after Login has set LoggedIn on the client. Edits to radios, users
 * and the inter-message interval change the shared mesh or users list under Utils._locker. They
 * are then persisted and rebroadcast to every logged-in client, so the sender also receives its
 * own change back. Queued packets go to the first CommunicationEngine in comList, and the
 * repeated-radios query is answered from the events stored on the master radios.
 */
using AutoMapper;
using Common.Communication;
using Common.DB;
using Common.Logs;
using Common.MeshDB;
using Common.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.CommunicationEngServer
{
    public partial class CommunicationEngineServerClient
    {
        #region Client messages
        /// <summary>
        /// Runs on the sending client's receive thread, so an exception thrown here is logged by
        /// ReceiveLoop and the next message is still read. The branches are tested in order, so the
        /// login, ping, version and time branches must stay above the LoggedIn test to work before
        /// login.
        /// </summary>
        private void HandleClientMessage(ClientConnection client, byte[] msg)
        {
            // Anything that is not a client-server protocol message is dropped with no reply and
            // no log entry.
            if (!ClientServerProtocol.IsClientServerMessage(msg))
                return;

            // Login, ping, version and server time are answered before login too
            if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeMesh) || ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeMeshSmall))
                Login(client, msg);
            else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeClientPing))
                Send(client, ClientServerProtocol.NewServerPong());
            else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeInfoNMServerVersion))
                Send(client, ClientServerProtocol.NewNMServerVersionResp(CommonInfoAssembly.VersionNMServerCommon ?? ""));
            else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeGetServerTimeInfo))
            {
                string currentTime;
                // Only the built message is sent; the time string returned through currentTime is
                // not used here.
                Send(client, ClientServerProtocol.NewServerTimeInfo(out currentTime));
            }
            else if (!client.LoggedIn)
                return;
            else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeQueue))
                EnqueuePackets(msg);
            else if (ClientServerProtocol.IsActionCleanupQueue(msg))
                comList?.FirstOrDefault()?.CleanupQueue();
            else if (ClientServerProtocol.IsMessageOfClass(msg, ClientServerProtocol.TypeRadioNameChanged))
                RadioChanged(msg);
            else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeUsers))
                UsersChanged(msg);
            else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeMasterInterMessageInterval))
                InterMessageIntervalChanged(msg);
            else if (ClientServerProtocol.IsMessageOfClass(msg, ClientServerProtocol.TypeAutomation))
                AutomationMessage(client, msg);
            else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeInfoNMServerRadiosRepet))
                Send(client, ClientServerProtocol.NewNMServerRadiosRepetResp(RepeatedRadiosJson()));
            else
                AppEventSource.Log.UnknowMessage("GUI client " + client.User + ": " + BitConverter.ToString(msg.Take(8).ToArray()));
        }

        // The packets a client queued go to the radios through the master link
        private void EnqueuePackets(byte[] msg)
        {
            // Only the first engine in comList is used, even when there are several.
            var com = comList?.FirstOrDefault();
            // The payload must deserialize to a List<packet>; any other type becomes null through
            // the as cast, and then nothing is sent.
            var packets = Utils.Deserialize(ClientServerProtocol.GetPayloadFromMessage(msg)) as List<packet>;
            if (com == null || packets == null)
                return;
            // Entries with a null Packet are skipped; the rest go out in list order, each to its
            // own RadioID.
            foreach (var p in packets.Where(x => x.Packet != null))
                com.sendMessage(p.RadioID, p.Packet);
        }
        #endregion

        #region Network edits
        /// <summary>
        /// The lookup and the edit both run under Utils._locker. Saving and broadcasting happen
        /// after the lock is released and only when an edit took effect, and the broadcast is the
        /// client's original message.
        /// </summary>
        private void RadioChanged(byte[] msg)
        {
            int radioID = ClientServerProtocol.GetRadioFromRadioTypeMessage(msg);
            bool changed = false;
            lock (Utils._locker)
            {
                // Only additions use the master, and they always go to the first one.
                var master = mesh.MasterRadios.FirstOrDefault();
                BaseRadio radio = FindRadio(radioID);
                if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeRadioAdded))
                {
                    if (master != null && radio == null)
                    {
                        master.AddRadio((uint)radioID, Resources.LabelRadioNameAddedAutomatically, Utils.GetLatNewRadio(), Utils.GetLonNewRadio(), null);
                        // The addition counts as a change only if the radio can be found
                        // afterwards.
                        changed = FindRadio(radioID) != null;
                    }
                }
                else if (radio == null)
                    AppEventSource.Log.UnknowRadio("GUI client edit of radio " + radioID);
                else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeRadioNameChanged))
                {
                    // The radio-type payload here is the new name, encoded as UTF-8.
                    radio.Name = Encoding.UTF8.GetString(ClientServerProtocol.GetPayloadFromRadioTypeMessage(msg));
                    changed = true;
                }
                else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeRadioPositionChanged))
                {
                    // The payload holds two doubles in BitConverter's byte order, latitude at
                    // offset 0 and longitude at offset 8, so it needs at least 16 bytes.
                    var position = ClientServerProtocol.GetPayloadFromRadioTypeMessage(msg);
                    radio.Lat = BitConverter.ToDouble(position, 0);
                    radio.Lon = BitConverter.ToDouble(position, 8);
                    changed = true;
                }
                else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeRadioAntennaChanged))
                {
                    radio.AntennaType = ClientServerProtocol.GetNewRadioAntennaFromRadioTypeMessage(msg);
                    changed = true;
                }
                else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeRadioIDChanged))
                {
                    int newID = ClientServerProtocol.GetNewRadioIDFromRadioTypeMessage(msg);
                    // The new ID must be in 1..1023 and not already in use, and only a Radio is
                    // renumbered. For example, 1024, or an ID another radio already holds, leaves
                    // everything unchanged and nothing is saved.
                    if (radio is Radio && newID > 0 && newID < 1024 && FindRadio(newID) == null)
                    {
                        radio.RadioID = (uint)newID;
                        changed = true;
                    }
                }
                else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeRadioRemoved))
                {
                    // The radio is removed from its owning master's list; a BaseRadio that is not
                    // a Radio stays in place and nothing is saved.
                    var r = radio as Radio;
                    if (r != null)
                        changed = r.MasterRd.Radios.Remove(r);
                }
            }
            if (changed)
                SaveAndBroadcast(msg);
        }

        // A radio, or the master radio for its ID (0)
        private BaseRadio FindRadio(int radioID)
        {
            // Masters are scanned in order, and each master's own ID is compared before its
            // radios, so the first match wins.
            foreach (var master in mesh.MasterRadios)
            {
                if (master.RadioID == radioID)
                    return master;
                var radio = master.Radios.FirstOrDefault(x => x.RadioID == radioID);
                if (radio != null)
                    return radio;
            }
            return null;
        }

        private void UsersChanged(byte[] msg)
        {
            // A payload that does not deserialize to a list of Mesh.UserAccount is ignored.
            var meshUsers = Utils.Deserialize(ClientServerProtocol.GetPayloadFromMessage(msg)) as List<Mesh.UserAccount>;
            if (meshUsers == null)
                return;
            // The received accounts replace the whole users list. The swap is done under the lock,
            // while saving and broadcasting a newly built users message run outside it.
            var newUsers = meshUsers.Select(x => Mapper.Map<Mesh.UserAccount, UserAccount>(x)).ToList();
            lock (Utils._locker)
                users = newUsers;
            Persistence.SaveUsers(newUsers);
            UpdateClientsGeneric(ClientServerProtocol.NewUsersMessage(newUsers));
        }

        private void InterMessageIntervalChanged(byte[] msg)
        {
            int interval = ClientServerProtocol.GetInterMessageIntervalTypeMessage(msg);
            lock (Utils._locker)
            {
                // Every master gets the same interval, and the change is always saved and
                // broadcast, even when the value did not change.
                foreach (var master in mesh.MasterRadios)
                    master.InterMessageInterval = interval;
            }
            SaveAndBroadcast(msg);
        }

        private void SaveAndBroadcast(byte[] msg)
        {
            // The timestamp is set under the lock. SaveNetwork then writes the mesh together with
            // the system settings and users, and clients are told only after that.
            lock (Utils._locker)
                mesh.LastUpdate = DateTime.Now;
            Persistence.SaveNetwork(mesh, Utils.systemSettings, users);
            UpdateClientsGeneric(msg);
        }
        #endregion

        #region Repeated radios
        // Radios that share an ID, an account or a unique ID, from the extended events received
        private string RepeatedRadiosJson()
        {
            List<Event> events;
            // The matching events are copied into a list under the lock, so the grouping below
            // works on that snapshot.
            lock (Utils._locker)
                events = mesh.MasterRadios.SelectMany(x => x.Events).Where(x => x.Source == CommunicationSource.Extended && x.UniqueID != null).ToList();

            // Each distinct (IDRadio, Account, UniqueID) triple becomes one entry, and Partition
            // is taken from the first event in its group.
            var radios = events.GroupBy(x => new { x.IDRadio, x.Account, x.UniqueID })
                .Select(g => new { IDRadio = Convert.ToInt32(g.Key.IDRadio), g.Key.Account, g.First().Partition, g.Key.UniqueID }).ToList();   // the ID as the window reads it back
            // An entry is listed under idradio when its ID has more than one UniqueID, under
            // account when its account has more than one, and under uniqueid when its UniqueID has
            // more than one ID. For example, ID 7 seen with UniqueIDs A and B puts both entries
            // under idradio, and one entry can appear in several lists.
            var result = new
            {
                idradio = radios.GroupBy(x => x.IDRadio).Where(g => g.Select(x => x.UniqueID).Distinct().Count() > 1).SelectMany(g => g),
                account = radios.GroupBy(x => x.Account).Where(g => g.Select(x => x.UniqueID).Distinct().Count() > 1).SelectMany(g => g),
                uniqueid = radios.GroupBy(x => x.UniqueID).Where(g => g.Select(x => x.IDRadio).Distinct().Count() > 1).SelectMany(g => g)
            };
            return JsonConvert.SerializeObject(result);
        }
        #endregion
    }
}
