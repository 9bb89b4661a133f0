// Part of the SQL Server stand-in (stubs/SqlServer), not SQL Server: the TDS 7.4 packets and tokens
// it reads from and writes to System.Data.SqlClient.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>TDS token stream for one response (MS-TDS 2.2.7), cut into packets when sent.</summary>
    class TdsWriter
    {
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
        readonly MemoryStream ms = new MemoryStream();
        readonly BinaryWriter w;
        public TdsWriter() { w = new BinaryWriter(ms, Encoding.Unicode); }

        public void Append(TdsWriter other) { w.Flush(); other.w.Flush(); other.ms.WriteTo(ms); }
        public void U8(int v) => w.Write((byte)v);
        public void U16(int v) => w.Write((ushort)v);
        public void I32(int v) => w.Write(v);
        public void I64(long v) => w.Write(v);
        public void Bytes(byte[] b) => w.Write(b);
        public void BVarChar(string s) { U8(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { U16(s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            U8(0xE3); U16(3 + 2 * (newValue.Length + oldValue.Length)); U8(type); BVarChar(newValue); BVarChar(oldValue);
        }

        public void EnvChange(int type, byte[] newValue, byte[] oldValue)
        {
            U8(0xE3); U16(3 + newValue.Length + oldValue.Length); U8(type);
            U8(newValue.Length); Bytes(newValue); U8(oldValue.Length); Bytes(oldValue);
        }

        public const int More = 0x1, Error = 0x2, Count = 0x10, Attn = 0x20;

        /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
        public void Done(int token, int status, int curCmd, long rows) { U8(token); U16(status); U16(curCmd); I64(rows); }

        public void ErrorToken(int number, int cls, string msg)
        {
            string server = "STANDIN";
            U8(0xAA);
            U16(4 + 1 + 1 + 2 + 2 * msg.Length + 1 + 2 * server.Length + 1 + 4);
            // The state and line number are always 1, the procedure name is empty and the server
            // name is fixed, where SQL Server reports the real values for each error.
            I32(number); U8(1); U8(cls); UsVarChar(msg); BVarChar(server); BVarChar(""); I32(1);
        }

        public void LoginAck()
        {
            string prog = "Microsoft SQL Server";
            U8(0xAD); U16(1 + 4 + 1 + 2 * prog.Length + 4);
            U8(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar(prog); Bytes(new byte[] { 11, 0, 0x08, 0x34 });
        }

        public void ColMetadata(List<Col> cols)
        {
            U8(0x81); U16(cols.Count);
            foreach (var c in cols)
            {
                // Every column is marked nullable, unlike SQL Server, which reports each column's
                // own nullability.
                I32(0); U16(0x0001);   // user type, flags: nullable
                switch (c.Kind)
                {
                    case Kind.Int4: U8(0x26); U8(4); break;
                    case Kind.Int8: U8(0x26); U8(8); break;
                    case Kind.Bit: U8(0x68); U8(1); break;
                    case Kind.Float: U8(0x6D); U8(8); break;
                    case Kind.DateTime: U8(0x6F); U8(8); break;
                    case Kind.Text: U8(0xE7); U16(8000); Bytes(Collation); break;
                    case Kind.TextMax: U8(0xE7); U16(0xFFFF); Bytes(Collation); break;
                    case Kind.Bin: U8(0xA5); U16(8000); break;
                    case Kind.BinMax: U8(0xA5); U16(0xFFFF); break;
                }
                BVarChar(c.Name);
            }
        }

        static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        /// <summary>A value already converted by Values.To (long, double, bool, DateTime, string, byte[] or null).</summary>
        public void Value(Kind k, object v)
        {
            switch (k)
            {
                case Kind.Int4: if (v == null) U8(0); else { U8(4); I32((int)(long)v); } break;
                case Kind.Int8: if (v == null) U8(0); else { U8(8); I64((long)v); } break;
                case Kind.Bit: if (v == null) U8(0); else { U8(1); U8((bool)v ? 1 : 0); } break;
                case Kind.Float: if (v == null) U8(0); else { U8(8); w.Write((double)v); } break;
                case Kind.DateTime:
                    if (v == null) { U8(0); break; }
                    var dt = (DateTime)v;
                    int days = (dt.Date - Base1900).Days;
                    long ticks = (long)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                    if (ticks >= 25920000) ticks = 25919999;
                    U8(8); I32(days); w.Write((uint)ticks);
                    break;
                case Kind.Text:
                case Kind.Bin:
                    if (v == null) { U16(0xFFFF); break; }
                    var b = k == Kind.Text ? Encoding.Unicode.GetBytes((string)v) : (byte[])v;
                    U16(b.Length); Bytes(b);
                    break;
                default:   // PLP
                    if (v == null) { I64(-1); break; }
                    var p = k == Kind.TextMax ? Encoding.Unicode.GetBytes((string)v) : (byte[])v;
                    I64(p.Length);
                    if (p.Length > 0) { I32(p.Length); Bytes(p); }
                    I32(0);
                    break;
            }
        }

        /// <summary>Writes the stream as packets of type 4 (tabular result) no larger than packetSize.</summary>
        public void Send(Stream s, int packetSize, int spid, byte type = 4)
        {
            var data = ms.ToArray();
            int max = packetSize - 8, off = 0, id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                var pk = new byte[n + 8];
                pk[0] = type; pk[1] = (byte)(last ? 1 : 0);
                pk[2] = (byte)((n + 8) >> 8); pk[3] = (byte)(n + 8);
                pk[4] = (byte)(spid >> 8); pk[5] = (byte)spid; pk[6] = (byte)id++;
                Buffer.BlockCopy(data, off, pk, 8, n);
                s.Write(pk, 0, pk.Length);
                off += n;
            } while (off < data.Length);
            s.Flush();
        }
    }

    enum Kind { Int4, Int8, Bit, Float, DateTime, Text, TextMax, Bin, BinMax }

    class Col { public string Name; public Kind Kind; }

    /// <summary>Reads RPC parameter values (TYPE_INFO + value, MS-TDS 2.2.5) into SQLite values.</summary>
    static class ParamReader
    {
        static readonly Encoding Ansi;
        static ParamReader()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Ansi = Encoding.GetEncoding(1252);
        }

        public static string Date(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

        /// <summary>Returns long, double, string, byte[] or null.</summary>
        public static object Read(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x1F: return null;
                case 0x30: return (long)r.ReadByte();
                case 0x34: return (long)r.ReadInt16();
                case 0x38: return (long)r.ReadInt32();
                case 0x7F: return r.ReadInt64();
                case 0x32: return (long)r.ReadByte();
                case 0x3B: return (double)r.ReadSingle();
                case 0x3E: return r.ReadDouble();
                case 0x3C: return Money(r, 8);
                case 0x7A: return Money(r, 4);
                case 0x3D: return Date(DateTime8(r));
                case 0x3A: return Date(DateTime4(r));
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
                {
                    r.ReadByte();
                    int len = r.ReadByte();
                    if (len == 0) return null;
                    if (type == 0x6D) return len == 4 ? (double)r.ReadSingle() : r.ReadDouble();
                    if (type == 0x6E) return Money(r, len);
                    if (type == 0x6F) return Date(len == 4 ? DateTime4(r) : DateTime8(r));
                    switch (len) { case 1: return (long)r.ReadByte(); case 2: return (long)r.ReadInt16(); case 4: return (long)r.ReadInt32(); default: return r.ReadInt64(); }
                }
                case 0x24:
                {
                    r.ReadByte();
                    int len = r.ReadByte();
                    return len == 0 ? null : new Guid(r.ReadBytes(16)).ToString().ToUpperInvariant();
                }
                case 0x6A: case 0x6C: case 0x37: case 0x3F:
                {
                    r.ReadByte(); r.ReadByte();
                    int scale = r.ReadByte();
                    int len = r.ReadByte();
                    if (len == 0) return null;
                    bool positive = r.ReadByte() == 1;
                    var mag = new BigInteger(r.ReadBytes(len - 1), isUnsigned: true);
                    // Decimal and numeric values become double, so digits beyond double precision
                    // are lost, unlike SQL Server's exact decimal.
                    double v = (double)mag / Math.Pow(10, scale);
                    return positive ? v : -v;
                }
                case 0x28:
                {
                    int len = r.ReadByte();
                    return len == 0 ? null : Date(DateTime.MinValue.AddDays(U24(r)));
                }
                case 0x29: case 0x2A: case 0x2B:
                {
                    int scale = r.ReadByte();
                    int len = r.ReadByte();
                    if (len == 0) return null;
                    int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    var tb = new byte[8]; Array.Copy(r.ReadBytes(tlen), tb, tlen);
                    long units = BitConverter.ToInt64(tb, 0);
                    var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
                    if (type == 0x29) return time.ToString(@"hh\:mm\:ss\.fff");
                    var dt = DateTime.MinValue.AddDays(U24(r)).Add(time);
                    // The offset is added to the UTC time and then dropped, so the parameter
                    // arrives as local-time text with no offset, whereas SQL Server keeps the
                    // offset with the value.
                    if (type == 0x2B) dt = dt.AddMinutes(r.ReadInt16());
                    return Date(dt);
                }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                {
                    int max = r.ReadUInt16();
                    bool bin = type == 0xA5 || type == 0xAD;
                    if (!bin) r.ReadBytes(5);
                    byte[] b;
                    if (max == 0xFFFF) b = Plp(r);
                    else { int len = r.ReadUInt16(); b = len == 0xFFFF ? null : r.ReadBytes(len); }
                    if (b == null) return null;
                    if (bin) return b;
                    string s = type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Ansi.GetString(b);
                    // String parameters that match a date pattern are reformatted, so '05/03/2020'
                    // arrives as '2020-03-05 00:00:00.000', where SQL Server keeps an nvarchar
                    // parameter's text as sent.
                    return TSql.NormalizeDate(s);
                }
                default:
                    // Parameter types not listed here, such as xml or table-valued parameters,
                    // raise an error, where SQL Server accepts them.
                    throw new SqlErr(8016, "Parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in.");
            }
        }

        static int U24(BinaryReader r) { var b = r.ReadBytes(3); return b[0] | b[1] << 8 | b[2] << 16; }

        static double Money(BinaryReader r, int len)
        {
            if (len == 4) return r.ReadInt32() / 10000.0;
            long hi = r.ReadInt32(); uint lo = r.ReadUInt32();
            return ((hi << 32) | lo) / 10000.0;
        }

        static DateTime DateTime8(BinaryReader r)
        {
            int days = r.ReadInt32(); uint ticks = r.ReadUInt32();
            return new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
        }

        static DateTime DateTime4(BinaryReader r)
        {
            int days = r.ReadUInt16(); int mins = r.ReadUInt16();
            return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins);
        }

        static byte[] Plp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int n = r.ReadInt32();
                if (n == 0) break;
                ms.Write(r.ReadBytes(n), 0, n);
            }
            return ms.ToArray();
        }
    }
}
