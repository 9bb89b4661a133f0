// Test stand-in for SQL Server. Not a database server: it speaks just enough TDS 7.4 on 127.0.0.1 for the
// real System.Data.SqlClient, rewrites each T-SQL statement for SQLite and runs it there, one SQLite file
// per database (DIR/NAME.db, created from its T-SQL script when missing). Any login is accepted.
//   dotnet run --project stubs/SqlServer -- --port P --data DIR --database NAME=path/script.sql [--database ...]
// Prints "READY port P" once it listens.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn
{
    static class Program
    {
        public static string DataDir;
        public static readonly List<string> Databases = new List<string>();

        public static string FileOf(string db) => Path.Combine(DataDir, db + ".db");

        static int Main(string[] args)
        {
            int port = 0;
            var scripts = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") DataDir = Path.GetFullPath(args[i + 1]);
                else if (args[i] == "--database")
                {
                    int eq = args[i + 1].IndexOf('=');
                    scripts.Add(new KeyValuePair<string, string>(args[i + 1].Substring(0, eq), args[i + 1].Substring(eq + 1)));
                }
            }
            if (DataDir == null || scripts.Count == 0)
            {
                Console.Error.WriteLine("usage: --port P --data DIR --database NAME=script.sql [--database ...]");
                return 2;
            }
            Directory.CreateDirectory(DataDir);
            foreach (var s in scripts) Databases.Add(s.Key);
            foreach (var s in scripts)
            {
                if (File.Exists(FileOf(s.Key))) continue;
                try { Db.CreateFromScript(s.Key, s.Value); }
                catch (Exception e)
                {
                    SqliteConnection.ClearAllPools();
                    foreach (var ext in new[] { "", "-wal", "-shm" }) File.Delete(FileOf(s.Key) + ext);
                    Console.Error.WriteLine("cannot create database " + s.Key + " from " + s.Value + ": " + e.Message);
                    return 1;
                }
            }
            // Only the loopback interface is served, so clients on other machines cannot connect.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("READY port " + ((IPEndPoint)listener.LocalEndpoint).Port);
            Console.Out.Flush();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(new Session(client).Run) { IsBackground = true }.Start();
            }
        }
    }

    class Result
    {
        public string[] Names, Decl;
        public List<object[]> Rows = new List<object[]>();
        public int Changes;
    }

    /// <summary>SQLite side: connections, functions, statements, scripts.</summary>
    static class Db
    {
        static readonly CompareInfo Ci = CultureInfo.InvariantCulture.CompareInfo;
        const CompareOptions CiAs = CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;

        /// <summary>SQL Server's default comparison: case-insensitive, trailing spaces ignored.</summary>
        public static int Compare(string a, string b) => Ci.Compare(a.TrimEnd(' '), b.TrimEnd(' '), CiAs);

        static bool Null(object v) => v == null || v is DBNull;
        static string Text(object v) => v is string s ? s : Convert.ToString(v, CultureInfo.InvariantCulture);

        public static SqliteConnection Open(string db, Func<object> identity)
        {
            var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Program.FileOf(db), Pooling = false }.ToString());
            c.Open();
            c.CreateCollation("SQLSRV", Compare);
            c.CreateFunction("LEN", (object v) => Null(v) ? null : (object)(long)Text(v).TrimEnd(' ').Length, true);
            c.CreateFunction("YEAR", (object v) => Part(v, d => d.Year), true);
            c.CreateFunction("MONTH", (object v) => Part(v, d => d.Month), true);
            c.CreateFunction("DAY", (object v) => Part(v, d => d.Day), true);
            c.CreateFunction("upper", (object v) => v is string s ? s.ToUpperInvariant() : Null(v) ? null : v, true);
            c.CreateFunction("lower", (object v) => v is string s ? s.ToLowerInvariant() : Null(v) ? null : v, true);
            c.CreateFunction("like", (object p, object v) => Like(p, v, null), true);
            c.CreateFunction("like", (object p, object v, object e) => Like(p, v, e), true);
            c.CreateFunction("SCOPE_IDENTITY", () => identity());
            Exec(c.Handle, "PRAGMA busy_timeout=5000");
            return c;
        }

        static object Part(object v, Func<DateTime, int> f)
        {
            if (Null(v)) return null;
            var d = Values.ParseDate(v);
            return d == null ? null : (object)(long)f(d.Value);
        }

        static readonly ConcurrentDictionary<string, Regex> likes = new ConcurrentDictionary<string, Regex>();

        /// <summary>T-SQL LIKE: case-insensitive, [set] classes, trailing spaces of the value ignored.</summary>
        static object Like(object pattern, object value, object escape)
        {
            if (Null(pattern) || Null(value)) return null;
            string p = Text(pattern), esc = Null(escape) ? "" : Text(escape);
            var re = likes.GetOrAdd(p + "\0" + esc, _ =>
            {
                var sb = new StringBuilder("^");
                for (int i = 0; i < p.Length; i++)
                {
                    char c = p[i];
                    if (esc.Length == 1 && c == esc[0] && i + 1 < p.Length) sb.Append(Regex.Escape(p[++i].ToString()));
                    else if (c == '%') sb.Append(".*");
                    else if (c == '_') sb.Append('.');
                    else if (c == '[' && p.IndexOf(']', i + 1) > i + 1)
                    {
                        int e = p.IndexOf(']', i + 1);
                        string set = p.Substring(i + 1, e - i - 1);
                        bool neg = set.StartsWith("^");
                        if (neg) set = set.Substring(1);
                        sb.Append(neg ? "[^" : "[").Append(set.Replace("\\", "\\\\").Replace("[", "\\[")).Append(']');
                        i = e;
                    }
                    else sb.Append(Regex.Escape(c.ToString()));
                }
                return new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
            });
            return re.IsMatch(Text(value).TrimEnd(' ')) ? 1L : 0L;
        }

        public static void Exec(sqlite3 db, string sql)
        {
            if (raw.sqlite3_exec(db, sql) != raw.SQLITE_OK) throw Error(db);
        }

        public static SqlErr Error(sqlite3 db)
        {
            string m = raw.sqlite3_errmsg(db).utf8_to_string();
            // Only these SQLite messages get a SQL Server error number; every other failure comes
            // as 50000 with SQLite's own text, where SQL Server would raise its own specific error
            // and wording.
            int n = m.StartsWith("no such table") ? 208 : m.StartsWith("no such column") ? 207
                : m.Contains("UNIQUE constraint") ? 2627 : m.Contains("NOT NULL constraint") ? 515
                : m.Contains("syntax error") ? 102 : 50000;
            return new SqlErr(n, m);
        }

        /// <summary>Runs one SQLite statement, binding its @parameters from the RPC values.</summary>
        public static Result Run(sqlite3 db, string sql, Dictionary<string, object> ps)
        {
            if (raw.sqlite3_prepare_v2(db, sql, out sqlite3_stmt stmt, out string _) != raw.SQLITE_OK) throw Error(db);
            var res = new Result();
            using (stmt)
            {
                int np = raw.sqlite3_bind_parameter_count(stmt);
                for (int i = 1; i <= np; i++)
                {
                    string name = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
                    if (ps == null || !ps.TryGetValue(name.ToLowerInvariant(), out var v))
                        throw new SqlErr(137, "Must declare the scalar variable \"" + name + "\".");
                    if (v == null) raw.sqlite3_bind_null(stmt, i);
                    else if (v is long l) raw.sqlite3_bind_int64(stmt, i, l);
                    else if (v is double d) raw.sqlite3_bind_double(stmt, i, d);
                    else if (v is byte[] b) raw.sqlite3_bind_blob(stmt, i, b);
                    else raw.sqlite3_bind_text(stmt, i, (string)v);
                }
                int nc = raw.sqlite3_column_count(stmt);
                res.Names = new string[nc];
                res.Decl = new string[nc];
                for (int c = 0; c < nc; c++)
                {
                    res.Names[c] = raw.sqlite3_column_name(stmt, c).utf8_to_string();
                    res.Decl[c] = raw.sqlite3_column_decltype(stmt, c).utf8_to_string();
                }
                int rc;
                while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                {
                    var row = new object[nc];
                    for (int c = 0; c < nc; c++)
                    {
                        switch (raw.sqlite3_column_type(stmt, c))
                        {
                            case raw.SQLITE_INTEGER: row[c] = raw.sqlite3_column_int64(stmt, c); break;
                            case raw.SQLITE_FLOAT: row[c] = raw.sqlite3_column_double(stmt, c); break;
                            case raw.SQLITE_TEXT: row[c] = raw.sqlite3_column_text(stmt, c).utf8_to_string(); break;
                            case raw.SQLITE_BLOB: row[c] = raw.sqlite3_column_blob(stmt, c).ToArray(); break;
                        }
                    }
                    res.Rows.Add(row);
                }
                if (rc != raw.SQLITE_DONE) throw Error(db);
                res.Changes = raw.sqlite3_changes(db);
            }
            return res;
        }

        /// <summary>Creates DIR/NAME.db from a T-SQL script (GO-separated batches).</summary>
        public static void CreateFromScript(string name, string script)
        {
            using (var c = Open(name, () => null))
            {
                Exec(c.Handle, "PRAGMA journal_mode=WAL");
                var tsql = new TSql { CurrentDb = name };
                var batches = Regex.Split(File.ReadAllText(script), @"^\s*GO\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                var stmts = batches.SelectMany(b => TSql.Split(TSql.Tokenize(b))).ToList();
                Exec(c.Handle, "BEGIN");
                foreach (var st in stmts)
                {
                    string sql = tsql.Rewrite(st);
                    if (sql == null) continue;
                    try { Run(c.Handle, sql, null); }
                    catch (SqlErr e) { throw new Exception(e.Message + " in: " + sql); }
                }
                Exec(c.Handle, "COMMIT");
            }
        }
    }

    /// <summary>SQLite values to TDS column types and values.</summary>
    static class Values
    {
        static readonly DateTime Base1900 = new DateTime(1900, 1, 1);
        static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}[ T]\d{2}:\d{2}(:\d{2}(\.\d{1,7})?)?$");
        static readonly string[] Formats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd",
            "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss" };

        public static DateTime? ParseDate(object v)
        {
            if (v is long || v is double) return Base1900.AddDays(Convert.ToDouble(v));
            if (!(v is string s)) return null;
            s = TSql.NormalizeDate(s.Trim());
            if (DateTime.TryParseExact(s, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return d;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            return null;
        }

        static Kind? FromDecl(string decl)
        {
            if (string.IsNullOrWhiteSpace(decl)) return null;
            string d = decl.ToLowerInvariant();
            int p = d.IndexOf('(');
            if (p >= 0) d = d.Substring(0, p);
            d = d.Trim();
            if (d == "bigint") return Kind.Int8;
            // tinyint, smallint and any other type name containing "int" get the same kind as int,
            // where SQL Server reports tinyint and smallint as their own types.
            if (d.Contains("int")) return Kind.Int4;
            if (d == "bit") return Kind.Bit;
            // decimal, numeric and money get the same kind as float and real, and To turns their
            // values into double, where SQL Server keeps them as exact decimal types.
            if (d == "float" || d == "real" || d.StartsWith("double") || d == "decimal" || d == "numeric" || d.Contains("money")) return Kind.Float;
            // datetimeoffset also starts with "date" and shares the kind of datetime, and time
            // falls through to text, where SQL Server reports each as its own type.
            if (d.StartsWith("date") || d == "smalldatetime") return Kind.DateTime;
            if (d.Contains("binary") || d == "image" || d == "blob" || d == "timestamp" || d == "rowversion") return Kind.Bin;
            return Kind.Text;
        }

        /// <summary>The column's type: from its declared type, else (expressions) from its values.</summary>
        public static Kind Resolve(string decl, IEnumerable<object> values)
        {
            bool anyInt = false, anyReal = false, anyText = false, anyBin = false, big = false, allDates = true, textNum = true;
            int maxLen = 0;
            foreach (var v in values)
            {
                if (v is long l) { anyInt = true; if (l < int.MinValue || l > int.MaxValue) big = true; }
                else if (v is double) anyReal = true;
                else if (v is string s)
                {
                    anyText = true; maxLen = Math.Max(maxLen, s.Length);
                    if (!IsoDate.IsMatch(s)) allDates = false;
                    if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var sl)) { if (sl < int.MinValue || sl > int.MaxValue) big = true; }
                    else if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _)) anyReal = true;
                    else textNum = false;
                }
                else if (v is byte[] b) { anyBin = true; maxLen = Math.Max(maxLen, b.Length); }
            }
            Kind text = maxLen > 4000 ? Kind.TextMax : Kind.Text;
            var k = FromDecl(decl);
            switch (k)
            {
                case Kind.Int4: case Kind.Int8: case Kind.Bit: case Kind.Float:
                    if (anyBin || (anyText && !textNum)) return text;
                    if (k == Kind.Bit) return Kind.Bit;
                    if (anyReal) return Kind.Float;
                    return k == Kind.Int4 && big ? Kind.Int8 : k.Value;
                case Kind.DateTime:
                    return anyBin || (anyText && !values.All(v => v == null || ParseDate(v) != null)) ? text : Kind.DateTime;
                case Kind.Bin:
                    return anyText || anyInt || anyReal ? text : maxLen > 8000 ? Kind.BinMax : Kind.Bin;
                case Kind.Text:
                    return text;
            }
            // An expression column whose every text value looks like an ISO date is reported as a
            // date, so SELECT '2020-01-01 10:00' yields a DateTime where SQL Server would return a
            // string.
            if (anyText) return allDates && !anyInt && !anyReal && !anyBin ? Kind.DateTime : text;
            if (anyBin) return maxLen > 8000 ? Kind.BinMax : Kind.Bin;
            if (anyReal) return Kind.Float;
            if (anyInt) return big ? Kind.Int8 : Kind.Int4;
            return Kind.Text;
        }

        public static object To(Kind k, object v)
        {
            if (v == null) return null;
            switch (k)
            {
                case Kind.Int4: case Kind.Int8:
                    if (v is long) return v;
                    return (long)Math.Round(Convert.ToDouble(v, CultureInfo.InvariantCulture));
                case Kind.Bit:
                    if (v is string bs) return bs == "1" || bs.Equals("true", StringComparison.OrdinalIgnoreCase);
                    return Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
                case Kind.Float:
                    return Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case Kind.DateTime:
                    var d = ParseDate(v);
                    // Text that does not parse as a date is sent as NULL, where SQL Server would
                    // raise a conversion error; dates before 1753 also become NULL, though SQL
                    // Server's date and datetime2 hold them.
                    return d == null || d.Value.Year < 1753 ? null : (object)d.Value;
                case Kind.Bin: case Kind.BinMax:
                    return v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                default:
                    if (v is double dv) return dv.ToString("R", CultureInfo.InvariantCulture);
                    if (v is byte[] bv) return "0x" + Convert.ToHexString(bv);
                    return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>One client connection: its TDS conversation and its own SQLite connection.</summary>
    class Session
    {
        static int nextSpid = 50;
        static long nextTx;
        readonly TcpClient client;
        readonly int spid = Interlocked.Increment(ref nextSpid);
        NetworkStream ns;
        int packetSize = 4096;
        SqliteConnection conn;
        sqlite3 db;
        readonly TSql tsql = new TSql();
        byte[] tx;   // descriptor of the open transaction, or null
        object identity;

        public Session(TcpClient c) { client = c; }

        public void Run()
        {
            try
            {
                ns = client.GetStream();
                while (true)
                {
                    var msg = Read(out int type, out int status);
                    if (msg == null) break;
                    // Of the reset this status bit asks for, only an open transaction is undone;
                    // SQL Server also resets the session's SET options, temporary objects and
                    // other state.
                    if ((status & 0x08) != 0 && tx != null) { EndTx("ROLLBACK"); tx = null; }
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: if (!Login(msg)) return; break;
                        case 0x01: Batch(msg); break;
                        case 0x03: Rpc(msg); break;
                        case 0x0E: Tm(msg); break;
                        // Attention is answered at once with an acknowledging DONE; each batch has
                        // already run to its end before the next message is read, so nothing is
                        // cancelled as SQL Server would cancel a running batch.
                        case 0x06: { var w = new TdsWriter(); w.Done(0xFD, TdsWriter.Attn, 0, 0); Send(w); break; }
                        // Other message types, such as bulk load, fail with error 50000 here,
                        // where SQL Server would process them.
                        default: Fail(new SqlErr(50000, "Unsupported TDS packet type " + type + ".")); break;
                    }
                }
            }
            catch (IOException) { }
            catch (Exception e) { Console.Error.WriteLine("session " + spid + ": " + e); }
            finally
            {
                try { conn?.Dispose(); } catch (Exception) { }
                client.Close();
            }
        }

        bool ReadExact(byte[] b)
        {
            int off = 0;
            while (off < b.Length)
            {
                int n = ns.Read(b, off, b.Length - off);
                if (n <= 0) return false;
                off += n;
            }
            return true;
        }

        /// <summary>One message: packets up to the one with the end-of-message status bit.</summary>
        byte[] Read(out int type, out int status)
        {
            type = status = 0;
            var ms = new MemoryStream();
            var hdr = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadExact(hdr)) return null;
                if (first) { type = hdr[0]; status = hdr[1]; first = false; }
                var body = new byte[(hdr[2] << 8 | hdr[3]) - 8];
                if (!ReadExact(body)) return null;
                ms.Write(body, 0, body.Length);
                if ((hdr[1] & 1) != 0) return ms.ToArray();
            }
        }

        void Send(TdsWriter w) => w.Send(ns, packetSize, spid);

        void Fail(SqlErr e)
        {
            var w = new TdsWriter();
            w.ErrorToken(e.Number, 16, e.Message);
            w.Done(0xFD, TdsWriter.Error, 0, 0);
            Send(w);
        }

        void PreLogin()
        {
            // VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS (off)
            var opts = new[] { (0, new byte[] { 11, 0, 0x08, 0x34, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[4]), (4, new byte[] { 0 }) };
            var w = new TdsWriter();
            int off = opts.Length * 5 + 1;
            foreach (var (tok, data) in opts) { w.U8(tok); w.U8(off >> 8); w.U8(off); w.U8(0); w.U8(data.Length); off += data.Length; }
            w.U8(0xFF);
            foreach (var (_, data) in opts) w.Bytes(data);
            Send(w);
        }

        bool Login(byte[] p)
        {
            int size = BitConverter.ToInt32(p, 8);
            int ib = BitConverter.ToUInt16(p, 68), cch = BitConverter.ToUInt16(p, 70);
            string name = Encoding.Unicode.GetString(p, ib, cch * 2);
            // An empty database name picks the first --database given, where SQL Server uses the
            // login's default database.
            if (name == "") name = Program.Databases[0];
            name = Program.Databases.FirstOrDefault(d => d.Equals(name, StringComparison.OrdinalIgnoreCase));
            var w = new TdsWriter();
            if (name == null)
            {
                w.ErrorToken(4060, 11, "Cannot open database requested by the login. The login failed.");
                w.Done(0xFD, TdsWriter.Error, 0, 0);
                Send(w);
                return false;
            }
            conn = Db.Open(name, () => identity);
            db = conn.Handle;
            foreach (var other in Program.Databases.Where(d => d != name))
                Db.Exec(db, "ATTACH DATABASE '" + Program.FileOf(other).Replace("'", "''") + "' AS [" + other + "]");
            tsql.CurrentDb = name;
            int newSize = size >= 512 && size <= 32767 ? size : 4096;
            w.EnvChange(1, name, "master");
            w.EnvChange(7, TdsWriter.Collation, new byte[0]);
            w.EnvChange(4, newSize.ToString(CultureInfo.InvariantCulture), "4096");
            w.LoginAck();
            w.Done(0xFD, 0, 0, 0);
            Send(w);
            packetSize = newSize;
            return true;
        }

        static int SkipHeaders(byte[] p)
        {
            int total = BitConverter.ToInt32(p, 0);
            return total >= 4 && total <= p.Length ? total : 0;
        }

        void Batch(byte[] p)
        {
            int off = SkipHeaders(p);
            Execute(Encoding.Unicode.GetString(p, off, p.Length - off), new Dictionary<string, object>(), false);
        }

        void Rpc(byte[] p)
        {
            var r = new BinaryReader(new MemoryStream(p, SkipHeaders(p), p.Length - SkipHeaders(p)));
            try
            {
                int nameLen = r.ReadUInt16();
                string proc = nameLen == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
                r.ReadUInt16();
                var values = new List<KeyValuePair<string, object>>();
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    int b = r.ReadByte();
                    if (b == 0x80 || b == 0xFF) break;
                    string pn = Encoding.Unicode.GetString(r.ReadBytes(b * 2));
                    int status = r.ReadByte();
                    values.Add(new KeyValuePair<string, object>(pn, ParamReader.Read(r)));
                    // A parameter whose Value is null (not DBNull) comes with the default flag: SQL Server refuses it.
                    if ((status & 0x02) != 0)
                        throw new SqlErr(8178, "The parameterized query expects the parameter '" + pn + "', which was not supplied.");
                }
                // Only sp_executesql runs; a call to any other procedure fails with 2812, which
                // SQL Server raises only when the procedure does not exist.
                if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
                    throw new SqlErr(2812, "Could not find stored procedure '" + proc + "'.");
                var ps = new Dictionary<string, object>();
                tsql.ParamNames = new Dictionary<string, string>();
                tsql.NumericParams = new HashSet<string>();
                // The first two values are the statement text and its parameter declaration list;
                // the declarations are never read, so each parameter keeps the type it was sent
                // with instead of being converted to its declared type as in SQL Server.
                foreach (var kv in values.Skip(2))
                {
                    ps[kv.Key.ToLowerInvariant()] = kv.Value;
                    tsql.ParamNames[kv.Key.ToLowerInvariant()] = kv.Key;
                    if (kv.Value is long || kv.Value is double) tsql.NumericParams.Add(kv.Key.ToLowerInvariant());
                }
                Execute((string)values[0].Value, ps, true);
            }
            catch (SqlErr e) { Fail(e); }
            catch (Exception e) when (!(e is IOException)) { Fail(new SqlErr(50000, "Stand-in failure: " + e.Message)); }
            finally { tsql.ParamNames = null; tsql.NumericParams = null; }
        }

        /// <summary>Runs a batch: one result (COLMETADATA, ROWs, DONE) or DONE per statement; stops at the first error.</summary>
        void Execute(string text, Dictionary<string, object> ps, bool rpc)
        {
            identity = null;
            var w = new TdsWriter();
            int done = rpc ? 0xFF : 0xFD;
            SqlErr error = null;
            List<List<Tok>> stmts = new List<List<Tok>>();
            try { stmts = TSql.Split(TSql.Tokenize(text)); } catch (Exception e) { error = e as SqlErr ?? new SqlErr(102, e.Message); }
            for (int i = 0; i < stmts.Count && error == null; i++)
            {
                int more = rpc || i < stmts.Count - 1 ? TdsWriter.More : 0;
                var part = new TdsWriter();
                try { Statement(stmts[i], ps, part, done, more); w.Append(part); }
                catch (SqlErr e) { error = e; }
                catch (Exception e) when (!(e is IOException)) { error = new SqlErr(50000, "Stand-in failure: " + e.Message); }
            }
            // The batch stops at the first failing statement, whereas SQL Server goes on after
            // many statement-level errors such as a constraint violation, so later statements of
            // the batch do not run here.
            if (error != null)
            {
                w.ErrorToken(error.Number, 16, error.Message);
                w.Done(rpc ? 0xFE : 0xFD, TdsWriter.Error, 0, 0);
            }
            else if (rpc) { w.U8(0x79); w.I32(0); w.Done(0xFE, 0, 0xE0, 0); }
            else if (stmts.Count == 0) w.Done(0xFD, 0, 0, 0);
            Send(w);
        }

        void Statement(List<Tok> st, Dictionary<string, object> ps, TdsWriter w, int done, int more)
        {
            string sql = tsql.Rewrite(st);
            if (sql == null) { w.Done(done, more, 0, 0); return; }
            var first = st[0];
            if (tx != null && !first.Is("SELECT") && raw.sqlite3_get_autocommit(db) != 0) Db.Exec(db, "BEGIN");
            var res = Db.Run(db, sql, ps);
            if (res.Names.Length > 0)
            {
                var cols = new List<Col>();
                for (int c = 0; c < res.Names.Length; c++)
                    cols.Add(new Col { Name = res.Names[c], Kind = Values.Resolve(res.Decl[c], res.Rows.Select(r => r[c])) });
                w.ColMetadata(cols);
                foreach (var row in res.Rows)
                {
                    w.U8(0xD1);
                    for (int c = 0; c < cols.Count; c++) w.Value(cols[c].Kind, Values.To(cols[c].Kind, row[c]));
                }
                w.Done(done, more | TdsWriter.Count, 0xC1, res.Rows.Count);
            }
            else if (first.Is("INSERT") || first.Is("UPDATE") || first.Is("DELETE"))
            {
                w.Done(done, more | TdsWriter.Count, first.Is("INSERT") ? 0xC3 : first.Is("DELETE") ? 0xC4 : 0xC5, res.Changes);
                if (first.Is("INSERT") && res.Changes > 0) identity = Identity(st);
            }
            else
            {
                w.Done(done, more, 0, 0);
                if (first.Is("TRUNCATE")) { var (schema, table) = Target(st, 2); TryExec("DELETE FROM " + schema + ".sqlite_sequence WHERE name = '" + table.Replace("'", "''") + "' COLLATE NOCASE"); }
            }
        }

        (string, string) Target(List<Tok> st, int at)
        {
            var t = tsql.Target(st, at);
            return ("[" + (t.Schema ?? "main") + "]", t.Table ?? t.T);
        }

        /// <summary>SCOPE_IDENTITY after an INSERT: the new rowid when the table has an IDENTITY (AUTOINCREMENT) column.</summary>
        object Identity(List<Tok> st)
        {
            long rowid = raw.sqlite3_last_insert_rowid(db);
            var (schema, table) = Target(st, st.Count > 1 && st[1].Is("INTO") ? 2 : 1);
            try
            {
                var r = Db.Run(db, "SELECT 1 FROM " + schema + ".sqlite_sequence WHERE name = '" + table.Replace("'", "''") + "' COLLATE NOCASE", null);
                return r.Rows.Count > 0 ? (object)rowid : null;
            }
            catch (SqlErr) { return null; }
        }

        void TryExec(string sql) { try { Db.Exec(db, sql); } catch (SqlErr) { } }

        /// <summary>Transaction manager request: begin (5), commit (7), rollback (8), save (9).</summary>
        void Tm(byte[] p)
        {
            var r = new BinaryReader(new MemoryStream(p, SkipHeaders(p), p.Length - SkipHeaders(p)));
            int req = r.ReadUInt16();
            var w = new TdsWriter();
            try
            {
                if (req == 5)
                {
                    r.ReadByte();   // isolation level: SQLite gives each connection its own snapshot anyway
                    Begin(w);
                }
                else if (req == 7 || req == 8)
                {
                    // The savepoint name is read and ignored, so a rollback to a savepoint undoes
                    // the whole transaction, where SQL Server would undo only the work after that
                    // savepoint.
                    int nameLen = r.ReadByte();
                    r.ReadBytes(nameLen * 2);
                    int flags = r.ReadByte();
                    var old = tx ?? new byte[8];
                    EndTx(req == 7 ? "COMMIT" : "ROLLBACK");
                    tx = null;
                    w.EnvChange(req == 7 ? 9 : 10, new byte[0], old);
                    if ((flags & 1) != 0) Begin(w);
                }
                else if (req != 9) throw new SqlErr(50000, "Unsupported transaction request " + req + ".");
                w.Done(0xFD, 0, 0, 0);
                Send(w);
            }
            catch (SqlErr e) { Fail(e); }
        }

        /// <summary>The SQLite transaction starts only at the transaction's first write (see Statement): reads
        /// before it see committed data, and no stale read snapshot can make that write fail.</summary>
        void Begin(TdsWriter w)
        {
            tx = BitConverter.GetBytes(Interlocked.Increment(ref nextTx));
            w.EnvChange(8, tx, new byte[0]);
        }

        void EndTx(string sql)
        {
            if (raw.sqlite3_get_autocommit(db) == 0) Db.Exec(db, sql);
        }
    }
}
