/*
 * Answers a cloud request to switch a PGM, using the panel's reply bytes and the return message ms
 * that the decoder picked for it. ms is compared with resource strings: the ACK text gives an
 * update_pgm answer with the PGM number and its new state, and any other text gives an update_pgm
 * answer with an error. The answer is sent inside a respNM envelope only when comCloud is set and
 * its state is "connected".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using Common.Logs;
using Common.Mesh;
using Common.Properties;
using Common.CommunicationEngServerCloud;
using Common.Communication;

namespace Common
{
    public static partial class UtilsServer
    {
        public static void enviaRespPGMsSetCloud(Common.Mesh.Radio radio, byte[] data, string ms)
        {
            try
            {
                // Byte 9 is the zero-based PGM index, so 0 is reported as pgm 1. Byte 10 is 1 when
                // the PGM was turned on. Both are read before the connection check, so a reply
                // shorter than 11 bytes is logged even when the cloud is closed.
                int pgm = data[9] + 1;
                bool ativada = data[10] == 1;
                if (comCloud == null)
                    return;
                dynamic connectionInfo = comCloud.GetConnectCloud();

                if (connectionInfo.state != "connected")
                    return;

                dynamic respPgmSetCloud = new JObject();
                dynamic pgms = new JArray();

                //sucesso
                if (ms == Resources.LorrevioReturnMessageACK)
                {
                    respPgmSetCloud.cmd = "update_pgm";
                    respPgmSetCloud.pgm = pgm;
                    respPgmSetCloud.ativada = ativada;
                }
                //Erros
                else
                {
                    respPgmSetCloud.cmd = "update_pgm";
                    // Only the three PGM error texts have their own codes; any other non-ACK
                    // message is reported as "no permission".
                    if (ms == Resources.LorrevioReturnPgmSenhaInvalida)
                    {
                        respPgmSetCloud.error = "wrong password";
                    }
                    else if (ms == Resources.LorrevioReturnPgmInvalida)
                    {
                        respPgmSetCloud.error = "invalid pgm";
                    }
                    else if (ms == Resources.LorrevioReturnPgmFalhaIndefinida)
                    {
                        respPgmSetCloud.error = "indefined pgm";
                    }
                    else
                    {
                        respPgmSetCloud.error = "no permission";
                    }
                }

                // Every cloud answer uses this envelope. The cloud matches the answer by the
                // controller's MAC and the radio ID.
                dynamic respNM = new JObject();
                respNM.cmd = "respNM";
                respNM.mac_addr = connectionInfo.macControladora;
                respNM.radioID = radio.RadioID;
                respNM.resultNM = respPgmSetCloud;

                string jsonCloud = JsonConvert.SerializeObject(respNM);

                comCloud.SendCloud(jsonCloud);
            }
            catch
            {
                AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespBypassSetCloud(Mesh.Radio radio, byte[] data, string ms )");
            }
        }
    }
}
