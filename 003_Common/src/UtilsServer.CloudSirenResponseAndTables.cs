/*
 * Turns a siren reply frame from a mesh radio into a JSON message for the cloud connection, and
 * holds shared lookup tables for product models, zone types, zone states and device types. The
 * reply path reads a status byte and a command byte from the frame and builds an inner result
 * object. It wraps that result with the controller MAC and the radio ID under the "respNM" command
 * and sends it through comCloud. Nothing is sent when comCloud is null or its connection is not in
 * the "connected" state.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Common.Logs;
using Newtonsoft.Json;

namespace Common
{
    public static partial class UtilsServer
    {
        /// <summary>
        /// Frame layout read here: byte 6 selects the command (0 for get, 1 for set) and byte 8 is
        /// the result status. For a get, byte 9 is the host siren state, followed by up to seven
        /// 4-byte entries (state, TX RSSI, RX RSSI, battery level) starting at byte 10.
        /// </summary>
        public static void enviaRespSireneCloud(Common.Mesh.Radio radio, byte[] data)
        {
            try
            {
                // Returning early drops the reply silently, and no log entry is written for a
                // missing or disconnected cloud link.
                if (comCloud == null)
                    return;
                dynamic con = comCloud.GetConnectCloud();
                // con is dynamic, so a missing state member only shows up as a runtime exception,
                // which ends in the catch below.
                if (con.state != "connected")
                    return;

                dynamic msg = new JObject();
                // ch is the offset of the status byte, and every other field is addressed relative
                // to it.
                int ch = 8;
                // Any non-zero status reports an error instead of a result: 2 maps to "wrong
                // password" and every other non-zero value maps to "no permission".
                if (data[ch] != 0)
                {
                    msg.cmd = "wrong command";
                    if (data[ch] == 2)
                        msg.error = "wrong password";
                    else
                        msg.error = "no permission";
                }
                else
                {
                    // When the status is zero but byte 6 is neither 0 nor 1, msg stays an empty
                    // object and is still sent inside the wrapper.
                    if (data[6] == 0)
                    {
                        msg.cmd = "get_siren";
                        dynamic Siren = new JObject();
                        JArray SirenStatus = new JArray();
                        // The host siren is always listed first in the result array, with index 0
                        // and the host flag set.
                        JObject hostSiren = getStateSiren(data[ch + 1], true, 0);
                        SirenStatus.Add(hostSiren);
                        for (int i = 0; i < 7; i++)
                        {
                            // Stops before reading an entry whose battery byte (offset ch+5+i*4)
                            // would fall on the frame's last byte or beyond. For example, the
                            // first entry uses bytes 10 to 13 and is read only when data.Length is
                            // at least 15; reading all seven entries needs a length of at least
                            // 39.
                            if ((ch + 5 + i * 4) > (data.Length - 2))
                                break;
                            // Bit 0 of the state byte marks an active channel, and entries with it
                            // clear are skipped. Positions in the result array therefore need not
                            // match slave numbers, so the index i+1 is passed explicitly.
                            int channelStatus = data[ch + 2 + i * 4] & 0x01;
                            if (channelStatus != 0x01)
                                continue;
                            // The whole state byte, not just bit 0, goes to getStateSiren. The
                            // returned object replaces the placeholder created above before the
                            // radio fields are added to it.
                            Siren = getStateSiren(data[ch + 2 + i * 4], false, i + 1);
                            Siren.rssi_tx = data[ch + 3 + i * 4];
                            Siren.rssi_rx = data[ch + 4 + i * 4];
                            Siren.battery_level = data[ch + 5 + i * 4];
                            SirenStatus.Add(Siren);
                        }
                        msg.result = SirenStatus;
                    }
                    else if (data[6] == 0x01)
                    {
                        msg.cmd = "set_siren";
                        // A set reply reports "ok" without reading any bytes past the command and
                        // status.
                        msg.result = "ok";
                    }
                }
                // The wrapper carries the controller MAC taken from the cloud connection and the
                // ID of the radio that produced the frame.
                dynamic radioMsg = new JObject();
                radioMsg.cmd = "respNM";
                radioMsg.mac_addr = con.macControladora;
                radioMsg.radioID = radio.RadioID;
                radioMsg.resultNM = msg;
                // The serialized wrapper nests the whole inner msg under resultNM.
                string jsonResp = JsonConvert.SerializeObject(radioMsg);
                comCloud.SendCloud(jsonResp);
            }
            catch
            {
                // Any exception, such as an index out of range on a frame shorter than nine bytes,
                // is only logged, and no reply reaches the cloud.
                AppEventSource.Log.CommunicationError("Falha: UtilsServer.cs - enviaRespSireneCloud(Mesh.Radio radio, byte[] data)");
            }
        }

        /// <summary>
        /// Initialised empty and held statically, so entries persist for the life of the process
        /// and are visible to every user of UtilsServer.
        /// </summary>
        public static List<RadioPasswd> RadiosPasswd = new List<RadioPasswd>();
        public static List<RadioCmd> RadiosCmdPart = new List<RadioCmd>();

        #region CONST & ENUM

        /// <summary>
        /// Array contendo informações das programações dos produtos: enumeração, zonas, partições, usuários, pgms, nome,
        /// </summary>
        public static ProductParams_t[] ProductParams =
        {
            new ProductParams_t()
            {
                // One entry per product model. The IP and GPRS module entries set only zones,
                // partitions, users, pgms, the model and the name; they leave the bell, keypad and
                // wired-zone counts and the GPRS and onboard keypad flags unset in their
                // initialisers.
                zones = 128, partitions = 8, users = 128, pgms = 4, modelo = Modelo.CWR_128,
                model_string = "Lorrevio-CWR-128", BellsNumber = 5, WireZonesNumber = 0, KeypadsNumber = 9, GprsSupported = true, OnboardKeypad = true, WireKeypadsNumber = 0
            },
            new ProductParams_t()
            {
                zones = 0, partitions = 0, users = 0, pgms = 0, modelo = Modelo.MODULO_IP_ALARME,
                model_string = "Módulo IP Alarme"
            },
            new ProductParams_t()
            {
                zones = 32, partitions = 2, users = 32, pgms = 1, modelo = Modelo.CWR_32,
                model_string = "Lorrevio-CWR-32", BellsNumber = 1, KeypadsNumber = 0, WireZonesNumber = 0, GprsSupported = false, OnboardKeypad = false, WireKeypadsNumber = 0
            },
            new ProductParams_t()
            {
                zones = 0, partitions = 2, users = 0, pgms = 2, modelo = Modelo.MODULO_IP_CDB,
                model_string = "Módulo IP CDB"
            },
            new ProductParams_t()
            {
                zones = 128, partitions = 8, users = 128, pgms = 4, modelo = Modelo.CWR_HIBRIDA,
                model_string = "Lorrevio-CHR-128", BellsNumber = 5, WireZonesNumber = 8, KeypadsNumber = 8, WireKeypadsNumber = 4, GprsSupported = true, OnboardKeypad = false
            },
            new ProductParams_t()
            {
                zones = 32, partitions = 2, users = 32, pgms = 1, modelo = Modelo.CWR_32i,
                model_string = "Lorrevio-CWR-32i", BellsNumber = 1, KeypadsNumber = 0, WireZonesNumber = 0, GprsSupported = true, OnboardKeypad = false, WireKeypadsNumber = 0
            },
            new ProductParams_t()
            {
                zones = 0, partitions = 2, users = 0, pgms = 2, modelo = Modelo.MODULO_GPRS_CID,
                model_string = "Módulo GPRS CID"
            },
            new ProductParams_t()
            {
                zones = 128, partitions = 8, users = 128, pgms = 4, modelo = Modelo.CWR_128i,
                model_string = "Lorrevio-CWR-128i", BellsNumber = 5, KeypadsNumber = 9, WireZonesNumber = 0, GprsSupported = true, OnboardKeypad = false, WireKeypadsNumber = 0
            }
        };


        /// <summary>
        /// Dicionário com a descrição dos tipos de zonas: enumeração, string
        /// </summary>
        public static Dictionary<int, string> ZONE_TIPO_ARRAY = new Dictionary<int, string>
        {
            { (int)ZONE_TIPO_e.DESATIVADA, "desativada" },
            { (int)ZONE_TIPO_e.TEMPORIZADA_1_EXTERNA, "temporizada 1 externa" },
            { (int)ZONE_TIPO_e.TEMPORIZADA_1_INTERNA, "temporizada 1 interna" },
            { (int)ZONE_TIPO_e.TEMPORIZADA_1_SLEEP, "temporizada 1 sleep" },
            { (int)ZONE_TIPO_e.TEMPORIZADA_2_EXTERNA, "temporizada 2 externa" },
            { (int)ZONE_TIPO_e.TEMPORIZADA_2_INTERNA, "temporizada 2 interna" },
            { (int)ZONE_TIPO_e.TEMPORIZADA_2_SLEEP, "temporizada 2 sleep" },
            { (int)ZONE_TIPO_e.SEGUIDORA_EXTERNA, "seguidora externa" },
            { (int)ZONE_TIPO_e.SEGUIDORA_INTERNA, "seguidora interna" },
            { (int)ZONE_TIPO_e.SEGUIDORA_SLEEP, "seguidora sleep" },
            { (int)ZONE_TIPO_e.IMEDIATA_EXTERNA, "imediata externa" },
            { (int)ZONE_TIPO_e.IMEDIATA_INTERNA, "imediata interna" },
            { (int)ZONE_TIPO_e.IMEDIATA_SLEEP, "imediata sleep" },
            { (int)ZONE_TIPO_e.FIRE_24H, "incendio" },
            { (int)ZONE_TIPO_e.MEDICAL_24H, "24h medica" },
            { (int)ZONE_TIPO_e.BURGLARY_24H, "24h furto" },
            { (int)ZONE_TIPO_e.HOLDUP_24H, "24h hold-up" },
            { (int)ZONE_TIPO_e.GAS_24H, "24h gas" },
            { (int)ZONE_TIPO_e.HEATING_24H, "24h aquecimento" },
            { (int)ZONE_TIPO_e.WATER_24H, "24h agua" },
            { (int)ZONE_TIPO_e.COOLING_24H, "24h refrigeracao" },
            { (int)ZONE_TIPO_e.PANIC_24H, "24h panico" },
            { (int)ZONE_TIPO_e.KEYSWITCH_ARMDSERMD_RET, "keyswitch retencao" },
            { (int)ZONE_TIPO_e.KEYSWITCH_ARMD_PULSO, "keyswitch pulso" }
        };

        /// <summary>
        /// Dicionário com a descrição dos tipos de status das zonas: enumeração, string
        /// </summary>
        public static Dictionary<int, string> ZONE_STATUS_ARRAY = new Dictionary<int, string>
        {
            { (int)ZONE_STATUS_e.CLOSED, "fechada" },
            { (int)ZONE_STATUS_e.NO_ALARME, "aberta" }
        };

        /// <summary>
        /// Dicionário com a descrição dos tipos de dispositivos: enumeração, string
        /// </summary>
        public static Dictionary<int, string> DISP_TIPO_ARRAY = new Dictionary<int, string>
        {
            { (int)DISPOSITIVO_TIPO_e.DES, "null" },
            { (int)DISPOSITIVO_TIPO_e.MAG915, "mag915" },
            { (int)DISPOSITIVO_TIPO_e.REMOTE915, "remote915" },
            { (int)DISPOSITIVO_TIPO_e.PIR915, "pir915" },
            { (int)DISPOSITIVO_TIPO_e.REMOTE433, "remote433" },
            { (int)DISPOSITIVO_TIPO_e.WIRELESSBELL, "wirelessbell" },
            { (int)DISPOSITIVO_TIPO_e.WIRELESSKEYPAD, "wirelesskeypad" },
            {(int) DISPOSITIVO_TIPO_e.REMOTERAD433, "remote433rad" },
            {(int) DISPOSITIVO_TIPO_e.MAG433, "mag433" },
            { (int)DISPOSITIVO_TIPO_e.PIR433, "pir433" }
        };
        #endregion
    }
}
