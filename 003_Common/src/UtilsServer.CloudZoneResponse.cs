/*
 * Turns a panel's reply about one zone into a get_zona answer, or into a "wrong command" error. It
 * is sent in a respNM envelope only when comCloud is set and its state is "connected". All fields
 * are read at fixed offsets from byte 8, and the name runs through byte 32. A shorter reply, or a
 * code beyond the name arrays, throws. That exception is caught and logged without an answer.
 */
namespace Common
{
	using Common.Logs;
    using System;
	using System.Text;
	using System.Windows;
	using System.Net.NetworkInformation;
    using Common.Mesh;

    public static partial class UtilsServer
    {
        public static void enviaRespZonaGetCloud(Common.Mesh.Radio radio, byte[] data)
        {
            try
            {
                if (comCloud == null) return;
                dynamic state = comCloud.GetConnectCloud();
                if (state.state != "connected") return;
                dynamic json = new Newtonsoft.Json.Linq.JObject();
                int askByte = 8; // Primeiro byte do conteúdo

                //tem erro
                if (data[askByte + 0x00] > 0)  // Resultado
                {
                    // Result 1 means an invalid zone and 2 a wrong password. Every other nonzero
                    // value is reported as no permission.
                    json.cmd = "wrong command";
                    if (data[askByte + 0x00] == 2)
                    {
                        json.error = "wrong password";
                    }
                    else if (data[askByte + 0x00] == 1)
                    {
                        json.error = "invalid zone";
                    }
                    else
                    {
                        json.error = "no permission";
                    }
                }
                else  // Sem erro
                {
                    // The name is a fixed 16-byte ASCII field. Only NUL padding is trimmed from
                    // its ends.
                    string name = System.Text.Encoding.ASCII.GetString(data, askByte + 0x09, 16).Trim('\0');
                    // The larger of the TX and RX bytes is used, and both are reported below as
                    // negative values. For example, 85 gives (120-85)*10/6 = 58.33, which rounds
                    // up to 59. A byte of 60 or less gives 100 or more and is capped at 100.
                    decimal rssiLevel = data[askByte + 0x07] < data[askByte + 0x08] ? data[askByte + 0x08] : data[askByte + 0x07];
                    rssiLevel = (120 - rssiLevel) * 10 / 6;
                    rssiLevel = rssiLevel > 100 ? 100 : Math.Ceiling(rssiLevel);
                    json.cmd = "get_zona";
                    // The zone, partition and device bytes are zero-based, so the zone and
                    // partition values get 1 added.
                    json.zona = data[askByte + 0x01] + 1;
                    json.tipo = ZONE_TIPO_ARRAY[data[askByte + 0x02]];
                    json.particao = data[askByte + 0x03] + 1;
                    // Bit 0 of the flag byte picks the open/closed text. Bits 1 to 7 are tamper,
                    // low battery, supervision, triggered, bypassed, forced and enabled, in that
                    // order.
                    json.status = ZONE_STATUS_ARRAY[data[askByte + 0x04] & 0x01];
                    json.tamper = (data[askByte + 0x04] & 0x02) == 0x02;
                    json.lowBat = (data[askByte + 0x04] & 0x04) == 0x04;
                    json.supervisao = (data[askByte + 0x04] & 0x08) == 0x08;
                    json.disparado = (data[askByte + 0x04] & 0x010) == 0x010;
                    json.bypassed = (data[askByte + 0x04] & 0x020) == 0x020;
                    json.forced = (data[askByte + 0x04] & 0x040) == 0x040;
                    json.enabled = (data[askByte + 0x04] & 0x080) == 0x080;
                    json.dispositivo = DISP_TIPO_ARRAY[data[askByte + 0x05]];
                    json.bat = data[askByte + 0x06];
                    json.rssi = (uint)rssiLevel;
                    json.rssiTx = -data[askByte + 0x07];
                    json.rssiRx = -data[askByte + 0x08];
                    json.name = name;
                }

                dynamic content = new Newtonsoft.Json.Linq.JObject();
                content.cmd = "respNM";
                content.mac_addr = state.macControladora;
                content.radioID = radio.RadioID;
                content.resultNM = json;
                string text = Newtonsoft.Json.JsonConvert.SerializeObject(content);

                comCloud.SendCloud(text);
            }
            catch
            {
                AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespZonaGetCloud(Radio radio, int npart)");
            }
        }
    }
}
