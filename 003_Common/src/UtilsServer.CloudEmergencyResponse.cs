/*
 * Turns a panel's reply to a cloud emergency command into a cloud answer and sends it, but only
 * when comCloud is set and its state is "connected". Byte 8 holds the result code and, on success,
 * byte 6 names the emergency. The answer is wrapped in the respNM envelope with the controller's
 * MAC and the radio ID. Any exception, such as a reply too short to reach byte 8, is caught and
 * logged, and then no answer is sent.
 */
using Common.Logs;
using Common.Mesh;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;

namespace Common
{
    public static partial class UtilsServer
    {
        public static void enviaRespEmergenciasCloud(Mesh.Radio radio, byte[] data)
        {
            try
            {
                if (comCloud == null)
                    return;
                dynamic stateConnectCloud = comCloud.GetConnectCloud();
                if (stateConnectCloud.state == "connected")
                {
                    dynamic resp = new JObject();
                    int indexByte = 8;

                    // Any nonzero result is an error: 2 is reported as a wrong password and every
                    // other nonzero code as no permission.
                    if (data[indexByte] != 0)
                    {
                        resp.cmd = "wrong command";
                        if (data[indexByte] == 2)
                            resp.error = "wrong password";
                        else
                            resp.error = "no permission";
                    }
                    else
                    {
                        resp.result = "ok";
                        // Byte 6 values 0 to 3 map to the four emergency names. Any other value
                        // leaves cmd unset, so the answer carries only result "ok".
                        if (data[6] == 0)
                            resp.cmd = "audible_panic";
                        else if (data[6] == 1)
                            resp.cmd = "silent_panic";
                        else if (data[6] == 2)
                            resp.cmd = "cancel_siren";
                        else if (data[6] == 3)
                            resp.cmd = "medic";
                    }
                    dynamic respNM = new JObject();
                    respNM.cmd = "respNM";
                    respNM.mac_addr = stateConnectCloud.macControladora;
                    respNM.radioID = radio.RadioID;
                    respNM.resultNM = resp;
                    string jsonResp = JsonConvert.SerializeObject(respNM);
                    comCloud.SendCloud(jsonResp);
                }
            }
            catch
            {
                AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespTroubleCloud(Mesh.Radio radio, byte[] data)");
            }
        }
    }
}
