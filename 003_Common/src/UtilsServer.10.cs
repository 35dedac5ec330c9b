using Common.Dao;
using Common.Entities;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Common.CommunicationEngServerCloud;

using System.Windows;

namespace Common
{
    public static class UtilsServer
    {
        public static ConnectionCloud comCloud { get; set; } = null;
        public struct ProductParams_t
        {
            public char[] model_id;
            public char[] model_id_old;
            public string model_string;
        }
        public static ProductParams_t[] ProductParams = new ProductParams_t[]
        {
            new ProductParams_t() { model_id = new char[]{(char)0x01,(char)0x02,(char)0x02,(char)0x01}, model_id_old =new char[]{(char)0x01,(char)0x02,(char)0x02,(char)0x01}, model_string="IMPTAI_EACD40" },
            new ProductParams_t() { model_id = new char[]{(char)0x01,(char)0x02,(char)0x02,(char)0x02}, model_id_old =new char[]{(char)0x01,(char)0x04,(char)0x02,(char)0x02}, model_string="IMPTAI_EACD60" },
            new ProductParams_t() { model_id = new char[]{(char)0x01,(char)0x02,(char)0x02,(char)0x03}, model_id_old = null, model_string="WEMS_IMPACT_D" },
            new ProductParams_t() { model_id = new char[]{(char)0x01,(char)0x02,(char)0x02,(char)0x04}, model_id_old = null, model_string="IMPTAI_EACD31"},//new edition (charger without BLT)
            new ProductParams_t() { model_id = new char[]{(char)0x01,(char)0x02,(char)0x02,(char)0x05}, model_id_old = null, model_string="IMPTAI_EACD31HD_V1.0"},//new edition (charger without BLT)
            new ProductParams_t() { model_id = new char[]{(char)0x01,(char)0x02,(char)0x02,(char)0x06}, model_id_old = null, model_string="IMPTAI_EACD31HD_V2.0"},//new edition (with I.A.)

        };

        public static void enviaRespCentralInfoCloud(Mesh.Radio radio, byte[] data)
        {

            try
            {
                const int start_payload = 8; // Indice 8 is where start the payload

                if (comCloud == null) return;
                dynamic conexCloud = comCloud.GetConnectCloud();
                if (conexCloud.state != "connected") return;
                dynamic jsonPacket = new JObject();
                int indxProd = data[start_payload + 17]; // Indice 25
                jsonPacket.cmd = "get_model";
                jsonPacket.model = ProductParams[indxProd].model_string; // Model 
                jsonPacket.comunicacao = "controller"; // Comunication protocol  
                jsonPacket.hw_version = "" + data[start_payload] + "." + data[start_payload + 1];
                jsonPacket.fw_version = "" + data[start_payload + 2] + "." + data[start_payload + 3] + "." + data[start_payload + 4];
                jsonPacket.timestamp = Utils.ArrayToInt(data, start_payload + 9);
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
                    for (int j = (start_payload + 24); j < data.Length - 5; j += 2)
                    {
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
                dynamic jsonPacket1 = new JObject();
                jsonPacket1.cmd = "respNM";
                jsonPacket1.mac_addr = conexCloud.macControladora;
                jsonPacket1.radioID = radio.RadioID;
                jsonPacket1.resultNM = jsonPacket;
                string jsonString;
                jsonString = JsonConvert.SerializeObject(jsonPacket1);
                comCloud.SendCloud(jsonString);
            }
            catch
            {
                Logs.AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespTroubleCloud(Mesh.Radio radio, byte[] data)");
            }
        }
    }
}
