// Stand-in for SQL Server's network side: TDS 7.4 as System.Data.SqlClient speaks it, over the store of Database.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    /// <summary>Listens on 127.0.0.1:port; one thread and one Session per client.</summary>
    public sealed class Server : IDisposable
    {
        private readonly Database _database;
        private readonly TcpListener _listener;

        public Server(Database database, int port)
        {
            _database = database;
            // Binds to the loopback address only, so only clients on the same machine can connect,
            // whereas SQL Server listens on the addresses its network configuration enables.
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Stop();

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() =>
                {
                    using (client)
                    using (var connection = new Connection(client.GetStream(), _database))
                        try { connection.Run(); }
                        catch (IOException) { }
                        catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }
        }
    }

    internal sealed class Connection : IDisposable
    {
        private const ushort More = 0x01, Error = 0x02, Count = 0x10, Attention = 0x20;
        private const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
        private static readonly Encoding Ansi = Encoding.GetEncoding(1252);

        private readonly Stream _stream;
        private readonly Database _database;
        private Session _session;
        private MemoryStream _out = new MemoryStream();
        private BinaryWriter _w;
        private int _packetSize = 4096, _negotiatedSize = 4096;
        private long _transaction;
        private bool _reset;

        public Connection(Stream stream, Database database)
        {
            _stream = stream;
            _database = database;
            _w = new BinaryWriter(_out, Encoding.Unicode);
        }

        public void Dispose() => _session?.Dispose();

        public void Run()
        {
            byte type;
            byte[] message;
            while ((message = Receive(out type)) != null)
            {
                _out.SetLength(0);
                // On a reset request only an open transaction is rolled back here, whereas SQL
                // Server's connection reset also clears other session state such as SET options
                // and temporary tables.
                try
                {
                    // a pooled connection handed to a new user asks for a reset: an open transaction ends
                    if (_reset && _session != null && _session.InTransaction) _session.Rollback();
                    switch (type)
                    {
                        case 18: PreLogin(); break;
                        case 16: Login(message); break;
                        case 1: Batch(message); break;
                        case 3: Rpc(message); break;
                        case 14: TransactionRequest(message); break;
                        case 6: WriteDone(Done, Attention, 0, 0); break;
                        default: throw new NotSupportedException("TDS message type " + type);
                    }
                }
                catch (Exception e)
                {
                    // Clearing the buffer drops the results of any statements that finished
                    // earlier in the same message, so the client sees only the error, whereas SQL
                    // Server still sends what completed before the error.
                    _out.SetLength(0);
                    WriteError(e);
                    WriteDone(Done, Error, 0, 0);
                }
                Send();
                _packetSize = _negotiatedSize;
            }
        }

        // Packets: type, status (1 = last of the message), big-endian length, spid, packet id, window.
        private byte[] Receive(out byte type)
        {
            type = 0;
            _reset = false;
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!ReadFully(header, 8)) return null;
                type = header[0];
                _reset |= (header[1] & 0x08) != 0;
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(body, body.Length)) return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 1) == 0);
            return message.ToArray();
        }

        private bool ReadFully(byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
                if ((n = _stream.Read(buffer, read, count - read)) <= 0) return false;
            return true;
        }

        private void Send()
        {
            var data = _out.ToArray();
            int chunk = _packetSize - 8;
            byte id = 1;
            for (int offset = 0; offset == 0 || offset < data.Length; offset += chunk)
            {
                int length = Math.Min(chunk, data.Length - offset);
                bool last = offset + length >= data.Length;
                var packet = new byte[length + 8];
                packet[0] = 4;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                // The session id in every packet header is always 51 here, whereas SQL Server
                // reports the id of the actual session.
                packet[5] = 51;
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
            }
            _stream.Flush();
        }

        private void PreLogin()
        {
            // VERSION, ENCRYPTION (2 = not supported, so no TLS), INSTOPT, MARS; then their data
            _w.Write(new byte[]
            {
                0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
                11, 0, 0, 0, 0, 0, 2, 0, 0
            });
        }

        private void Login(byte[] message)
        {
            // LOGIN7: packet size at 8, (offset, length in chars) of the database name at 68
            int packetSize = BitConverter.ToInt32(message, 8);
            string database = Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 68), BitConverter.ToUInt16(message, 70) * 2);
            // Login checks neither the user name and password nor whether the named database
            // exists, whereas SQL Server rejects such logins with an error instead of opening a
            // session.
            _session = _database.Open();
            WriteEnvChange(1, Unicode(database == "" ? "master" : database), Unicode("master"));
            WriteEnvChange(7, Collation, new byte[0]);
            WriteToken(0xAD, w =>
            {
                w.Write((byte)1);
                // The acknowledged TDS version is always 7.4, whatever the client asked for,
                // whereas SQL Server answers with the version that it and the client agree on.
                w.Write(new byte[] { 0x74, 0, 0, 4 });
                WriteBVarChar(w, "Microsoft SQL Server");
                w.Write(new byte[] { 11, 0, 0, 0 });
            });
            WriteEnvChange(4, Unicode(packetSize.ToString()), Unicode(_packetSize.ToString()));
            WriteDone(Done, 0, 0, 0);
            // The client's requested packet size is adopted as sent, whereas SQL Server keeps the
            // packet size within 512 to 32767 bytes.
            _negotiatedSize = packetSize;
        }

        private void Batch(byte[] message)
        {
            int start = BitConverter.ToInt32(message, 0); // past ALL_HEADERS
            var results = _session.Execute(Encoding.Unicode.GetString(message, start, message.Length - start), new List<Parameter>());
            WriteResults(results, Done, true);
            if (results.Count == 0) WriteDone(Done, 0, 0, 0);
        }

        private void Rpc(byte[] message)
        {
            int p = BitConverter.ToInt32(message, 0);
            int nameLength = BitConverter.ToUInt16(message, p);
            p += 2;
            string name;
            if (nameLength == 0xFFFF)
            {
                int id = BitConverter.ToUInt16(message, p);
                // Only procedure id 10, sp_executesql, is accepted here, whereas SQL Server also
                // serves the other numbered procedures, such as sp_prepare and sp_execute.
                if (id != 10) throw new NotSupportedException("RPC procedure id " + id);
                name = "sp_executesql";
                p += 2;
            }
            else
            {
                name = Encoding.Unicode.GetString(message, p, nameLength * 2);
                p += nameLength * 2;
            }
            p += 2; // option flags
            var parameters = new List<Parameter>();
            while (p < message.Length)
            {
                int length = message[p++];
                var parameter = new Parameter { Name = Encoding.Unicode.GetString(message, p, length * 2) };
                p += length * 2;
                parameter.IsOutput = (message[p++] & 1) != 0;
                ReadValue(message, ref p, parameter);
                parameters.Add(parameter);
            }

            int status = 0;
            var results = name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)
                ? _session.Execute((string)parameters[0].Value, parameters.Skip(2).ToList())
                : _session.ExecuteProcedure(name, parameters, out status);
            WriteResults(results, DoneInProc, false);
            _w.Write((byte)0x79);
            _w.Write(status);
            ushort ordinal = 0;
            foreach (var parameter in parameters)
            {
                ordinal++;
                if (!parameter.IsOutput) continue;
                var type = parameter.Value is DBNull || parameter.Value == null ? parameter.Type : parameter.Value.GetType();
                if (type == typeof(float)) type = typeof(double);
                _w.Write((byte)0xAC);
                _w.Write((ushort)(ordinal - 1));
                WriteBVarChar(_w, parameter.Name);
                _w.Write((byte)1);
                _w.Write(0);
                _w.Write((ushort)1);
                int scale = Scale(type, new[] { parameter.Value });
                WriteTypeInfo(type, scale);
                WriteValue(type, parameter.Value, scale);
            }
            WriteDone(DoneProc, 0, 0, 0);
        }

        private void TransactionRequest(byte[] message)
        {
            int p = BitConverter.ToInt32(message, 0);
            switch (BitConverter.ToUInt16(message, p))
            {
                case 5:
                    _session.BeginTransaction();
                    WriteEnvChange(8, BitConverter.GetBytes(++_transaction), new byte[0]);
                    break;
                case 7:
                    _session.Commit();
                    WriteEnvChange(9, new byte[0], BitConverter.GetBytes(_transaction));
                    break;
                case 8:
                    _session.Rollback();
                    WriteEnvChange(10, new byte[0], BitConverter.GetBytes(_transaction));
                    break;
                default: throw new NotSupportedException("Transaction request " + BitConverter.ToUInt16(message, p));
            }
            WriteDone(Done, 0, 0, 0);
        }

        // Rows as COLMETADATA and ROW tokens; each result ends with a DONE (0xC1 = select, 0xC3 = insert).
        private void WriteResults(IList<Result> results, byte doneToken, bool lastIsFinal)
        {
            for (int i = 0; i < results.Count; i++)
            {
                var result = results[i];
                ushort status = (ushort)(lastIsFinal && i == results.Count - 1 ? 0 : More);
                if (result.Columns == null)
                {
                    WriteDone(doneToken, (ushort)(status | (result.RecordsAffected >= 0 ? Count : 0)), 0xC3, Math.Max(result.RecordsAffected, 0));
                    continue;
                }
                // Column metadata comes from the .NET types of the values, not from declared SQL
                // types. Decimals always go out with precision 38 and the largest scale found
                // among the values, dates as datetime, strings as nvarchar(max) and byte arrays as
                // varbinary(max). SQL Server instead describes each column by its declared type,
                // precision and length.
                var scales = result.Columns.Select((c, n) => Scale(c.Type, result.Rows.Select(r => r[n]))).ToArray();
                _w.Write((byte)0x81);
                _w.Write((ushort)result.Columns.Count);
                for (int n = 0; n < result.Columns.Count; n++)
                {
                    _w.Write(0);
                    _w.Write((ushort)1); // nullable
                    WriteTypeInfo(result.Columns[n].Type, scales[n]);
                    WriteBVarChar(_w, result.Columns[n].Name);
                }
                foreach (var row in result.Rows)
                {
                    _w.Write((byte)0xD1);
                    for (int n = 0; n < result.Columns.Count; n++)
                        WriteValue(result.Columns[n].Type, row[n], scales[n]);
                }
                WriteDone(doneToken, (ushort)(status | Count), 0xC1, result.Rows.Count);
            }
        }

        private static int Scale(Type type, IEnumerable<object> values) =>
            type != typeof(decimal) ? 0 : values.Where(v => v != null && !(v is DBNull))
                .Select(v => (decimal.GetBits(Convert.ToDecimal(v))[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();

        private void WriteTypeInfo(Type type, int scale)
        {
            if (type == typeof(int)) _w.Write(new byte[] { 0x26, 4 });
            else if (type == typeof(long)) _w.Write(new byte[] { 0x26, 8 });
            else if (type == typeof(short)) _w.Write(new byte[] { 0x26, 2 });
            else if (type == typeof(byte)) _w.Write(new byte[] { 0x26, 1 });
            else if (type == typeof(bool)) _w.Write(new byte[] { 0x68, 1 });
            else if (type == typeof(decimal)) _w.Write(new byte[] { 0x6A, 17, 38, (byte)scale });
            else if (type == typeof(double)) _w.Write(new byte[] { 0x6D, 8 });
            else if (type == typeof(DateTime)) _w.Write(new byte[] { 0x6F, 8 });
            else if (type == typeof(Guid)) _w.Write(new byte[] { 0x24, 16 });
            else if (type == typeof(byte[])) _w.Write(new byte[] { 0xA5, 0xFF, 0xFF });
            else if (type == typeof(string))
            {
                _w.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                _w.Write(Collation);
            }
            else throw new NotSupportedException("Column type " + type);
        }

        private void WriteValue(Type type, object value, int scale)
        {
            bool isNull = value == null || value is DBNull;
            if (type == typeof(string) || type == typeof(byte[]))
            {
                // PLP: total length, one chunk, terminator
                if (isNull) { _w.Write(ulong.MaxValue); return; }
                var bytes = value as byte[] ?? Encoding.Unicode.GetBytes(value.ToString());
                _w.Write((ulong)bytes.Length);
                if (bytes.Length > 0) { _w.Write(bytes.Length); _w.Write(bytes); }
                _w.Write(0);
                return;
            }
            if (isNull) { _w.Write((byte)0); return; }
            if (type == typeof(int)) { _w.Write((byte)4); _w.Write(Convert.ToInt32(value)); }
            else if (type == typeof(long)) { _w.Write((byte)8); _w.Write(Convert.ToInt64(value)); }
            else if (type == typeof(short)) { _w.Write((byte)2); _w.Write(Convert.ToInt16(value)); }
            else if (type == typeof(byte)) { _w.Write((byte)1); _w.Write(Convert.ToByte(value)); }
            else if (type == typeof(bool)) { _w.Write((byte)1); _w.Write(Convert.ToBoolean(value)); }
            else if (type == typeof(double)) { _w.Write((byte)8); _w.Write(Convert.ToDouble(value)); }
            else if (type == typeof(Guid)) { _w.Write((byte)16); _w.Write(((Guid)value).ToByteArray()); }
            else if (type == typeof(DateTime))
            {
                var date = (DateTime)value;
                _w.Write((byte)8);
                _w.Write((date.Date - Epoch1900).Days);
                _w.Write((uint)Math.Min(Math.Round(date.TimeOfDay.Ticks * 300m / TimeSpan.TicksPerSecond), 300 * 86400 - 1));
            }
            else if (type == typeof(decimal))
            {
                // sign, then the unscaled value as a 128-bit little-endian integer at the column's scale
                var bits = decimal.GetBits(Convert.ToDecimal(value));
                var n = new ulong[] { (uint)bits[0], (uint)bits[1], (uint)bits[2], 0 };
                for (int s = (bits[3] >> 16) & 0xFF; s < scale; s++)
                {
                    ulong carry = 0;
                    for (int i = 0; i < 4; i++) { n[i] = n[i] * 10 + carry; carry = n[i] >> 32; n[i] &= 0xFFFFFFFF; }
                }
                _w.Write((byte)17);
                _w.Write((byte)(bits[3] < 0 ? 0 : 1));
                foreach (var part in n) _w.Write((uint)part);
            }
            else throw new NotSupportedException("Column type " + type);
        }

        // TYPE_INFO then the value, as the client sends RPC parameters.
        private static void ReadValue(byte[] m, ref int p, Parameter parameter)
        {
            byte type = m[p++];
            int length = 0, scale = 0;
            bool variable = true;
            switch (type)
            {
                case 0x30: case 0x32: length = 1; variable = false; break;  // INT1, BIT
                case 0x34: length = 2; variable = false; break;            // INT2
                case 0x38: case 0x3B: length = 4; variable = false; break; // INT4, FLT4
                case 0x7F: case 0x3E: case 0x3D: length = 8; variable = false; break; // INT8, FLT8, DATETIME
                case 0x1F: variable = false; break;                         // NULL
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: // INTN, BITN, FLTN, DATETIMN, GUIDN
                    length = m[p++];
                    break;
                case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                    p += 2;
                    scale = m[p++];
                    break;
                case 0x28: break; // DATEN
                case 0x2A: scale = m[p++]; break; // DATETIME2N
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD: // (N)VARCHAR, (N)CHAR, VARBINARY, BINARY
                {
                    bool plp = BitConverter.ToUInt16(m, p) == 0xFFFF;
                    p += type == 0xA5 || type == 0xAD ? 2 : 7;
                    byte[] bytes;
                    if (plp)
                    {
                        bool isNull = BitConverter.ToUInt64(m, p) == ulong.MaxValue;
                        p += 8;
                        var data = new MemoryStream();
                        for (int chunk; !isNull && (chunk = BitConverter.ToInt32(m, p)) > 0; p += chunk) data.Write(m, p += 4, chunk);
                        if (!isNull) p += 4;
                        bytes = isNull ? null : data.ToArray();
                    }
                    else
                    {
                        int n = BitConverter.ToUInt16(m, p);
                        p += 2;
                        bytes = n == 0xFFFF ? null : m.Skip(p).Take(n).ToArray();
                        if (bytes != null) p += n;
                    }
                    SetBytes(parameter, type, bytes);
                    return;
                }
                case 0x23: case 0x63: case 0x22: // TEXT, NTEXT, IMAGE
                {
                    p += type == 0x22 ? 4 : 9;
                    int n = BitConverter.ToInt32(m, p);
                    p += 4;
                    byte[] bytes = n < 0 ? null : m.Skip(p).Take(n).ToArray();
                    if (n > 0) p += n;
                    SetBytes(parameter, type, bytes);
                    return;
                }
                default: throw new NotSupportedException("Parameter type 0x" + type.ToString("X2"));
            }

            int size = variable ? m[p++] : length;
            int at = p;
            p += size;
            switch (type)
            {
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x26: // integers
                    var integerType = length == 1 ? (type == 0x32 ? typeof(bool) : typeof(byte)) : length == 2 ? typeof(short) : length == 4 ? typeof(int) : typeof(long);
                    parameter.Type = integerType;
                    parameter.Value = size == 0 ? DBNull.Value
                        : integerType == typeof(bool) ? m[at] != 0
                        : integerType == typeof(byte) ? m[at]
                        : integerType == typeof(short) ? BitConverter.ToInt16(m, at)
                        : integerType == typeof(int) ? (object)BitConverter.ToInt32(m, at) : BitConverter.ToInt64(m, at);
                    break;
                case 0x68:
                    parameter.Type = typeof(bool);
                    parameter.Value = size == 0 ? DBNull.Value : (object)(m[at] != 0);
                    break;
                case 0x3B: case 0x3E: case 0x6D:
                    parameter.Type = length == 4 ? typeof(float) : typeof(double);
                    parameter.Value = size == 0 ? DBNull.Value : length == 4 ? BitConverter.ToSingle(m, at) : (object)BitConverter.ToDouble(m, at);
                    break;
                case 0x24:
                    parameter.Type = typeof(Guid);
                    parameter.Value = size == 0 ? DBNull.Value : (object)new Guid(m.Skip(at).Take(16).ToArray());
                    break;
                case 0x6A: case 0x6C:
                    parameter.Type = typeof(decimal);
                    if (size == 0) { parameter.Value = DBNull.Value; break; }
                    var digits = new byte[16];
                    Buffer.BlockCopy(m, at + 1, digits, 0, size - 1);
                    parameter.Value = new decimal(BitConverter.ToInt32(digits, 0), BitConverter.ToInt32(digits, 4), BitConverter.ToInt32(digits, 8), m[at] == 0, (byte)scale);
                    break;
                case 0x3D: case 0x6F:
                    parameter.Type = typeof(DateTime);
                    parameter.Value = size == 0 ? DBNull.Value
                        : size == 4 ? Epoch1900.AddDays(BitConverter.ToUInt16(m, at)).AddMinutes(BitConverter.ToUInt16(m, at + 2))
                        : (object)Epoch1900.AddDays(BitConverter.ToInt32(m, at)).AddTicks((long)Math.Round(BitConverter.ToUInt32(m, at + 4) * (decimal)TimeSpan.TicksPerSecond / 300));
                    break;
                case 0x28: case 0x2A:
                    parameter.Type = typeof(DateTime);
                    if (size == 0) { parameter.Value = DBNull.Value; break; }
                    long time = 0;
                    for (int i = size - 4; i >= 0 && type == 0x2A; i--) time = time << 8 | m[at + i];
                    int days = m[at + size - 3] | m[at + size - 2] << 8 | m[at + size - 1] << 16;
                    parameter.Value = new DateTime(1, 1, 1).AddDays(days).AddTicks(time * (long)Math.Pow(10, 7 - scale));
                    break;
                case 0x1F:
                    parameter.Type = typeof(object);
                    parameter.Value = DBNull.Value;
                    break;
            }
        }

        private static void SetBytes(Parameter parameter, byte type, byte[] bytes)
        {
            bool binary = type == 0xA5 || type == 0xAD || type == 0x22;
            parameter.Type = binary ? typeof(byte[]) : typeof(string);
            parameter.Value = bytes == null ? DBNull.Value
                : binary ? bytes
                : (object)(type == 0xA7 || type == 0xAF || type == 0x23 ? Ansi : Encoding.Unicode).GetString(bytes);
        }

        private void WriteError(Exception e)
        {
            WriteToken(0xAA, w =>
            {
                w.Write((e as SqlError)?.Number ?? 50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)e.Message.Length);
                w.Write(Encoding.Unicode.GetBytes(e.Message));
                WriteBVarChar(w, "SqlServer");
                WriteBVarChar(w, "");
                w.Write(1);
            });
        }

        private void WriteDone(byte token, ushort status, ushort command, long count)
        {
            _w.Write(token);
            _w.Write(status);
            _w.Write(command);
            _w.Write(count);
        }

        // ENVCHANGE: type, new value, old value, each with a one-byte length (in characters for names)
        private void WriteEnvChange(byte type, byte[] newValue, byte[] oldValue) => WriteToken(0xE3, w =>
        {
            int unit = type == 7 || type >= 8 ? 1 : 2;
            w.Write(type);
            w.Write((byte)(newValue.Length / unit));
            w.Write(newValue);
            w.Write((byte)(oldValue.Length / unit));
            w.Write(oldValue);
        });

        private void WriteToken(byte token, Action<BinaryWriter> body)
        {
            var buffer = new MemoryStream();
            body(new BinaryWriter(buffer));
            _w.Write(token);
            _w.Write((ushort)buffer.Length);
            _w.Write(buffer.ToArray());
        }

        private static void WriteBVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        private static byte[] Unicode(string s) => Encoding.Unicode.GetBytes(s);
    }
}
