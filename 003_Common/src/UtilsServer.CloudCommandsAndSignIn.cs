using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using static Common.LorrevioProtocol;

namespace Common
{
    public static partial class UtilsServer
    {
        /// <summary>Panel password a cloud command gave for a radio (radioID 0: none found).</summary>
        public struct RadioPasswd
        {
            public int radioID;
            public string Password;
        }

        /// <summary>Partition state a cloud arm/disarm asked for, echoed in its answer.</summary>
        public struct RadioCmd
        {
            public int radioID;
            public string status;
        }

        /// <summary>The server's link to the master radio (set by NMServer).</summary>
        public static Communication.CommunicationEngine com { get; set; }

        /// <summary>"connected" or "closed", kept by ConnectionCloud.</summary>
        public static string StateCloudConect = "closed";

        /// <summary>Sign-in endpoint that gives the cloud's idToken for e-mail and password.</summary>
        public static string CloudTokenUrl;

        /// <summary>The cloud's WebSocket address (ws://host:port/AppCentral); ConnectionCloud adds the query.</summary>
        public static string CloudUrl;

        public static void guardaTipoCmdPartCloud(int radioId, string state)
        {
            RadiosCmdPart.RemoveAll(x => x.radioID == radioId);
            RadiosCmdPart.Add(new RadioCmd() { radioID = radioId, status = state });
        }

        /// <summary>
        /// Read request for the Lorrevio panel behind a radio, laid out as Codec.sendLorrevioCommand
        /// lays it out: E4 04, cmd, sub, length, password, FF for a 4-digit password, [p0], [p1], CRC.
        /// </summary>
        public static PacketType packetLorrevioCommand(byte cmd, byte inst, string pwd, byte? p0 = null, byte? p1 = null)
        {
            List<byte> payload = new List<byte> { cmd, inst, 0x00 };
            addPasswordLorrevio(payload, pwd);
            if (pwd.Length == 4)
                payload.Add(0xFF);
            if (p0 != null)
                payload.Add(p0 ?? 0);
            if (p1 != null)
                payload.Add(p1 ?? 0);
            return packetLorrevio(payload);
        }

        /// <summary>
        /// Set request, laid out as the client's sendLorrevioCommandSet lays it out:
        /// (02,07) 00 mask(p1) action(p0) password flags(p2, default instant);
        /// (01,04) zone-1(p0) password; (0A,01) password pgm-1(p1) on(p0) [00 00 when on].
        /// </summary>
        public static PacketType packetLorrevioCommandSet(byte cmd, byte inst, string pwd, byte p0, byte? p1 = null, byte? p2 = null)
        {
            bool partitions = cmd == (byte)CMD_4Bytes.CMD_SILENT_NOTTIFY && inst == (byte)INST_4Bytes._4BYTES_SET_PARTITIONS;
            bool bypass = cmd == (byte)CMD_4Bytes.CMD_ZONES && inst == (byte)INST_4Bytes._4BYTES_SET_ZONE_BYPASS;
            bool pgm = cmd == (byte)CMD_4Bytes.CMD_PUSH_BUTTON && inst == (byte)INST_4Bytes._4BYTES_SET_PGM;

            List<byte> payload = new List<byte> { cmd, inst, 0x00 };
            if (partitions)
            {
                payload.Add(0x00);
                payload.Add(p1 ?? 0);
                payload.Add(p0);
            }
            else if (bypass)
                payload.Add((byte)(p0 - 1));

            addPasswordLorrevio(payload, pwd);

            if (partitions)
                payload.Add(p2 ?? (byte)_4BytesMessageFlags.FLG_MSG_INSTANT);
            else if (pgm)
            {
                if (p1 != null)
                    payload.Add((byte)(p1.Value - 1));
                payload.Add(p0);
                if (p0 == 1)
                {
                    payload.Add(0x00);
                    payload.Add(0x00);
                }
            }
            return packetLorrevio(payload);
        }

        // Two digits a byte: "1234" gives 12 34 (a '0' digit gives a 0 nibble, a last digit alone 5F for "12345").
        internal static void addPasswordLorrevio(List<byte> payload, string pwd)
        {
            for (int i = 0; i < pwd.Length; i += 2)
            {
                byte b = pwd[i] == '0' ? (byte)0x00 : (byte)(pwd[i] << 4);
                if (i + 1 == pwd.Length)
                    b |= 0x0F;
                else if (pwd[i + 1] != '0')
                    b |= (byte)(pwd[i + 1] & 0x0F);
                payload.Add(b);
            }
        }

        // Sets the length byte, appends the panel CRC (low byte first) and puts E4 04 in front.
        private static PacketType packetLorrevio(List<byte> payload)
        {
            payload[2] = (byte)(payload.Count - 3);
            byte[] data = payload.ToArray();
            uint crc = LorrevioMessage.CRC(ref data, (uint)data.Length, LorrevioMessage.DefaultSeed);
            payload.Add((byte)(crc & 0xFF));
            payload.Add((byte)((crc >> 8) & 0xFF));

            byte[] frame = Communication.CodecSrv.CmdCabecalhoLorrevio(payload.Count);
            payload.CopyTo(frame, 2);

            PacketType packet = Lorrevio.Clone();
            frame.CopyTo(packet.body, 0);
            return packet;
        }

        /// <summary>One siren of a (0E,00) reply: bit 0 of its state byte is "enabled", bit 1 "on".</summary>
        public static JObject getStateSiren(byte state, bool host, int idx)
        {
            dynamic siren = new JObject();
            siren.id = idx;
            siren.host = host;
            siren.enabled = (state & 0x01) == 0x01;
            siren.status = (state & 0x02) == 0x02 ? "on" : "off";
            return siren;
        }

        /// <summary>Four bytes from index, high byte first (Utils.ArrayToInt is low byte first).</summary>
        public static int ArrayToIntReverse(byte[] data, int index)
        {
            return (data[index] << 24) | (data[index + 1] << 16) | (data[index + 2] << 8) | data[index + 3];
        }

        /// <summary>A partition status byte read as Codec reads (02,00): 01 stay, 03 sleep, 07 armed, +80 exit delay.</summary>
        public static string GetPartStatusString(byte status)
        {
            Mesh.PartitionStatus s;
            if ((status & 0x07) == 0x01)
                s = Mesh.PartitionStatus.OnStay;
            else if ((status & 0x07) == 0x03)
                s = Mesh.PartitionStatus.OnSleep;
            else if ((status & 0x07) == 0x07)
                s = (status & 0x80) != 0 ? Mesh.PartitionStatus.OnWaitExit : Mesh.PartitionStatus.On;
            else
                s = Mesh.PartitionStatus.Off;
            return Communication.Definitions.PartitionStateCloud[(int)s];
        }

        // AES key for the cloud password kept in the configuration file.
        private static readonly byte[] configKey = new Rfc2898DeriveBytes("NetManager SystemConfigSection", Encoding.UTF8.GetBytes("Common.UtilsServer"), 10000).GetBytes(32);

        /// <summary>AES-256-CBC with a random IV; returns Base64 of IV + cipher text.</summary>
        public static string EncryptPlainText(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = configKey;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                byte[] cipher;
                using (ICryptoTransform enc = aes.CreateEncryptor())
                    cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>Reverse of EncryptPlainText; "" when the text is not one of its results.</summary>
        public static string DecryptPlainText(string cipherText)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = configKey;
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(data, iv, iv.Length);
                    aes.IV = iv;
                    using (ICryptoTransform dec = aes.CreateDecryptor())
                        return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>Signs in to the cloud: POSTs e-mail and password as JSON to CloudTokenUrl and returns the answer (JSON with idToken).</summary>
        public static string GetFirebaseTokenApi(string email, string password)
        {
            var body = new JObject { ["email"] = email, ["password"] = password, ["returnSecureToken"] = true };
            using (var client = new HttpClient())
            using (var content = new StringContent(body.ToString(), Encoding.UTF8, "application/json"))
            {
                HttpResponseMessage response = client.PostAsync(CloudTokenUrl, content).Result;
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        public enum Modelo
        {
            CWR_128, MODULO_IP_ALARME, CWR_32, MODULO_IP_CDB, CWR_HIBRIDA, CWR_32i, MODULO_GPRS_CID, CWR_128i
        }

        public enum ZONE_TIPO_e
        {
            DESATIVADA,
            TEMPORIZADA_1_EXTERNA, TEMPORIZADA_1_INTERNA, TEMPORIZADA_1_SLEEP,
            TEMPORIZADA_2_EXTERNA, TEMPORIZADA_2_INTERNA, TEMPORIZADA_2_SLEEP,
            SEGUIDORA_EXTERNA, SEGUIDORA_INTERNA, SEGUIDORA_SLEEP,
            IMEDIATA_EXTERNA, IMEDIATA_INTERNA, IMEDIATA_SLEEP,
            FIRE_24H, MEDICAL_24H, BURGLARY_24H, HOLDUP_24H, GAS_24H, HEATING_24H, WATER_24H, COOLING_24H, PANIC_24H,
            KEYSWITCH_ARMDSERMD_RET, KEYSWITCH_ARMD_PULSO
        }

        public enum ZONE_STATUS_e
        {
            CLOSED, NO_ALARME
        }

        public enum DISPOSITIVO_TIPO_e
        {
            DES, MAG915, REMOTE915, PIR915, REMOTE433, WIRELESSBELL, WIRELESSKEYPAD, REMOTERAD433, MAG433, PIR433
        }
    }
}
