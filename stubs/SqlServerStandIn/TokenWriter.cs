// A stand-in for SQL Server (not SQL Server itself): writes the tokens of its TDS replies (MS-TDS):
// ENVCHANGE, DONE, ERROR, COLMETADATA and ROW. Column types come from the values: whole numbers as
// bigint, reals as float, blobs as varbinary(max), the rest as nvarchar(max).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class TokenWriter
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly MemoryStream Buffer = new MemoryStream();

        public bool HasError { get; private set; }

        public int Length
        {
            get { return (int)Buffer.Length; }
        }

        public byte[] ToArray()
        {
            return Buffer.ToArray();
        }

        public TokenWriter Byte(byte value)
        {
            Buffer.WriteByte(value);
            return this;
        }

        public TokenWriter Bytes(byte[] value)
        {
            Buffer.Write(value, 0, value.Length);
            return this;
        }

        public TokenWriter UShort(int value) { return Bytes(BitConverter.GetBytes((ushort)value)); }

        public TokenWriter Int(int value) { return Bytes(BitConverter.GetBytes(value)); }

        public TokenWriter Long(long value) { return Bytes(BitConverter.GetBytes(value)); }

        public TokenWriter BigEndian(int value) { return Byte((byte)(value >> 8)).Byte((byte)value); }

        /// <summary>B_VARCHAR: a length in characters (one byte), then UCS-2.</summary>
        public TokenWriter BVarChar(string value)
        {
            value = value.Length > 255 ? value.Substring(0, 255) : value;
            return Byte((byte)value.Length).Bytes(Encoding.Unicode.GetBytes(value));
        }

        public TokenWriter EnvChange(byte type, Action<TokenWriter> values)
        {
            TokenWriter body = new TokenWriter().Byte(type);
            values(body);
            return Byte(0xE3).UShort(body.Length).Bytes(body.ToArray());
        }

        public TokenWriter Done(byte token, ushort status, ushort command, long count)
        {
            return Byte(token).UShort(status).UShort(command).Long(count);
        }

        /// <summary>ERROR, class 16, so that SqlClient throws a SqlException with this message.</summary>
        public TokenWriter Error(string message)
        {
            HasError = true;
            TokenWriter body = new TokenWriter().Int(50000).Byte(1).Byte(16)
                .UShort(message.Length).Bytes(Encoding.Unicode.GetBytes(message))
                .BVarChar("SqlServerStandIn").BVarChar("").Int(1);
            return Byte(0xAA).UShort(body.Length).Bytes(body.ToArray());
        }

        /// <summary>COLMETADATA, then a ROW for each row.</summary>
        public TokenWriter ResultSet(StatementResult result)
        {
            char[] types = new char[result.Columns.Length];
            Byte(0x81).UShort(types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                object[] values = result.Rows.Select(r => r[i]).Where(v => v != null).ToArray();
                types[i] = values.Length > 0 && values.All(v => v is long) ? 'i'
                    : values.Length > 0 && values.All(v => v is long || v is double) ? 'f'
                    : values.Length > 0 && values.All(v => v is byte[]) ? 'b' : 's';
                // Every column is flagged nullable with user type 0, and its type comes from the
                // values, so a column that is empty or all null becomes nvarchar(max); SQL Server
                // reports each column's declared type and nullability.
                Int(0).UShort(0x0001);
                if (types[i] == 'i') Byte(0x26).Byte(8);
                else if (types[i] == 'f') Byte(0x6D).Byte(8);
                else if (types[i] == 'b') Byte(0xA5).UShort(0xFFFF);
                else Byte(0xE7).UShort(0xFFFF).Bytes(Collation);
                BVarChar(result.Columns[i]);
            }
            foreach (object[] row in result.Rows)
            {
                Byte(0xD1);
                for (int i = 0; i < types.Length; i++)
                {
                    object value = row[i];
                    if (types[i] == 'i' || types[i] == 'f')
                    {
                        if (value == null) Byte(0);
                        else if (types[i] == 'i') Byte(8).Long((long)value);
                        else Byte(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
                    }
                    else if (value == null)
                        Long(-1);
                    else
                        Plp(value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)));
                }
            }
            return this;
        }

        /// <summary>PLP: the total length, one chunk, and the terminator.</summary>
        private void Plp(byte[] value)
        {
            Long(value.Length);
            if (value.Length > 0) Int(value.Length).Bytes(value);
            Int(0);
        }
    }
}
