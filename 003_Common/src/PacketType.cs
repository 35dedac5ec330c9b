using System;

namespace Common
{
    /// <summary>
    /// One request to a radio: body[0] is the command code (see LorrevioProtocol), the rest its
    /// parameters; LorrevioMessage.createMessage frames it. expectedSize is the minimum length of
    /// the reply frame where the decoders need one.
    /// </summary>
    [Serializable]
    public class PacketType
    {
        public string name;
        public byte[] body;
        public int expectedSize;

        public PacketType(string name, byte[] body, int expectedSize = 0)
        {
            this.name = name;
            this.body = body;
            this.expectedSize = expectedSize;
        }

        public PacketType Clone()
        {
            return new PacketType(name, (byte[])body.Clone(), expectedSize);
        }

        public void resizeBody(int size)
        {
            Array.Resize(ref body, size);
        }
    }

    /// <summary>
    /// A PacketType queued for a radio; the client sends lists of them to the server (Utils.Serialize).
    /// </summary>
    [Serializable]
    public class packet
    {
        public uint RadioID { get; set; }
        public PacketType Packet { get; set; }
        public DateTime Queued { get; set; }
    }
}
