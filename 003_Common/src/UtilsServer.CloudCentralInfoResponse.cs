/*
 * Builds a get_model reply for the cloud from a central's info packet. The payload starts at byte
 * 8 and gives the hardware and firmware versions, a timestamp, a product index into ProductParams,
 * a six-byte MAC and a list of account codes. These are packed into JSON, wrapped in a respNM
 * envelope with the controller's MAC and the radio ID, and sent through comCloud. The static
 * comCloud connection is shared with the other UtilsServer parts, and the reply goes out only
 * while it reports connected.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Common.CommunicationEngServerCloud;

using System.Windows;

namespace Common
{
    public static partial class UtilsServer
    {
        public static ConnectionCloud comCloud { get; set; } = null;
        public struct ProductParams_t
        {
            public char[] model_id;
            public char[] model_id_old;
            public string model_string;
            public int zones;
            public int partitions;
            public int users;
            public int pgms;
            public Modelo modelo;
            public int BellsNumber;
            public int WireZonesNumber;
            public int KeypadsNumber;
            public int WireKeypadsNumber;
            public bool GprsSupported;
            public bool OnboardKeypad;
        }

        public static void enviaRespCentralInfoCloud(Mesh.Radio radio, byte[] data)
        {

            try
            {
                const int start_payload = 8; // Indice 8 is where start the payload

                if (comCloud == null) return;
                dynamic conexCloud = comCloud.GetConnectCloud();
                if (conexCloud.state != "connected") return;
                dynamic jsonPacket = new JObject();
                // Byte 25 selects the product entry whose model string is reported.
                int indxProd = data[start_payload + 17]; // Indice 25
                jsonPacket.cmd = "get_model";
                jsonPacket.model = ProductParams[indxProd].model_string; // Model 
                jsonPacket.comunicacao = "controller"; // Comunication protocol  
                // For example, values 2 and 1 in bytes 8 and 9 give hw_version "2.1"; bytes 10 to
                // 12 make a three-part firmware version the same way.
                jsonPacket.hw_version = "" + data[start_payload] + "." + data[start_payload + 1];
                jsonPacket.fw_version = "" + data[start_payload + 2] + "." + data[start_payload + 3] + "." + data[start_payload + 4];
                // Bytes 17 to 20, low byte first.
                jsonPacket.timestamp = Utils.ArrayToInt(data, start_payload + 9);
                // The MAC is built from byte 23 down to byte 18, so bytes 01 02 03 04 05 06 there
                // become "06:05:04:03:02:01".
                jsonPacket.mac_addr = data[start_payload + 18 + 5].ToString("X2");

                for (int i = 4; i >= 0; i--)
                {
                    string macp = ":" + data[start_payload + 18 + i].ToString("X2");
                    jsonPacket.mac_addr += macp;
                }
                if (data.Length >= (start_payload + 24))
                {
                    int partition = 1;
                    JArray contas = new JArray();
                    // Accounts are read in byte pairs from byte 32, and the last five bytes of the
                    // packet are never read as accounts.
                    for (int j = (start_payload + 24); j < data.Length - 5; j += 2)
                    {
                        // Each pair is low byte first and shown as four hex digits, so 0x34 then
                        // 0x12 gives "1234". Zero accounts are skipped without advancing the
                        // partition number, so partitions stay numbered consecutively over the
                        // listed accounts.
                        string stringConta = data[j + 1].ToString("X2") + data[j].ToString("X2");
                        if (stringConta == "0000") continue;// Algumas vezes estava retornando "0000", por alguma bizarrisse
                        dynamic estatus = new JObject();
                        estatus.particao = partition;
                        estatus.conta = stringConta;
                        contas.Add(estatus);
                        partition++;
                    }
                    jsonPacket.contas = contas;
                }
                dynamic respNM = new JObject();
                respNM.cmd = "respNM";
                respNM.mac_addr = conexCloud.macControladora;
                respNM.radioID = radio.RadioID;
                respNM.resultNM = jsonPacket;
                string jsonString;
                jsonString = JsonConvert.SerializeObject(respNM);
                comCloud.SendCloud(jsonString);
            }
            catch
            {
                Logs.AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespTroubleCloud(Mesh.Radio radio, byte[] data)");
            }
        }
    }
}
