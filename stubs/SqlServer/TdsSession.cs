/*
 * Stand-in for SQL Server as 006 reaches it through System.Data.SqlClient: one client connection,
 * spoken to in TDS 7.4 (PRELOGIN without encryption, LOGIN7 with any user and password, SQL batches,
 * sp_executesql RPCs, transaction-manager requests, attention). Each statement goes as it is, with its
 * parameters as typed values, to the listener's one SQLite connection, one request at a time; a transaction
 * is a savepoint on it, so that one client's transaction does not lock the others out of the file, as SQL
 * Server's row locks would not (SQLite locks the whole file). Rows come back typed by the
 * column's declared type (UNIQUEIDENTIFIER, INT, SMALLINT, TINYINT, BIT, DATETIME, NVARCHAR...) or, for an
 * expression, by its value; a failure comes back as an ERROR token, which the client raises as SqlException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// Reads each client message whole and dispatches it by packet type. Each reply is built in
    /// memory while the shared connection is locked, then split into packets of the negotiated
    /// size. Unlike SQL Server, which can send rows while a query is still running, nothing reaches
    /// the client until the request has finished or failed.
    /// </summary>
    internal sealed class TdsSession
    {
        // Packet types.
        private const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, TransactionManager = 0x0E, PreLogin = 0x12;
        // Tokens.
        private const byte ReturnStatus = 0x79, ColMetadata = 0x81, Error = 0xAA, LoginAck = 0xAD, Row = 0xD1, EnvChange = 0xE3,
            Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        // DONE status bits; the SELECT command code.
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20, Select = 0xC1;
        // Data types (TYPE_INFO).
        private const byte GuidType = 0x24, IntN = 0x26, DateN = 0x28, DateTime2N = 0x2A, BitN = 0x68, FloatN = 0x6D, DateTimeN = 0x6F,
            VarBinary = 0xA5, VarChar = 0xA7, Binary = 0xAD, Char = 0xAF, NVarChar = 0xE7, NChar = 0xEF;
        private const ushort Max = 0xFFFF;
        // SQL_Latin1_General_CP1_CI_AS: LCID 1033, case-insensitive, sort id 52 (code page 1252).
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1), Epoch1 = new DateTime(1, 1, 1);

        private readonly TcpClient client;
        private readonly SqliteConnection connection;
        private NetworkStream stream;
        private int packetSize = 4096;
        private byte packetId;
        private long transaction;
        private static long lastTransaction;

        public TdsSession(TcpClient client, SqliteConnection connection)
        {
            this.client = client;
            this.connection = connection;
        }

        public void Run()
        {
            try
            {
                using (client)
                {
                    stream = client.GetStream();
                    byte type;
                    byte[] message;
                    while ((message = Receive(out type)) != null)
                    {
                        if (type == PreLogin)
                            Send(PreLoginReply());
                        else if (type == Login7)
                            Login(message);
                        else if (type == SqlBatch)
                            Respond(Done, w => Execute(w, Encoding.Unicode.GetString(message, Headers(message), message.Length - Headers(message)), new List<KeyValuePair<string, object>>(), Done));
                        else if (type == Rpc)
                            Respond(DoneProc, w => Procedure(w, message));
                        else if (type == TransactionManager)
                            Respond(Done, w => Transaction(w, message));
                        else if (type == Attention)
                            Respond(Done, w => WriteDone(w, Done, DoneAttention, 0, 0));
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            if (transaction != 0)
                lock (connection)
                    Execute("ROLLBACK TO T" + transaction + "; RELEASE T" + transaction);
        }

        private static byte[] PreLoginReply()
        {
            // Options VERSION (11.0), ENCRYPTION (2: not supported), INSTOPT (0: instance matches), MARS (0: off).
            byte[] ids = { 0, 1, 2, 4 };
            byte[][] options = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            MemoryStream reply = new MemoryStream();
            int offset = ids.Length * 5 + 1;
            for (int i = 0; i < ids.Length; i++)
            {
                reply.Write(new[] { ids[i], (byte)(offset >> 8), (byte)offset, (byte)0, (byte)options[i].Length }, 0, 5);
                offset += options[i].Length;
            }
            reply.WriteByte(0xFF);
            foreach (byte[] option in options)
                reply.Write(option, 0, option.Length);
            return reply.ToArray();
        }

        private void Login(byte[] message)
        {
            int requested = BitConverter.ToInt32(message, 8);
            string database = Encoding.Unicode.GetString(message, BitConverter.ToUInt16(message, 68), BitConverter.ToUInt16(message, 70) * 2);
            if (database.Length == 0)
                database = "master";
            Respond(Done, w =>
            {
                // The database named at login is only echoed back and every session works on the
                // same SQLite file, whereas SQL Server would switch to that database or refuse the
                // login if it did not exist.
                WriteEnvChange(w, 1, Unicode(database), Unicode("master"));
                WriteEnvChange(w, 7, Collation, new byte[0]);
                WriteToken(w, LoginAck, t =>
                {
                    t.Write((byte)1);
                    t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                    t.Write((byte)"SqlServer".Length);
                    t.Write(Encoding.Unicode.GetBytes("SqlServer"));
                    t.Write(new byte[] { 11, 0, 0, 0 });
                });
                WriteEnvChange(w, 4, Unicode(requested.ToString(CultureInfo.InvariantCulture)), Unicode(packetSize.ToString(CultureInfo.InvariantCulture)));
                WriteDone(w, Done, 0, 0, 0);
            });
            packetSize = requested;
        }

        /// <summary>An RPC: sp_executesql with its statement, its parameter declaration and the parameter values.</summary>
        private void Procedure(BinaryWriter w, byte[] message)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(message));
            r.BaseStream.Position = Headers(message);
            ushort nameLength = r.ReadUInt16();
            string name = nameLength == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "") : Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
            r.ReadUInt16();
            // Only sp_executesql is run here, and any other procedure fails as if it did not
            // exist, while SQL Server would run any procedure that is defined.
            if (!string.Equals(name, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Could not find stored procedure '" + name + "'.");
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (r.BaseStream.Position < message.Length)
            {
                string parameter = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                r.ReadByte();
                parameters.Add(new KeyValuePair<string, object>(parameter, ReadValue(r)));
            }
            Execute(w, (string)parameters[0].Value, parameters.Skip(2).ToList(), DoneInProc);
            w.Write(ReturnStatus);
            w.Write(0);
            WriteDone(w, DoneProc, 0, 0, 0);
        }

        /// <summary>Begin, commit or roll back this client's transaction (a savepoint).</summary>
        private void Transaction(BinaryWriter w, byte[] message)
        {
            ushort request = BitConverter.ToUInt16(message, Headers(message));
            byte[] descriptor = BitConverter.GetBytes(transaction);
            // Only begin (5), commit (7) and rollback (8) are handled here; SQL Server also
            // accepts other transaction manager requests, such as saving a transaction, which fail
            // in this stub.
            if (request == 5)
            {
                transaction = ++lastTransaction;
                Execute("SAVEPOINT T" + transaction);
                WriteEnvChange(w, 8, BitConverter.GetBytes(transaction), new byte[0]);
            }
            else if (request == 7 || request == 8)
            {
                Execute((request == 7 ? "" : "ROLLBACK TO T" + transaction + "; ") + "RELEASE T" + transaction);
                transaction = 0;
                WriteEnvChange(w, (byte)(request == 7 ? 9 : 10), new byte[0], descriptor);
            }
            else
                throw new NotSupportedException("Transaction manager request " + request + " is not supported.");
            WriteDone(w, Done, 0, 0, 0);
        }

        private void Execute(string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
                command.ExecuteNonQuery();
        }

        /// <summary>Runs the statement(s) with their parameters: a result for each row set, then the count of changed rows.</summary>
        private void Execute(BinaryWriter w, string sql, List<KeyValuePair<string, object>> parameters, byte done)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0)
                            WriteDone(w, done, DoneMore | DoneCount, Select, WriteResult(w, reader));
                    }
                    while (reader.NextResult());
                    int changed = reader.RecordsAffected;
                    WriteDone(w, done, (ushort)((done == Done ? 0 : DoneMore) | (changed >= 0 ? DoneCount : 0)), 0, Math.Max(changed, 0));
                }
            }
        }

        /// <summary>COLMETADATA and the ROWs of the reader's current row set; returns the row count.</summary>
        private static int WriteResult(BinaryWriter w, SqliteDataReader reader)
        {
            int count = reader.FieldCount;
            Type[] types = new Type[count];
            for (int i = 0; i < count; i++)
                types[i] = reader.GetDataTypeName(i).Length > 0 ? reader.GetFieldType(i) : null;
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[count];
                for (int i = 0; i < count; i++)
                    row[i] = reader.GetValue(i);
                rows.Add(row);
            }

            w.Write(ColMetadata);
            w.Write((ushort)count);
            byte[] kinds = new byte[count];
            int[] sizes = new int[count];
            for (int i = 0; i < count; i++)
            {
                Type type = types[i];
                bool fitsInt = true, fitsLength = true;
                foreach (object[] row in rows)
                {
                    if (type == null && !(row[i] is DBNull))
                        type = row[i].GetType();
                    if (row[i] is long)
                        fitsInt &= (long)row[i] >= int.MinValue && (long)row[i] <= int.MaxValue;
                    if (!(row[i] is DBNull) && (type == typeof(string) || type == typeof(byte[])))
                        fitsLength &= (row[i] is byte[] ? ((byte[])row[i]).Length : Convert.ToString(row[i], CultureInfo.InvariantCulture).Length * 2) <= 8000;
                }
                // Decimal values go out as an 8-byte FLOAT, so the client reads a double, where
                // SQL Server would send DECIMAL with its precision and scale.
                if (type == typeof(Guid))
                    Column(kinds, sizes, i, GuidType, 16);
                else if (type == typeof(bool))
                    Column(kinds, sizes, i, BitN, 1);
                else if (type == typeof(byte) || type == typeof(short) || type == typeof(int) || type == typeof(long))
                    Column(kinds, sizes, i, IntN, type == typeof(byte) ? 1 : type == typeof(short) ? 2 : type == typeof(int) || fitsInt ? 4 : 8);
                else if (type == typeof(DateTime))
                    Column(kinds, sizes, i, DateTimeN, 8);
                else if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                    Column(kinds, sizes, i, FloatN, 8);
                else
                    Column(kinds, sizes, i, type == typeof(byte[]) ? VarBinary : NVarChar, fitsLength ? 8000 : Max);
                w.Write(0u);
                w.Write((ushort)1);
                w.Write(kinds[i]);
                if (kinds[i] == NVarChar || kinds[i] == VarBinary)
                    w.Write((ushort)sizes[i]);
                else
                    w.Write((byte)sizes[i]);
                if (kinds[i] == NVarChar)
                    w.Write(Collation);
                string name = reader.GetName(i);
                w.Write((byte)name.Length);
                w.Write(Encoding.Unicode.GetBytes(name));
            }

            foreach (object[] row in rows)
            {
                w.Write(Row);
                for (int i = 0; i < count; i++)
                    WriteValue(w, kinds[i], sizes[i], row[i]);
            }
            return rows.Count;
        }

        private static void Column(byte[] kinds, int[] sizes, int i, byte kind, int size)
        {
            kinds[i] = kind;
            sizes[i] = size;
        }

        private static void WriteValue(BinaryWriter w, byte kind, int size, object value)
        {
            if (value is DBNull && (kind == NVarChar || kind == VarBinary))
            {
                if (size == Max)
                    w.Write(ulong.MaxValue);
                else
                    w.Write((ushort)0xFFFF);
                return;
            }
            if (value is DBNull)
            {
                w.Write((byte)0);
                return;
            }
            if (kind != NVarChar && kind != VarBinary)
                w.Write((byte)size);
            if (kind == GuidType)
                w.Write(((Guid)value).ToByteArray());
            else if (kind == BitN)
                w.Write(Convert.ToBoolean(value));
            else if (kind == IntN && size == 1)
                w.Write(Convert.ToByte(value));
            else if (kind == IntN && size == 2)
                w.Write(Convert.ToInt16(value));
            else if (kind == IntN && size == 4)
                w.Write(Convert.ToInt32(value));
            else if (kind == IntN)
                w.Write(Convert.ToInt64(value));
            else if (kind == FloatN)
                w.Write(Convert.ToDouble(value));
            else if (kind == DateTimeN)
            {
                DateTime time = (DateTime)value;
                int days = (time.Date - Epoch1900).Days;
                long ticks = (long)Math.Round(time.TimeOfDay.Ticks * 3 / 100000.0);
                if (ticks >= 300L * 86400)
                {
                    days++;
                    ticks = 0;
                }
                w.Write(days);
                w.Write((uint)ticks);
            }
            else
            {
                byte[] bytes = value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                if (size == Max)
                {
                    w.Write((ulong)bytes.Length);
                    if (bytes.Length > 0)
                        w.Write(bytes.Length);
                    w.Write(bytes);
                    w.Write(0);
                }
                else
                {
                    w.Write((ushort)bytes.Length);
                    w.Write(bytes);
                }
            }
        }

        /// <summary>A parameter's TYPE_INFO and value, as the CLR value SQLite is given.</summary>
        private static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            if (type == VarChar || type == Char || type == NVarChar || type == NChar || type == VarBinary || type == Binary)
            {
                ushort size = r.ReadUInt16();
                if (type != VarBinary && type != Binary)
                    r.ReadBytes(5);
                byte[] bytes = size == Max ? ReadPlp(r) : ReadBytes(r, r.ReadUInt16());
                if (bytes == null || type == VarBinary || type == Binary)
                    return bytes;
                return (type == NVarChar || type == NChar ? Encoding.Unicode : Ansi).GetString(bytes);
            }
            int scale = 7;
            if (type == DateTime2N)
                scale = r.ReadByte();
            else if (type != DateN)
                r.ReadByte();
            int length = r.ReadByte();
            if (length == 0)
                return null;
            if (type == IntN)
                return length == 1 ? r.ReadByte() : length == 2 ? r.ReadInt16() : length == 4 ? r.ReadInt32() : (object)r.ReadInt64();
            if (type == BitN)
                return r.ReadByte() != 0;
            if (type == GuidType)
                return new Guid(r.ReadBytes(16));
            if (type == FloatN)
                return length == 4 ? r.ReadSingle() : (object)r.ReadDouble();
            if (type == DateTimeN && length == 8)
                return Epoch1900.AddDays(r.ReadInt32()).AddTicks((long)Math.Round(r.ReadUInt32() * 100000.0 / 3));
            if (type == DateN)
                return Epoch1.AddDays(ReadInteger(r, 3));
            if (type == DateTime2N)
            {
                long time = ReadInteger(r, length - 3);
                for (; scale < 7; scale++)
                    time *= 10;
                return Epoch1.AddDays(ReadInteger(r, 3)).AddTicks(time);
            }
            // Parameters of types not read above, such as DECIMAL, MONEY, TIME, DATETIMEOFFSET or
            // a 4-byte SMALLDATETIME, are refused here, though SQL Server accepts them.
            throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported.");
        }

        private static long ReadInteger(BinaryReader r, int length)
        {
            long value = 0;
            for (int i = 0; i < length; i++)
                value |= (long)r.ReadByte() << (8 * i);
            return value;
        }

        private static byte[] ReadBytes(BinaryReader r, ushort length)
        {
            return length == 0xFFFF ? null : r.ReadBytes(length);
        }

        private static byte[] ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream value = new MemoryStream();
            for (int chunk = r.ReadInt32(); chunk > 0; chunk = r.ReadInt32())
                value.Write(r.ReadBytes(chunk), 0, chunk);
            return value.ToArray();
        }

        /// <summary>The offset past ALL_HEADERS (sent before batches, RPCs and transaction requests).</summary>
        private static int Headers(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private static byte[] Unicode(string text)
        {
            return Encoding.Unicode.GetBytes(text);
        }

        private static void WriteEnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            // Names and sizes go as B_VARCHAR (length in characters), the others as B_VARBYTE.
            int unit = type == 1 || type == 4 ? 2 : 1;
            WriteToken(w, EnvChange, t =>
            {
                t.Write(type);
                t.Write((byte)(newValue.Length / unit));
                t.Write(newValue);
                t.Write((byte)(oldValue.Length / unit));
                t.Write(oldValue);
            });
        }

        private static void WriteToken(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            MemoryStream buffer = new MemoryStream();
            body(new BinaryWriter(buffer));
            w.Write(token);
            w.Write((ushort)buffer.Length);
            w.Write(buffer.ToArray());
        }

        private static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        /// <summary>Sends what the work writes or, on a failure, an ERROR token and a DONE with the error bit.</summary>
        private void Respond(byte done, Action<BinaryWriter> work)
        {
            MemoryStream buffer = new MemoryStream();
            BinaryWriter w = new BinaryWriter(buffer);
            try
            {
                lock (connection)
                    work(w);
            }
            catch (Exception e)
            {
                // What was written may end inside a row: the client gets the error alone.
                buffer.SetLength(0);
                WriteToken(w, Error, t =>
                {
                    t.Write(50000);
                    t.Write((byte)1);
                    t.Write((byte)16);
                    t.Write((ushort)e.Message.Length);
                    t.Write(Unicode(e.Message));
                    t.Write((byte)"SqlServer".Length);
                    t.Write(Unicode("SqlServer"));
                    t.Write((byte)0);
                    t.Write(1);
                });
                WriteDone(w, done, DoneError, 0, 0);
            }
            Send(buffer.ToArray());
        }

        private byte[] Receive(out byte type)
        {
            MemoryStream message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = Read(8);
                if (header == null)
                    return null;
                type = header[0];
                byte[] body = Read((header[2] << 8 | header[3]) - 8);
                if (body == null)
                    return null;
                message.Write(body, 0, body.Length);
                if ((header[1] & 1) != 0)
                    return message.ToArray();
            }
        }

        private byte[] Read(int length)
        {
            byte[] data = new byte[length];
            for (int read = 0, n; read < length; read += n)
                if ((n = stream.Read(data, read, length - read)) == 0)
                    return null;
            return data;
        }

        private void Send(byte[] data)
        {
            int chunk = packetSize - 8, offset = 0;
            do
            {
                int length = Math.Min(chunk, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = Reply;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[5] = 51;
                packet[6] = ++packetId;
                Array.Copy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < data.Length);
        }
    }
}
