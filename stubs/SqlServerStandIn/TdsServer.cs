// A stand-in for Microsoft SQL Server holding the Gears database, not the real server: it speaks
// TDS 7.4 (MS-TDS) on 127.0.0.1 far enough for System.Data.SqlClient with Encrypt=False, and hands
// each request to GearsDatabase.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsServer : IDisposable
    {
        readonly TcpListener listener;

        public GearsDatabase Database { get; }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Listens on 127.0.0.1 at the port (0 = a free one).</summary>
        public TdsServer(GearsDatabase database, int port)
        {
            Database = database;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Stop();

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                int packetSize = 4096;
                try
                {
                    while (Read(stream, out byte type) is byte[] message)
                    {
                        var answer = new Answer();
                        if (type == 0x12)
                        {
                            // PRELOGIN: VERSION 15.0.2000, ENCRYPTION 0x02 (not supported)
                            answer.Raw(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2 });
                        }
                        else if (type == 0x10)
                        {
                            int asked = BitConverter.ToInt32(message, 8);
                            answer.Login(asked, packetSize);
                            packetSize = asked;
                        }
                        else if (type == 0x01)
                        {
                            int headers = BitConverter.ToInt32(message, 0);
                            Database.Batch(Encoding.Unicode.GetString(message, headers, message.Length - headers), null, answer);
                        }
                        else
                        {
                            return;
                        }
                        Send(stream, answer.ToArray(), packetSize);
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>One message: its packets up to the one with the end-of-message bit.</summary>
        static byte[] Read(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            type = 0;
            while (true)
            {
                if (stream.ReadAtLeast(header, 8, false) < 8) return null;
                type = header[0];
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                if (stream.ReadAtLeast(body, body.Length, false) < body.Length) return null;
                message.Write(body);
                if ((header[1] & 0x01) != 0) return message.ToArray();
            }
        }

        static void Send(Stream stream, byte[] data, int packetSize)
        {
            int at = 0, id = 1;
            do
            {
                int n = Math.Min(packetSize - 8, data.Length - at);
                bool last = at + n == data.Length;
                var header = new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)id++, 0 };
                stream.Write(header);
                stream.Write(data, at, n);
                at += n;
            } while (at < data.Length);
            stream.Flush();
        }
    }

    /// <summary>The token stream of one answer.</summary>
    public class Answer
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly MemoryStream buffer = new MemoryStream();
        readonly BinaryWriter w;

        public Answer() { w = new BinaryWriter(buffer); }

        public byte[] ToArray() => buffer.ToArray();

        public void Raw(byte[] bytes) => w.Write(bytes);

        public void Login(int packetSize, int oldPacketSize)
        {
            Sized(0xE3, () => { w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0); });
            Sized(0xE3, () => { w.Write((byte)4); BVarchar(packetSize.ToString()); BVarchar(oldPacketSize.ToString()); });
            Sized(0xAD, () => { w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); BVarchar("Microsoft SQL Server"); w.Write(new byte[] { 15, 0, 0x07, 0xD0 }); });
            Done(0, 0);
        }

        /// <summary>A result set of NVARCHAR columns.</summary>
        public void Table(IList<string> columns, IList<object[]> rows)
        {
            w.Write((byte)0x81);
            w.Write((ushort)columns.Count);
            foreach (string column in columns)
            {
                w.Write(0); w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)8000); w.Write(Collation);
                BVarchar(column);
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                foreach (object value in row)
                {
                    if (value == null) { w.Write((ushort)0xFFFF); continue; }
                    byte[] bytes = Encoding.Unicode.GetBytes(GearsDatabase.Text(value));
                    w.Write((ushort)bytes.Length);
                    w.Write(bytes);
                }
            }
            Done(0x10, rows.Count);
        }

        public void Error(int number, string message)
        {
            Sized(0xAA, () =>
            {
                w.Write(number); w.Write((byte)1); w.Write((byte)16);
                w.Write((ushort)message.Length); w.Write(Encoding.Unicode.GetBytes(message));
                BVarchar("GEARS"); BVarchar(""); w.Write(1);
            });
            Done(0x02, 0);
        }

        void Done(ushort status, long count)
        {
            w.Write((byte)0xFD); w.Write(status); w.Write((ushort)0); w.Write(count);
        }

        void BVarchar(string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>A token whose USHORT length stands before its body.</summary>
        void Sized(byte token, Action body)
        {
            w.Write(token);
            long at = buffer.Position;
            w.Write((ushort)0);
            body();
            long end = buffer.Position;
            buffer.Position = at;
            w.Write((ushort)(end - at - 2));
            buffer.Position = end;
        }
    }
}
