using System;
using System.IO;

namespace Common.Communication
{
    /// <summary>
    /// Delimits the messages between NMServer and its clients on the TCP stream: ClientServerProtocol's
    /// messages (and the controller frames the server forwards) carry no length, so each is sent
    /// after its length as a little-endian Int32.
    /// </summary>
    public static class MessageFraming
    {
        public static void Write(Stream stream, byte[] message)
        {
            var framed = new byte[message.Length + 4];
            Buffer.BlockCopy(BitConverter.GetBytes(message.Length), 0, framed, 0, 4);
            Buffer.BlockCopy(message, 0, framed, 4, message.Length);
            lock (stream)
            {
                stream.Write(framed, 0, framed.Length);
                stream.Flush();
            }
        }

        /// <summary>The next message, or null when the stream has ended.</summary>
        public static byte[] Read(Stream stream)
        {
            var length = ReadExactly(stream, 4);
            if (length == null)
                return null;
            return ReadExactly(stream, BitConverter.ToInt32(length, 0));
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var data = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(data, offset, count - offset);
                if (read <= 0)
                    return null;
                offset += read;
            }
            return data;
        }
    }
}
