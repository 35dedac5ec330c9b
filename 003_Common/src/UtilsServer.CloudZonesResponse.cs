/*
 * Reports one radio's zone states to the cloud link, but only when that link says it is connected.
 * Nonzero zone statuses are mapped through a cloud state table, and "trigg" or "byp" markers in
 * the mapped text become boolean flags. The list is wrapped in a respNM envelope with the
 * controller MAC and radio ID, then serialized and sent.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Common
{
    public static partial class UtilsServer
    {
        public static void enviaRespZonasCloud(Common.Mesh.Radio radio, int nzonas)
        {
            try
            {
                if (comCloud == null) return;

                dynamic conCloud = comCloud.GetConnectCloud();

                if ((conCloud.state != "connected")) return;

                dynamic Resp = new JObject();
                dynamic Zonas = new JArray();
                for (int i = 0; i < nzonas; i++)
                {
                    dynamic Zona = new JObject();
                    Zona.zona = i + 1;
                    int status = (int)radio.LorrevioCentral.Zones[i].Status;
                    // Zones with status 0 are left out, so the array can hold fewer than nzonas
                    // entries.
                    if (status == 0) { continue; }
                    string valor = Common.Communication.Definitions.ZoneStateCloud[status];
                    if (valor.IndexOf("trigg") > -1)
                    {
                        // For a mapped value such as "opentrigg", status becomes "open" and
                        // disparada becomes true.
                        Zona.status = valor.Substring(0, valor.IndexOf("trigg"));
                        Zona.disparada = true;
                    }
                    else if (valor.IndexOf("byp") > -1)
                    {
                        Zona.status = valor.Substring(0, valor.IndexOf("byp"));
                        Zona.disparada = false;
                    }
                    else
                    {
                        Zona.status = valor;
                        Zona.disparada = false;
                    }
                    // This is set even when the text was cut at "trigg", so both flags can be
                    // true.
                    Zona.bypass = (valor.IndexOf("byp") > -1) ? true : false;
                    Zonas.Add(Zona);
                }
                Resp.cmd = "get_status_zonas";
                Resp.result = Zonas;
                dynamic RespNM = new JObject();
                RespNM.cmd = "respNM";
                RespNM.mac_addr = conCloud.macControladora;
                RespNM.radioID = radio.RadioID;
                RespNM.resultNM = Resp;
                string str = JsonConvert.SerializeObject(RespNM);
                comCloud.SendCloud(str);
            }
            catch
            {
                 // Any exception, such as an index past the zone list, is logged and nothing is
                 // sent.
                 Common.Logs.AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespZonasCloud(Radio radio, int nzonas)");
            }
        }
    }
}
