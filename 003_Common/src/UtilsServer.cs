/*
 * Builds a JSON report of a radio's central partition states and sends it to the cloud. It does
 * this only when a cloud link exists and reports "connected". The report goes inside a "respNM"
 * envelope carrying the controller MAC and radio ID. Any exception is logged instead of thrown.
 */
using Common.Communication;
using Common.Mesh;
using System;
using Newtonsoft.Json;
using Common.CommunicationEngServerCloud;
using Newtonsoft.Json.Linq;
using Common.Logs;

namespace Common
{
    static public partial class UtilsServer
    {
        /// <summary>
        /// npart must not exceed the Partitions count; a larger value throws, and the catch below
        /// absorbs it.
        /// </summary>
        static public void enviaRespPartitionsCloud(Radio radio, int npart)
        {
            try
            {
                if (comCloud != null)
                {
                    var aux = comCloud.GetConnectCloud();
                    // Any other state sends nothing and gives no signal to the caller.
                    if (aux.state == "connected")
                    {
                        dynamic resp = new JObject();

                        var j = new JArray();

                        for (int i = 0; i < npart; i++)
                        {
                            dynamic partition = new JObject();
                            // Ids are 1-based, so index 0 becomes id 1.
                            partition.id = i + 1;
                            int s = (int)radio.LorrevioCentral.Partitions[i].Status;
                            // Partitions with status 0 are skipped, so the ids in the array can
                            // have gaps.
                            if (s == 0) continue;
                            string state = Communication.Definitions.PartitionStateCloud[s];
                            // When the state contains "triggered", the last 9 characters (the
                            // length of "triggered") are dropped; disparada keeps the triggered
                            // flag.
                            partition.status = state.Contains("triggered") ? state.Substring(0, state.Length - 9) : state;
                            partition.disparada = state.Contains("triggered");
                            j.Add(partition);
                        }
                        resp.cmd = "get_status_particoes";
                        resp.result = j;

                        dynamic msgJson = new JObject();
                        msgJson.cmd = "respNM";
                        msgJson.mac_addr = aux.macControladora;
                        msgJson.radioID = radio.RadioID;
                        msgJson.resultNM = resp;
                        string result = JsonConvert.SerializeObject(msgJson);
                        comCloud.SendCloud(result);
                    }
                }
            }
            catch
            {
                // This also catches index and lookup failures from the loop.
                AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespPartitionsCloud(Radio radio, int npart)");
            }

        }

    }
}
