/*
 * Answers a cloud arm or disarm request after the panel replies. The state the cloud asked for
 * must already be stored for this radio in RadiosCmdPart through guardaTipoCmdPartCloud. Without
 * that entry, no answer is sent. The entry is not removed here, so a later reply for the same
 * radio reuses it until guardaTipoCmdPartCloud replaces it. The ACK message echoes the stored
 * state; any other message becomes an error with the action that was attempted.
 */
using AutoMapper;
using Common.CommunicationEngServerCloud;
using Common.Logs;
using Common.Mesh;
using Common.Properties;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data.SQLite;
using System.IO.Compression;
using System.Net.NetworkInformation;

namespace Common
{
    public static partial class UtilsServer
    {
        public static void enviaRespPartSetCloud(Radio radio, int partMasc, string ms)
        {
            try
            {
                // The lowest set bit among the low eight bits gives the 1-based partition. For
                // example, mask 0x06 gives part 2. Mask 0 stays 0, so the part field is left out.
                // A mask with only higher bits, such as 0x100, keeps its raw value 256.
                int part = partMasc;
                for (int i = 0; i < 8; i++)
                {
                    if (((partMasc >> i) & 1) == 1)
                    {
                        part = i + 1;
                        break;
                    }
                }
                if (comCloud == null)
                    return;
                dynamic obj = comCloud.GetConnectCloud();
                if (obj.state != "connected")
                    return;
                // Find returns a default RadioCmd when no entry matches. Its radioID is 0, which
                // the next check treats as "no request pending".
                UtilsServer.RadioCmd radioCmd = RadiosCmdPart.Find(x => x.radioID == (int)radio.RadioID);
                if (radioCmd.radioID == 0)
                    return;
                dynamic jobject = new JObject();
                if (ms == Resources.LorrevioReturnMessageACK)
                {
                    jobject.cmd = "update_partition";
                    if (part > 0)
                        jobject.part = part;
                    // The status is the text stored by guardaTipoCmdPartCloud, not a state read
                    // from the panel's reply.
                    jobject.status = radioCmd.status;
                }
                else
                {
                    jobject.cmd = "update_partition";
                    if (part > 0)
                        jobject.part = part;
                    if (ms == Resources.LorrevioReturnParticaoSenhaInvalida)
                        jobject.error = "wrong password";
                    else if (ms == Resources.LorrevioReturnParticaoInvalida)
                        jobject.error = "invalid partition";
                    else if (ms == Resources.LorrevioReturnParticaoJaDesarmada)
                        jobject.error = "already disarmed";
                    else if (ms == Resources.LorrevioReturnParticaoJaArmada)
                        jobject.error = "already armed";
                    else if (ms == Resources.LorrevioReturnParticaoZonaAberta)
                        jobject.error = "open zone";
                    else
                        jobject.error = "no permission";
                    // Only the stored status "desarmada" counts as a disarm. Any other stored
                    // status is reported as an arm attempt.
                    jobject.action = !(radioCmd.status == "desarmada") ? "arma_particao" : "desarma_particao";
                }
                dynamic target = new JObject();
                target.cmd = "respNM";
                target.mac_addr = obj.macControladora;
                target.radioID = radio.RadioID;
                target.resultNM = jobject;
                string s = JsonConvert.SerializeObject(target);
                comCloud.SendCloud(s);
            }
            catch
            {
                AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespPartSetCloud(Radio radio, string ms)");
            }
        }
    }
}
