// A small replacement for OscCore (OSC 1.0 over UDP): not a stand-in, it really encodes and sends.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace OscCore
{
    public class OscWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        public byte[] Buffer => stream.GetBuffer();
        public int Length => (int)stream.Length;

        public void Reset() => stream.SetLength(0);

        // Big-endian int32.
        public void Write(int value)
        {
            for (int shift = 24; shift >= 0; shift -= 8) { stream.WriteByte((byte)(value >> shift)); }
        }

        // UTF-8, null-terminated, padded with nulls to a multiple of 4 bytes.
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
            do { stream.WriteByte(0); } while (stream.Length % 4 != 0);
        }
    }

    public class OscClient
    {
        public OscWriter Writer { get; } = new OscWriter();
        private readonly Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private readonly IPEndPoint target;

        // A malformed IP address or a port out of range throws. The socket stays unconnected, so a
        // send is fire-and-forget: no error comes back when nobody listens.
        public OscClient(string ipAddress, int port)
        {
            target = new IPEndPoint(IPAddress.Parse(ipAddress), port);
        }

        public void Send(string address, int value)
        {
            Begin(address, ",i");
            Writer.Write(value);
            SendWriter();
        }

        public void Send(string address, bool value)
        {
            Begin(address, value ? ",T" : ",F");
            SendWriter();
        }

        public void Begin(string address, string typeTags)
        {
            Writer.Reset();
            Writer.Write(address);
            Writer.Write(typeTags);
        }

        // Sends the message prepared in Writer.
        public void SendWriter() => socket.SendTo(Writer.Buffer, Writer.Length, SocketFlags.None, target);
    }
}
