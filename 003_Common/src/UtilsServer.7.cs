using Common.Configuration;
using Common.Conversions;
using Common.Logs;
using Common.Mesh;
using Common.Objects;
using Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Data.SQLite;

using static Common.Conversoes;
using Common.Utils.Logs;

using Common.Communication;
using Common.Maps;
using Common.Objects.Wsn;

using static Common.Configuration.Constants.FieldDefinitions;
using static Common.Conversions.Conversions;
using static Common.FaultCodes.FaultCode.MessageError;
using static Common.Layers.Sequences;
using Common.Utils.InfoUtils;
using Common.Layers;
using Common.Configuration.Constants;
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
                    if (pgmStatus == 0) continue;
                    string pgmsFlagsStrStatus = Common.Communication.Definitions.PgmStateCloud[pgmStatus];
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
