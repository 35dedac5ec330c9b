using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using Common.Communication;

namespace Common
{
    /// <summary>
    /// Shared state and helpers of the client, the server and the model classes.
    /// </summary>
    public static class Utils
    {
        /// <summary>Guards the mesh model against concurrent decoding and reading.</summary>
        public static object _locker = new object();

        /// <summary>The client's link to NMServer (set by the client's MainWindow).</summary>
        public static CommunicationEng.CommunicationEngine com;

        public static SystemConfigSection systemSettings;

        /// <summary>Where Setup installs the client's configuration.</summary>
        public static string clientConfigFile = @"C:\Lorrevio\Net Manager\NetManager.config";

        /// <summary>Four bytes from index, low byte first.</summary>
        public static int ArrayToInt(byte[] data, int index)
        {
            return data[index] | (data[index + 1] << 8) | (data[index + 2] << 16) | (data[index + 3] << 24);
        }

        /// <summary>The 32-character hash a client sends with its mesh request (MD5, hex).</summary>
        public static string GetAuthenticationHash(string text)
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                var sb = new StringBuilder(32);
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        public static bool IsAuthenticationHashValid(string hash, string text)
        {
            return string.Equals(hash, GetAuthenticationHash(text), StringComparison.OrdinalIgnoreCase);
        }

        public static double GetLatNewRadio()
        {
            return systemSettings.NewRadioSettings.NewRadioLat;
        }

        public static double GetLonNewRadio()
        {
            return systemSettings.NewRadioSettings.NewRadioLon;
        }

        public static byte[] Serialize(object obj)
        {
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Serialize, then gzip. The reader (ClientServerProtocol.IsCompressedMesh) takes only
        /// payloads over MinimumCompressedMeshSize as compressed, so a smaller result is sent plain.
        /// </summary>
        public static byte[] SerializeAndCompress(object obj)
        {
            byte[] plain = Serialize(obj);
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress))
                    gz.Write(plain, 0, plain.Length);
                byte[] compressed = ms.ToArray();
                return compressed.Length > ClientServerProtocol.MinimumCompressedMeshSize ? compressed : plain;
            }
        }

        /// <summary>Reverse of Serialize and SerializeAndCompress.</summary>
        public static object Deserialize(byte[] data)
        {
            using (var ms = new MemoryStream(data))
            {
                if (!ClientServerProtocol.IsCompressedMesh(data))
                    return new BinaryFormatter().Deserialize(ms);
                using (var gz = new GZipStream(ms, CompressionMode.Decompress))
                    return new BinaryFormatter().Deserialize(gz);
            }
        }

        /// <summary>For uptimes and reset times: "2d 03:04:05".</summary>
        public static string TimeSpanAsText(TimeSpan ts)
        {
            return (int)ts.TotalDays + "d " + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        }

        // The client's helpers.

        /// <summary>The whole number in text (blanks around it allowed), else def.</summary>
        public static int StrToIntDef(string text, int def)
        {
            int value;
            return int.TryParse((text ?? "").Trim(), out value) ? value : def;
        }

        /// <summary>How long ago, in the largest fitting unit ("há 5 min"); "----------" for never.</summary>
        public static string GetBestTimeDescription(TimeSpan ago)
        {
            if (ago.TotalDays > 3650)
                return "----------";
            if (ago.TotalSeconds < 60)
                return "há " + Math.Max(0, (int)ago.TotalSeconds) + " s";
            if (ago.TotalMinutes < 60)
                return "há " + (int)ago.TotalMinutes + " min";
            if (ago.TotalHours < 48)
                return "há " + (int)ago.TotalHours + " h";
            return "há " + (int)ago.TotalDays + " dias";
        }

        public static string MapModeToString(MapMode mode)
        {
            return mode.ToString();
        }

        /// <summary>A MapMode name (as MapModeToString gives it); Road for any other text.</summary>
        public static MapMode StringToMapMode(string text)
        {
            MapMode mode;
            return Enum.TryParse(text, out mode) ? mode : MapMode.Road;
        }
    }
}
