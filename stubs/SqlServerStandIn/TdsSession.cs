// A stand-in for SQL Server (not SQL Server itself): one client connection, speaking as much TDS 7.4
// (MS-TDS) as System.Data.SqlClient needs: PRELOGIN without encryption, LOGIN7, SQL batches, RPC
// sp_executesql, transaction manager requests, result sets and errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    internal sealed class TdsSession
    {
        private const ushort DoneMore = 0x0001, DoneError = 0x0002, DoneCount = 0x0010, DoneAttention = 0x0020;
        private const byte TokenDone = 0xFD, TokenDoneProc = 0xFE, TokenDoneInProc = 0xFF;

        private readonly StandInServer Server;
        private readonly TcpClient Client;
        private readonly NetworkStream Stream;
        private SqliteConnection Connection;
        private int PacketSize = 4096;
        private byte PacketId;
        private long TransactionId;

        public TdsSession(StandInServer server, TcpClient client)
        {
            Server = server;
            Client = client;
            Stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] message;
                while ((message = ReadMessage(out type, out status)) != null)
                {
                    // Packet status 0x08 asks for a session reset before the request; this stub
                    // only rolls back an open transaction, while SQL Server also resets the rest
                    // of the session state, such as temporary tables and SET options.
                    if ((status & 0x08) != 0 && TransactionId != 0) EndTransaction("ROLLBACK", 10, new TokenWriter());
                    try
                    {
                        switch (type)
                        {
                            case 0x12: Send(PreLoginResponse()); break;
                            case 0x10: Login(message); break;
                            case 0x01: Batch(Encoding.Unicode.GetString(message, SkipHeaders(message), message.Length - SkipHeaders(message)), null, false); break;
                            case 0x03: Rpc(message); break;
                            case 0x0E: TransactionRequest(message); break;
                            case 0x06: Send(new TokenWriter().Done(TokenDone, DoneAttention, 0, 0)); break;
                            default: throw new NotSupportedException("The stand-in does not take TDS messages of type " + type);
                        }
                    }
                    catch (Exception e) when (e is NotSupportedException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidCastException)
                    {
                        Send(new TokenWriter().Error(e.Message).Done(type == 0x03 ? TokenDoneProc : TokenDone, DoneError, 0, 0));
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                if (Connection != null) Connection.Dispose();
                Client.Dispose();
            }
        }

        private byte[] ReadMessage(out byte type, out byte status)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            do
            {
                try { Stream.ReadExactly(header, 0, 8); }
                catch (EndOfStreamException) { return null; }
                if (message.Length == 0)
                {
                    type = header[0];
                    status = header[1];
                }
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                Stream.ReadExactly(payload, 0, payload.Length);
                message.Write(payload, 0, payload.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        /// <summary>Sends a reply (type 4), in packets of the size agreed at login.</summary>
        private void Send(TokenWriter reply)
        {
            byte[] payload = reply.ToArray();
            int offset = 0;
            do
            {
                int size = Math.Min(PacketSize - 8, payload.Length - offset);
                bool last = offset + size >= payload.Length;
                byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, PacketId++, 0 };
                Stream.Write(header, 0, 8);
                Stream.Write(payload, offset, size);
                offset += size;
            } while (offset < payload.Length);
            Stream.Flush();
        }

        private static TokenWriter PreLoginResponse()
        {
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            TokenWriter reply = new TokenWriter();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                reply.Byte((byte)i).BigEndian(offset).BigEndian(options[i].Length);
                offset += options[i].Length;
            }
            reply.Byte(0xFF);
            foreach (byte[] option in options) reply.Bytes(option);
            return reply;
        }

        /// <summary>
        /// The user name and password in LOGIN7 are never read, so every login succeeds here,
        /// unlike SQL Server, which authenticates it. The requested database is only echoed back in
        /// the ENVCHANGE, and the same database is opened whatever was asked for, while SQL Server
        /// fails the login when that database does not exist.
        /// </summary>
        private void Login(byte[] login)
        {
            int size = BitConverter.ToInt32(login, 8);
            PacketSize = size >= 512 && size <= 32767 ? size : 4096;
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            Connection = Server.OpenDatabase();
            TokenWriter reply = new TokenWriter();
            reply.EnvChange(1, w => w.BVarChar(database.Length > 0 ? database : "master").BVarChar("master"));
            reply.EnvChange(7, w => w.Byte(5).Bytes(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }).Byte(0));
            reply.EnvChange(4, w => w.BVarChar(PacketSize.ToString(CultureInfo.InvariantCulture)).BVarChar("4096"));
            TokenWriter ack = new TokenWriter().Byte(1).Bytes(new byte[] { 0x74, 0, 0, 4 }).BVarChar("Microsoft SQL Server").Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            reply.Byte(0xAD).UShort(ack.Length).Bytes(ack.ToArray());
            Send(reply.Done(TokenDone, 0, 0, 0));
        }

        /// <summary>Length of ALL_HEADERS at the start of a batch, RPC or transaction request.</summary>
        private static int SkipHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private void Batch(string sql, IDictionary<string, object> parameters, bool rpc)
        {
            string error;
            List<StatementResult> results = Server.Execute(Connection, sql, parameters, out error);
            TokenWriter reply = new TokenWriter();
            foreach (StatementResult result in results)
            {
                if (result.Columns != null)
                    reply.ResultSet(result).Done(rpc ? TokenDoneInProc : TokenDone, DoneMore | DoneCount, 0xC1, result.Rows.Count);
                else
                    reply.Done(rpc ? TokenDoneInProc : TokenDone, (ushort)(DoneMore | (result.Affected >= 0 ? DoneCount : 0)), 0, Math.Max(result.Affected, 0));
            }
            if (error != null) reply.Error(error);
            Send(reply.Done(rpc ? TokenDoneProc : TokenDone, error != null ? DoneError : (ushort)0, 0, 0));
        }

        /// <summary>RPC sp_executesql: @stmt, @params, then the parameters by name.</summary>
        private void Rpc(byte[] message)
        {
            RpcReader reader = new RpcReader(message, SkipHeaders(message));
            ushort nameLength = reader.UShort();
            string procedure = nameLength == 0xFFFF ? (reader.UShort() == 10 ? "sp_executesql" : "") : reader.Text(nameLength);
            reader.UShort();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (!reader.AtEnd)
                parameters.Add(reader.Parameter());
            // Only sp_executesql runs in this stub; SQL Server runs any stored procedure an RPC
            // names.
            if (procedure != "sp_executesql" || parameters.Count == 0)
            {
                Send(new TokenWriter().Error("The stand-in runs no procedure but sp_executesql").Done(TokenDoneProc, DoneError, 0, 0));
                return;
            }
            // Skip(2) drops @stmt and @params, so the declarations in @params are never read.
            // Values keep the TDS types they were sent with, and a name that is not declared is
            // not rejected, as sp_executesql in SQL Server would reject it.
            Batch((string)parameters[0].Value, parameters.Skip(2).ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase), true);
        }

        /// <summary>Transaction manager request: begin (5), commit (7), rollback (8).</summary>
        private void TransactionRequest(byte[] message)
        {
            // Only the request type is read; the isolation level and transaction name after it are
            // ignored, so every begin opens the same SQLite BEGIN IMMEDIATE transaction, where SQL
            // Server applies the requested level. Save points and other requests get an error.
            ushort request = BitConverter.ToUInt16(message, SkipHeaders(message));
            TokenWriter reply = new TokenWriter();
            if (request == 5)
            {
                string error = Run("BEGIN IMMEDIATE");
                if (error == null)
                {
                    TransactionId = DateTime.Now.Ticks;
                    reply.EnvChange(8, w => w.Byte(8).Long(TransactionId).Byte(0));
                }
                else
                    reply.Error(error);
            }
            else if (request == 7 || request == 8)
                EndTransaction(request == 7 ? "COMMIT" : "ROLLBACK", (byte)(request == 7 ? 9 : 10), reply);
            else
                reply.Error("The stand-in takes no transaction request of type " + request);
            Send(reply.Done(TokenDone, reply.HasError ? DoneError : (ushort)0, 0, 0));
        }

        private void EndTransaction(string sql, byte envChange, TokenWriter reply)
        {
            string error = Run(sql);
            if (error != null && sql == "COMMIT")
                reply.Error(error);
            long id = TransactionId;
            TransactionId = 0;
            reply.EnvChange(envChange, w => w.Byte(0).Byte(8).Long(id));
        }

        private string Run(string sql)
        {
            try
            {
                using (SqliteCommand command = new SqliteCommand(sql, Connection))
                    command.ExecuteNonQuery();
                return null;
            }
            catch (SqliteException e)
            {
                return e.Message;
            }
        }
    }

    /// <summary>Reads the parameters of an RPC request (MS-TDS TYPE_INFO and values).</summary>
    internal sealed class RpcReader
    {
        private readonly byte[] Data;
        private int Position;

        public RpcReader(byte[] data, int position)
        {
            Data = data;
            Position = position;
        }

        public bool AtEnd
        {
            get { return Position >= Data.Length; }
        }

        public byte Byte() { return Data[Position++]; }

        public ushort UShort() { Position += 2; return BitConverter.ToUInt16(Data, Position - 2); }

        public int Int() { Position += 4; return BitConverter.ToInt32(Data, Position - 4); }

        public string Text(int chars)
        {
            Position += chars * 2;
            return Encoding.Unicode.GetString(Data, Position - chars * 2, chars * 2);
        }

        private byte[] Take(int count)
        {
            Position += count;
            return Data.Skip(Position - count).Take(count).ToArray();
        }

        /// <summary>A PLP value: total length, chunks, a zero-length terminator.</summary>
        private byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(Data, Position);
            Position += 8;
            if (total == ulong.MaxValue) return null;
            MemoryStream value = new MemoryStream();
            for (int chunk = Int(); chunk > 0; chunk = Int())
                value.Write(Take(chunk), 0, chunk);
            return value.ToArray();
        }

        public KeyValuePair<string, object> Parameter()
        {
            string name = Text(Byte());
            Byte();
            byte type = Byte();
            byte[] data;
            switch (type)
            {
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    // NVARCHAR, NCHAR, BIGVARCHAR, BIGCHAR, BIGVARBINARY, BIGBINARY: USHORTLEN or PLP
                    int max = UShort();
                    if (type != 0xA5 && type != 0xAD) Position += 5;
                    if (max == 0xFFFF)
                        data = Plp();
                    else
                    {
                        int length = UShort();
                        data = length == 0xFFFF ? null : Take(length);
                    }
                    break;
                case 0x22: case 0x23: case 0x63:
                    // IMAGE, TEXT, NTEXT: LONGLEN
                    Int();
                    if (type != 0x22) Position += 5;
                    int size = Int();
                    data = size < 0 ? null : Take(size);
                    break;
                case 0x26: case 0x6D: case 0x68:
                    // INTN, FLTN, BITN
                    Byte();
                    data = Take(Byte());
                    if (data.Length == 0) return new KeyValuePair<string, object>(name, null);
                    object number = type == 0x6D ? (data.Length == 8 ? BitConverter.ToDouble(data, 0) : BitConverter.ToSingle(data, 0))
                        : data.Length == 8 ? BitConverter.ToInt64(data, 0) : data.Length == 4 ? BitConverter.ToInt32(data, 0)
                        : data.Length == 2 ? BitConverter.ToInt16(data, 0) : (object)(long)data[0];
                    return new KeyValuePair<string, object>(name, number);
                default:
                    throw new NotSupportedException("The stand-in takes no RPC parameter of TDS type 0x" + type.ToString("X2"));
            }
            object value = data;
            if (data != null && (type == 0xE7 || type == 0xEF || type == 0x63))
                value = Encoding.Unicode.GetString(data);
            else if (data != null && (type == 0xA7 || type == 0xAF || type == 0x23))
                value = Encoding.Latin1.GetString(data);
            return new KeyValuePair<string, object>(name, value);
        }
    }
}
