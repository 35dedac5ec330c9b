using System.Collections.Generic;
using Common.Mesh;

namespace Common.Communication
{
    /// <summary>
    /// Names and constants shared by the server, the client and the model classes.
    /// </summary>
    public static class Definitions
    {
        /// <summary>
        /// Prefixes of the Contact-ID event frames from the master radio (Sur-Gard style
        /// "5RRLLL 18AAAAQEEEGGZZZ" + 0x14): ethernet frames are 23 bytes ("500001 18..."),
        /// serial frames 22 ("50002 18..."); extended frames start "6000" and carry, after the
        /// zone and a separator, radio ID (4), unique ID (12), packet ID (3) and sequence (2).
        /// </summary>
        public const string ethernet = "500001";
        public const string serial = "50002";
        public const string extended = "6000";

        /// <summary>Pause between messages to the master radio, in ms (single and batch commands); the window accepts 5000-60000.</summary>
        public const int defaultInterMessageInterval = 5000;
        public const int defaultBatchInterMessageInterval = 10000;

        /// <summary>Radio.Communication: how the radio talks to its alarm panel (0 is read as 1).</summary>
        public static Dictionary<int, string> AlarmCommunication = new Dictionary<int, string>
        {
            { 1, "Contact ID" },
            { 2, "Lorrevio" },
            { 3, "Paradox" },
            { 4, "JFL" },
            { 5, "Compatec" },
            { 6, "Intelbras" }
        };

        /// <summary>
        /// BaseRadio.AntennaType. Types 0, 2 and 3 have one antenna (AntennaTypeNumber); names
        /// starting with a space are the ones offered for "460" hardware.
        /// </summary>
        public static Dictionary<int, string> AntennaType = new Dictionary<int, string>
        {
            { 0, "Interna" },
            { 1, "Dupla" },
            { 2, "Externa" },
            { 3, " Interna" },
            { 4, " Dupla" }
        };

        /// <summary>JFL panel models by the first model byte; 0 is the fallback for unknown models.</summary>
        public static Dictionary<int, string> JFLModelos = new Dictionary<int, string>
        {
            { 0x00, "JFL" }
        };

        /// <summary>Radio.PinStatusStatus.</summary>
        public static Dictionary<int, string> PinStatusNames = new Dictionary<int, string>
        {
            { 1, "OK" },
            { 2, "Excesso de E881" },
            { 3, "Bateria abaixo do mínimo" },
            { 4, "PP" },
            { 5, "Sem teste" },
            { 6, "Teste" }
        };

        /// <summary>UserAccount.Type.</summary>
        public static Dictionary<int, string> UserTypes = new Dictionary<int, string>
        {
            { 0, "Master" },
            { 1, "Supervisor" },
            { 2, "Operador" }
        };

        // Cloud names of the panel states; a "triggered"/"trigg" or "byp" suffix marks an alarm or
        // a bypass (UtilsServer.enviaResp*Cloud cut the suffix off).
        public static Dictionary<int, string> PartitionStateCloud = new Dictionary<int, string>
        {
            [(int)PartitionStatus.NotReaded] = "naolida",
            [(int)PartitionStatus.On] = "armada",
            [(int)PartitionStatus.Off] = "desarmada",
            [(int)PartitionStatus.OnStay] = "stay",
            [(int)PartitionStatus.OnSleep] = "sleep",
            [(int)PartitionStatus.OnWaitExit] = "armando",
            [(int)PartitionStatus.OnTriggered] = "armadatriggered",
            [(int)PartitionStatus.OffTriggered] = "desarmadatriggered",
            [(int)PartitionStatus.OnStayTriggered] = "staytriggered",
            [(int)PartitionStatus.OnSleepTriggered] = "sleeptriggered",
            [(int)PartitionStatus.OnWaitExitTriggered] = "armandotriggered",
            [(int)PartitionStatus.LedNotRead] = "naolida",
            [(int)PartitionStatus.LedOn] = "armada",
            [(int)PartitionStatus.LedOff] = "desarmada"
        };

        public static Dictionary<int, string> ZoneStateCloud = new Dictionary<int, string>
        {
            [(int)ZoneStatus.NotReaded] = "naolida",
            [(int)ZoneStatus.Opened] = "aberta",
            [(int)ZoneStatus.Closed] = "fechada",
            [(int)ZoneStatus.Triggered] = "triggered",
            [(int)ZoneStatus.OpenedTriggered] = "abertatriggered",
            [(int)ZoneStatus.ClosedTriggered] = "fechadatriggered",
            [(int)ZoneStatus.OpenedBypassed] = "abertabypassed",
            [(int)ZoneStatus.ClosedBypassed] = "fechadabypassed",
            [(int)ZoneStatus.OpenedTriggByp] = "abertatriggbyp",
            [(int)ZoneStatus.ClosedTriggByp] = "fechadatriggbyp",
            [(int)ZoneStatus.SetorPartNotRead] = "naolida",
            [(int)ZoneStatus.SetorPartOn] = "armada",
            [(int)ZoneStatus.SetorPartOff] = "desarmada",
            [(int)ZoneStatus.SetorPartOnTriggered] = "armadatriggered",
            [(int)ZoneStatus.SetorPartOffTriggered] = "desarmadatriggered",
            [(int)ZoneStatus.LedNotRead] = "naolida",
            [(int)ZoneStatus.LedOn] = "ligada",
            [(int)ZoneStatus.LedOff] = "desligada"
        };

        public static Dictionary<int, string> PgmStateCloud = new Dictionary<int, string>
        {
            [(int)PGMStatus.NotReaded] = "naolida",
            [(int)PGMStatus.On] = "ativada",
            [(int)PGMStatus.Off] = "desativada"
        };

        // The master radio's settings as the client lists them (MasterRadio.Protocol, KeepAliveVersion, CommandEvent).
        /// <summary>How the master radio sends the events: the frame kinds above.</summary>
        public static Dictionary<int, string> MasterProtocol = new Dictionary<int, string>
        {
            { 0, "Ethernet" },
            { 1, "Serial" },
            { 2, "Estendido" }
        };

        public static Dictionary<int, string> KeepAliveVersion = new Dictionary<int, string>
        {
            { 0, "Desativado" },
            { 1, "Versão 1" },
            { 2, "Versão 2" }
        };

        /// <summary>What a radio sends with its events (Codec caps the value at 2).</summary>
        public static Dictionary<int, string> CommandEvent = new Dictionary<int, string>
        {
            { 0, "Evento" },
            { 1, "Trace route" },
            { 2, "RSSI route" }
        };

        /// <summary>Opacity of a map pin that cannot be chosen (MapControl); its context menu stays closed.</summary>
        public const double OpacityTranslucent = 0.35;

        /// <summary>
        /// The length byte of an Intelbras frame: 0xE8, the 6-digit password (3 bytes), the command
        /// and its parameters (one for arm, disarm and bypass, two for a PGM switch).
        /// </summary>
        public static byte intelbrasPacketSize(byte command)
        {
            int parameters = 0;
            if (command == 0x01 || command == 0x02 || command == 0x03)
                parameters = 1;
            else if (command == 0x09)
                parameters = 2;
            return (byte)(1 + 3 + 1 + parameters);
        }
    }
}
