namespace Common
{
    /// <summary>
    /// The requests sent to radios through the master radio. body[0] is the command code that a
    /// radio echoes in byte 2 of its reply (after its 2-byte ID); Codec/CodecSrv pick the decoder by
    /// it. The codes are this project's table; the server, the client and
    /// the device stand-in share it:
    ///   01 LocalRead, 02 RemoteRead (reply >= 43 bytes), 03 Programming, 04 RFChannel,
    ///   05 PeriodicTest, 06 PartitionClientCode,
    ///   10 RSSI, 11 RSSI_2, 12 Noise (QualiGwNoise asks the gateway for the same read), 13 TraceRoute, 15 Diagnostic,
    ///   20 BypassRelay (body[1] 02 off / 03 on, body[2] minutes), and PGMPulseRelay (body[1] 80, body[2] time),
    ///   40-47 PGM module: HavePGM, ResetPGM, ReadAllInput, ReadAllRelay, InputStatus, RelayStatus,
    ///         WriteAllInput, WriteAllRelay (frame CRC seeded 0x81C3 both ways),
    ///   50 UpdateFirmware, 51-53 UpdateFirmwareIgnore1-3,
    ///   E4 panel pass-through: E4 04 Lorrevio, E4 03 Paradox, E4 02 JFL and Compatec, E4 01 Intelbras.
    /// Bodies are fixed-size buffers: callers write parameters into a Clone(); panel frames carry
    /// their own length, so the zero padding after them is ignored.
    /// </summary>
    public static class LorrevioProtocol
    {
        static byte[] Body(int size, params byte[] head)
        {
            var body = new byte[size];
            head.CopyTo(body, 0);
            return body;
        }

        public static readonly PacketType LocalRead = new PacketType("LocalRead", Body(1, 0x01), 43);
        public static readonly PacketType RemoteRead = new PacketType("RemoteRead", Body(1, 0x02), 43);
        public static readonly PacketType Programming = new PacketType("Programming", Body(14, 0x03));
        public static readonly PacketType RFChannel = new PacketType("RFChannel", Body(1, 0x04));
        public static readonly PacketType PeriodicTest = new PacketType("PeriodicTest", Body(4, 0x05));
        public static readonly PacketType PartitionClientCode = new PacketType("PartitionClientCode", Body(6, 0x06));

        public static readonly PacketType RSSI = new PacketType("RSSI", Body(1, 0x10));
        public static readonly PacketType RSSI_2 = new PacketType("RSSI_2", Body(1, 0x11));
        public static readonly PacketType Noise = new PacketType("Noise", Body(1, 0x12));
        public static readonly PacketType TraceRoute = new PacketType("TraceRoute", Body(1, 0x13));
        public static readonly PacketType Diagnostic = new PacketType("Diagnostic", Body(1, 0x15));
        public static readonly PacketType QualiGwNoise = new PacketType("QualiGwNoise", Body(1, 0x12));

        public static readonly PacketType BypassRelay = new PacketType("BypassRelay", Body(3, 0x20));
        public static readonly PacketType PGMPulseRelay = new PacketType("PGMPulseRelay", Body(3, 0x20, 0x80));

        public static readonly PacketType HavePGM = new PacketType("HavePGM", Body(1, 0x40));
        public static readonly PacketType ResetPGM = new PacketType("ResetPGM", Body(1, 0x41));
        public static readonly PacketType ReadAllInput = new PacketType("ReadAllInput", Body(1, 0x42));
        public static readonly PacketType ReadAllRelay = new PacketType("ReadAllRelay", Body(1, 0x43));
        public static readonly PacketType InputStatus = new PacketType("InputStatus", Body(1, 0x44));
        public static readonly PacketType RelayStatus = new PacketType("RelayStatus", Body(4, 0x45));
        public static readonly PacketType WriteAllInput = new PacketType("WriteAllInput", Body(17, 0x46));
        public static readonly PacketType WriteAllRelay = new PacketType("WriteAllRelay", Body(13, 0x47));

        public static readonly PacketType UpdateFirmware = new PacketType("UpdateFirmware", Body(4, 0x50));
        public static readonly PacketType UpdateFirmwareIgnore1 = new PacketType("UpdateFirmwareIgnore1", Body(1, 0x51));
        public static readonly PacketType UpdateFirmwareIgnore2 = new PacketType("UpdateFirmwareIgnore2", Body(1, 0x52));
        public static readonly PacketType UpdateFirmwareIgnore3 = new PacketType("UpdateFirmwareIgnore3", Body(1, 0x53));

        public static readonly PacketType Lorrevio = new PacketType("Lorrevio", Body(20, 0xE4, 0x04));
        public static readonly PacketType Paradox = new PacketType("Paradox", Body(41, 0xE4, 0x03));
        public static readonly PacketType JFL = new PacketType("JFL", Body(32, 0xE4, 0x02));
        public static readonly PacketType Compatec = new PacketType("Compatec", Body(32, 0xE4, 0x02));
        public static readonly PacketType Intelbras = new PacketType("Intelbras", Body(2, 0xE4, 0x01));

        /// <summary>True for the PGM-module codes, whose frames use CRC seed 0x81C3.</summary>
        public static bool IsPGMCommand(byte command)
        {
            return command == HavePGM.body[0] || command == ResetPGM.body[0] || command == ReadAllInput.body[0] || command == ReadAllRelay.body[0]
                || command == InputStatus.body[0] || command == RelayStatus.body[0] || command == WriteAllInput.body[0] || command == WriteAllRelay.body[0];
        }

        // Lorrevio panel commands (cmd, sub) as the cloud sends them; see UtilsServer.packetLorrevioCommand(Set).
        public enum CMD : byte { CMD_ZONE = 0x01, CMD_PARTITION = 0x02, CMD_PUSH_BUTTON = 0x0A, CMD_SYSTEM = 0x0C, CMD_BUZZER = 0x0D, CMD_OUTPUT = 0x0E }
        public enum INST_PARTITION : byte { PARTITIONS = 0x00, PARTITION = 0x01 }
        public enum INST_ZONE : byte { ZONES = 0x00, ZONE = 0x01 }
        public enum INST_PUSH_BUTTON : byte { PUSH_BUTTON = 0x02 }
        public enum INST_SYSTEM : byte { SYSTEM_STATUS = 0x00, SYSTEM_VERSION = 0x01 }
        public enum INST_BUZZER : byte { _MENU_AUDIBLE_PANIC = 0x00, _MENU_SILENT_PANIC = 0x01, _MENU_CANCEL_SIREN = 0x02, _MENU_MEDIC = 0x03 }
        public enum INST_OUTPUT : byte { OUTPUT = 0x00 }

        // Set commands: (02,07) partitions, (01,04) zone bypass, (0A,01) PGM.
        public enum CMD_4Bytes : byte { CMD_ZONES = 0x01, CMD_SILENT_NOTTIFY = 0x02, CMD_PUSH_BUTTON = 0x0A }
        public enum INST_4Bytes : byte { _4BYTES_SET_PGM = 0x01, _4BYTES_SET_ZONE_BYPASS = 0x04, _4BYTES_SET_PARTITIONS = 0x07 }
        // Last byte of a (02,07) request; the client always sends 0x10 (instant).
        public enum _4BytesMessageFlags : byte { FLG_MSG_INSTANT = 0x10, FLG_MSG_FORCE_ARM = 0x20 }
    }
}
