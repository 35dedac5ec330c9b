using System;

namespace Common
{
    /// <summary>
    /// Framing of the binary messages to and from radios: [ID lo, ID hi, body..., CRC lo, CRC hi],
    /// CRC-16 (reflected 0xA001) over everything before it, seeded 0xC181, or 0x81C3 for the PGM
    /// module commands. The CRC routine is the one in Mesh.Event.
    /// </summary>
    public static class LorrevioMessage
    {
        public const uint DefaultSeed = 0xC181;
        public const uint PGMSeed = 0x81C3;

        public static uint CRC(ref byte[] pBuffer, uint ucLength, uint uiCRC = DefaultSeed)
        {
            return Mesh.Event.CRC(ref pBuffer, ucLength, uiCRC);
        }

        /// <summary>Seed 0 means the default seed 0xC181.</summary>
        public static bool checkCRC(ref byte[] pBuffer, uint seed = 0)
        {
            return Mesh.Event.checkCRC(ref pBuffer, seed);
        }

        /// <summary>The frame for radio dest (0 = the master radio) carrying command's body.</summary>
        public static byte[] createMessage(uint dest, PacketType command)
        {
            byte[] msg = new byte[command.body.Length + 4];
            msg[0] = (byte)(dest & 0xFF);
            msg[1] = (byte)((dest >> 8) & 0xFF);
            Array.Copy(command.body, 0, msg, 2, command.body.Length);

            uint seed = LorrevioProtocol.IsPGMCommand(command.body[0]) ? PGMSeed : DefaultSeed;
            uint crc = CRC(ref msg, (uint)(msg.Length - 2), seed);
            msg[msg.Length - 2] = (byte)(crc & 0xFF);
            msg[msg.Length - 1] = (byte)((crc >> 8) & 0xFF);
            return msg;
        }
    }
}
