/*
 * Builds the get_pgm answer from the PGM statuses already stored on the radio's Lorrevio panel,
 * not from the reply bytes. It is sent only when comCloud is set and its state is "connected". An
 * npgm larger than the PGM list throws, and the exception is caught and logged.
 */
using Common.Logs;
using Common.Mesh;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Data.SQLite;


using Common.Communication;

using Common.CommunicationEngServerCloud;

namespace Common
{
    public static partial class UtilsServer
    {
        public static void enviaRespPGMsCloud(Radio radio, int npgm)
        {
            try
            {
                if (comCloud == null) return;

                dynamic conn = comCloud.GetConnectCloud();
                if (conn.state != "connected") return;

                dynamic jsoncloud = new JObject();
                JArray jarraypgm = new JArray();
                for (int i = 0; i < npgm; i++)
                {
                    dynamic jpgm = new JObject();
                    jpgm.pgm = i + 1;
                    int pgmStatus = (int)radio.LorrevioCentral.PGMs[i].Status;
                    // A status of 0 drops the entry, so the list can be shorter than npgm. The
                    // kept entries keep their i+1 numbers, so gaps show which PGMs were left out.
                    if (pgmStatus == 0) continue;
                    string pgmsFlagsStrStatus = Common.Communication.Definitions.PgmStateCloud[pgmStatus];
                    // The Definitions.PgmStateCloud text sets the flag: any text that contains
                    // "desativada" gives false, and every other text gives true.
                    jpgm.ativada = pgmsFlagsStrStatus.Contains("desativada") ? false : true;
                    jarraypgm.Add(jpgm);
                }
                jsoncloud.cmd = "get_pgm";
                jsoncloud.result = jarraypgm;

                dynamic jsonResp = new JObject();
                jsonResp.cmd = "respNM";
                jsonResp.mac_addr = conn.macControladora;
                jsonResp.radioID = radio.RadioID;
                jsonResp.resultNM = jsoncloud;
                string resp = JsonConvert.SerializeObject(jsonResp);
                comCloud.SendCloud(resp);
            }
            catch { AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespPGMsCloud(Radio radio, int npgm)"); }
        }

    }
}
