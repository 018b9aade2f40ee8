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
                            // Any login is accepted without its user name or password being read,
                            // where SQL Server would check them and refuse a bad one with error
                            // 18456; the packet size the client asks for is granted as asked.
                            answer.Login(asked, packetSize);
                            packetSize = asked;
                        }
                        else if (type == 0x01)
                        {
                            int headers = BitConverter.ToInt32(message, 0);
                            Database.Batch(Encoding.Unicode.GetString(message, headers, message.Length - headers), null, answer);
                        }
                        else if (type == 0x03)
                        {
                            Rpc(new Reader(message, BitConverter.ToInt32(message, 0)), answer);
                        }
                        else
                        {
                            // Any other message type, such as an attention (cancel) or a
                            // transaction manager request, closes the connection without an
                            // answer, where SQL Server handles it.
                            return;
                        }
                        Send(stream, answer.ToArray(), packetSize);
                    }
                }
                catch (IOException) { }
            }
        }

        /// <summary>A call of a procedure by name, or of sp_executesql (procedure id 10) with a statement.</summary>
        void Rpc(Reader r, Answer answer)
        {
            int length = r.UShort();
            // Of the procedure ids, only 10 is known; any other id yields an empty name and so
            // error 2812, where SQL Server runs the built-in procedure.
            string name = length != 0xFFFF ? r.Ucs2(length) : r.UShort() == 10 ? "sp_executesql" : "";
            r.UShort();
            var names = new List<string>();
            var values = new List<object>();
            try
            {
                while (!r.End)
                {
                    names.Add(r.BVarchar());
                    // The parameter's status flags are skipped, so an OUTPUT parameter is never
                    // sent back; no return status or return value follows a call, unlike with SQL
                    // Server.
                    r.Byte();
                    values.Add(TypeInfo(r)());
                }
            }
            catch (StandInError e)
            {
                answer.Error(e.Number, e.Message);
                return;
            }
            if (name == "sp_executesql")
            {
                var parameters = names.Skip(2).Zip(values.Skip(2)).ToDictionary(p => p.First, p => p.Second, StringComparer.OrdinalIgnoreCase);
                Database.Batch((string)values[0], parameters, answer);
                return;
            }
            string text = "EXECUTE " + name + " " + string.Join(",", names.Zip(values, (n, v) => n + "=" + Literal(v)));
            Database.Call(new Received { Text = text, Procedure = name, Arguments = values }, answer);
        }

        static string Literal(object value) => value switch
        {
            null => "NULL",
            string s => "'" + s.Replace("'", "''") + "'",
            List<object[]> rows => "(" + rows.Count + " rows)",
            _ => GearsDatabase.Text(value),
        };

        /// <summary>Reads a parameter's TYPE_INFO, and returns the reader of its value.</summary>
        static Func<object> TypeInfo(Reader r)
        {
            byte type = r.Byte();
            if (type == 0x26)
            {
                r.Byte();
                return () => r.Byte() switch { 0 => null, 1 => (long)r.Byte(), 2 => (long)BitConverter.ToInt16(r.Bytes(2)), 4 => (long)BitConverter.ToInt32(r.Bytes(4)), _ => BitConverter.ToInt64(r.Bytes(8)) };
            }
            if (type == 0xE7)
            {
                int max = r.UShort();
                r.Bytes(5);
                if (max == 0xFFFF) return () => r.Plp() is byte[] plp ? Encoding.Unicode.GetString(plp) : null;
                return () => r.UShort() is int n && n != 0xFFFF ? Encoding.Unicode.GetString(r.Bytes(n)) : null;
            }
            if (type == 0xF3)
            {
                // a table-valued parameter: its type name, its columns, then rows up to the end token
                r.BVarchar(); r.BVarchar(); r.BVarchar();
                int count = r.UShort();
                var columns = new List<Func<object>>();
                for (int i = 0; count != 0xFFFF && i < count; i++)
                {
                    r.Bytes(6);
                    columns.Add(TypeInfo(r));
                    r.BVarchar();
                }
                if (r.Byte() != 0) throw new StandInError(8000, "The stand-in reads no ordering of a table-valued parameter.");
                return () =>
                {
                    var rows = new List<object[]>();
                    while (r.Byte() == 0x01) rows.Add(columns.Select(c => c()).ToArray());
                    return rows;
                };
            }
            // A parameter of any type not read above, such as bit, datetime or decimal, fails the
            // whole call with error 8000, where SQL Server would accept it.
            throw new StandInError(8000, "The stand-in reads no parameter of type 0x" + type.ToString("X2") + ".");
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
                // Every column is described as nullable NVARCHAR of 8000 bytes, and every value is
                // sent as its invariant text. A number therefore reaches the client as a string,
                // where SQL Server sends each column in its own type.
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

    /// <summary>Reads a request's fields in order.</summary>
    class Reader
    {
        readonly byte[] bytes;
        int at;

        public Reader(byte[] bytes, int at) { this.bytes = bytes; this.at = at; }

        public bool End => at >= bytes.Length;

        public byte Byte() => Bytes(1)[0];

        public int UShort() => BitConverter.ToUInt16(Bytes(2));

        public byte[] Bytes(int n)
        {
            if (at + n > bytes.Length) throw new StandInError(8000, "The request ends too soon.");
            at += n;
            return bytes[(at - n)..at];
        }

        public string Ucs2(int chars) => Encoding.Unicode.GetString(Bytes(2 * chars));

        public string BVarchar() => Ucs2(Byte());

        /// <summary>A PLP value: its total length, then chunks up to an empty one; null where the length is all ones.</summary>
        public byte[] Plp()
        {
            if (BitConverter.ToUInt64(Bytes(8)) == ulong.MaxValue) return null;
            var value = new MemoryStream();
            for (int n; (n = BitConverter.ToInt32(Bytes(4))) != 0;) value.Write(Bytes(n));
            return value.ToArray();
        }
    }
}
