// Part of the SQL Server stand-in (stubs/SqlServer), not SQL Server: the T-SQL tokenizer and the
// rewriting of the library's statements and schema scripts into SQLite SQL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    enum K { Word, Name, Str, Num, Param, Op, Raw }

    /// <summary>One T-SQL token. Name is a [bracketed] or "quoted" identifier; Raw is text made here.</summary>
    class Tok
    {
        public K K;
        public string T;
        public string Schema, Table;   // set on Raw tokens made from multi-part names
        public Tok(K k, string t) { K = k; T = t; }
        public bool Is(string w) => K == K.Word && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
        public bool Op(string o) => K == K.Op && T == o;
        public bool IsName => K == K.Word || K == K.Name;
        public string Sql()
        {
            switch (K)
            {
                case K.Str: return "'" + T.Replace("'", "''") + "'";
                case K.Name: return "[" + T.Replace("]", "]]") + "]";
                case K.Word: return T.StartsWith("#") ? "[" + T + "]" : T;
                default: return T;
            }
        }
    }

    /// <summary>Rewrites T-SQL statements into SQLite SQL: only the constructs the library sends.</summary>
    class TSql
    {
        public string CurrentDb;
        public Dictionary<string, string> ParamNames;   // lower-case name -> name as the client sent it
        public HashSet<string> NumericParams;            // lower-case names of parameters with numeric values

        public const string Now = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

        // ---------------------------------------------------------------- tokenizer
        public static List<Tok> Tokenize(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    var sb = new StringBuilder();
                    i++;
                    while (i < n)
                    {
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Tok(c == '\'' ? K.Str : K.Name, sb.ToString()));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    int st = i;
                    if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                    {
                        i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
                        r.Add(new Tok(K.Raw, "X'" + s.Substring(st + 2, i - st - 2) + "'"));
                        continue;
                    }
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    r.Add(new Tok(K.Num, s.Substring(st, i - st)));
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    int st = i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    string w = s.Substring(st, i - st);
                    r.Add(new Tok(c == '@' ? K.Param : K.Word, w));
                    continue;
                }
                if (i + 1 < n)
                {
                    string two = s.Substring(i, 2);
                    if (two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "||" || two == "!<" || two == "!>")
                    { r.Add(new Tok(K.Op, two)); i += 2; continue; }
                }
                r.Add(new Tok(K.Op, c.ToString()));
                i++;
            }
            return r;
        }

        static readonly string[] Starters = { "SELECT", "INSERT", "UPDATE", "DELETE", "TRUNCATE", "CREATE", "ALTER", "DROP",
            "SET", "USE", "EXEC", "EXECUTE", "DECLARE", "IF", "BEGIN", "COMMIT", "ROLLBACK", "WITH" };

        /// <summary>Splits a batch into statements: at ';' and where a new statement keyword starts at depth 0.</summary>
        public static List<List<Tok>> Split(List<Tok> toks)
        {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            int depth = 0;
            for (int i = 0; i < toks.Count; i++)
            {
                var t = toks[i];
                if (depth == 0 && t.Op(";")) { if (cur.Count > 0) res.Add(cur); cur = new List<Tok>(); continue; }
                if (depth == 0 && cur.Count > 0 && t.K == K.Word && Starters.Any(t.Is) && StartsNew(cur, t))
                { res.Add(cur); cur = new List<Tok>(); }
                if (t.Op("(")) depth++;
                if (t.Op(")")) depth--;
                cur.Add(t);
            }
            if (cur.Count > 0) res.Add(cur);
            return res;
        }

        static bool StartsNew(List<Tok> cur, Tok t)
        {
            var prev = cur[cur.Count - 1];
            var first = cur[0];
            if (prev.Is("ON") || prev.Is("FOR") || prev.Op("(")) return false;
            if (t.Is("WITH")) return false;
            if (t.Is("SET") && (first.Is("UPDATE") || prev.Is("DELETE") || prev.Is("UPDATE"))) return false;
            if (t.Is("SELECT"))
            {
                if (prev.Is("UNION") || prev.Is("ALL")) return false;
                if (first.Is("INSERT") && !cur.Any(x => x.Is("VALUES"))) return false;
                if (first.Is("CREATE") || first.Is("WITH")) return false;
            }
            if ((t.Is("UPDATE") || t.Is("DELETE") || t.Is("SELECT")) && (first.Is("CREATE") || first.Is("ALTER"))) return false;
            if (t.Is("INSERT") || t.Is("UPDATE") || t.Is("DELETE") || t.Is("SELECT")) if (first.Is("WITH")) return false;
            return true;
        }

        // ---------------------------------------------------------------- helpers
        static int Close(List<Tok> t, int open)
        {
            int d = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].Op("(")) d++;
                else if (t[i].Op(")") && --d == 0) return i;
            }
            throw new SqlErr(102, "Incorrect syntax: unbalanced parentheses.");
        }

        static readonly Regex DmY = new Regex(@"^(\d{1,2})/(\d{1,2})/(\d{4})(?:\s+(\d{1,2}):(\d{2})(?::(\d{2})(?:\.(\d{1,7}))?)?)?$");
        static readonly Regex YmD = new Regex(@"^(\d{4})-(\d{1,2})-(\d{1,2})(?:[ T](\d{1,2}):(\d{2})(?::(\d{2})(?:\.(\d{1,7}))?)?)?$");

        /// <summary>Text that SQL Server (Spanish login) reads as a date becomes 'yyyy-MM-dd HH:mm:ss.fff'.</summary>
        public static string NormalizeDate(string s)
        {
            var m = DmY.Match(s);
            int y, mo, d;
            if (m.Success) { d = int.Parse(m.Groups[1].Value); mo = int.Parse(m.Groups[2].Value); y = int.Parse(m.Groups[3].Value); }
            else
            {
                m = YmD.Match(s);
                if (!m.Success) return s;
                y = int.Parse(m.Groups[1].Value); mo = int.Parse(m.Groups[2].Value); d = int.Parse(m.Groups[3].Value);
            }
            if (mo < 1 || mo > 12 || d < 1 || d > DateTime.DaysInMonth(y, mo)) return s;
            int h = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0;
            int mi = m.Groups[5].Success ? int.Parse(m.Groups[5].Value) : 0;
            int sec = m.Groups[6].Success ? int.Parse(m.Groups[6].Value) : 0;
            string f = m.Groups[7].Success ? (m.Groups[7].Value + "00").Substring(0, 3) : "000";
            if (h > 23 || mi > 59 || sec > 59) return s;
            return string.Format(CultureInfo.InvariantCulture, "{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}.{6}", y, mo, d, h, mi, sec, f);
        }

        // ---------------------------------------------------------------- rewriting
        /// <summary>Rewrites one statement. Returns null for statements that are accepted and ignored.</summary>
        public string Rewrite(List<Tok> st)
        {
            var t = new List<Tok>(st);
            var first = t[0];
            // SET and USE are accepted and dropped, so session options and a change of database
            // have no effect here, unlike SQL Server, which applies them.
            if (first.Is("SET") || first.Is("USE")) return null;
            if (first.Is("BEGIN") && t.Count > 1 && (t[1].Is("TRAN") || t[1].Is("TRANSACTION"))) return "BEGIN";
            if (first.Is("COMMIT")) return "COMMIT";
            if (first.Is("ROLLBACK")) return "ROLLBACK";
            // EXEC, DECLARE and IF are refused with an error, whereas SQL Server runs stored
            // procedures, variables and control flow.
            if (first.Is("EXEC") || first.Is("EXECUTE") || first.Is("DECLARE") || first.Is("IF"))
                throw new SqlErr(2812, "The stand-in does not run " + first.T.ToUpperInvariant() + " statements.");

            Names(t);
            Functions(t);
            if (first.Is("CREATE") && t.Count > 1 && t[1].Is("TABLE")) return CreateTable(t);
            // A DROP without IF is given IF EXISTS, so dropping an object that does not exist
            // succeeds silently, unlike SQL Server, which raises an error for it.
            if (first.Is("DROP") && t.Count > 2 && !t[2].Is("IF")) t.InsertRange(2, new[] { new Tok(K.Word, "IF"), new Tok(K.Word, "EXISTS") });
            if (first.Is("ALTER")) return Join(t);
            Top(t);
            if (first.Is("DELETE") && t.Count > 1 && !t[1].Is("FROM")) t.Insert(1, new Tok(K.Word, "FROM"));
            Collate(t, NumericParams);
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Op("+") && ((i > 0 && t[i - 1].K == K.Str) || (i + 1 < t.Count && t[i + 1].K == K.Str))) t[i] = new Tok(K.Op, "||");
                if (t[i].K == K.Param && ParamNames != null && ParamNames.TryGetValue(t[i].T.ToLowerInvariant(), out var pn)) t[i] = new Tok(K.Param, pn);
            }
            return Join(t);
        }

        static string Join(List<Tok> t) => string.Join(" ", t.Select(x => x.Sql()));

        /// <summary>[SRV].DB.dbo.T, DB.dbo.T, DB..T, dbo.T → DB.T / T (current database → main).</summary>
        void Names(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].IsName || i + 1 >= t.Count || !t[i + 1].Op(".")) continue;
                var parts = new List<string> { t[i].T };
                int j = i + 1;
                while (j < t.Count && t[j].Op("."))
                {
                    if (j + 1 < t.Count && t[j + 1].IsName) { parts.Add(t[j + 1].T); j += 2; }
                    else if (j + 1 < t.Count && t[j + 1].Op(".")) { parts.Add(""); j += 1; }
                    else if (j + 1 < t.Count && t[j + 1].Op("*")) { parts.Add("*"); j += 2; break; }
                    else break;
                }
                int k = -1;
                for (int p = 0; p < parts.Count - 1 && p < 3; p++)
                    if (parts[p] == "" || parts[p].Equals("dbo", StringComparison.OrdinalIgnoreCase)) { k = p; break; }
                string Q(string p) => p == "*" ? "*" : "[" + p.Replace("]", "]]") + "]";
                Tok raw;
                if (k < 0)
                    raw = new Tok(K.Raw, string.Join(".", parts.Select(Q)));
                else
                {
                    string db = k >= 1 ? parts[k - 1] : null;
                    string schema = db == null ? null : db.Equals(CurrentDb, StringComparison.OrdinalIgnoreCase) ? "main" : db;
                    var rest = parts.Skip(k + 1).ToList();
                    raw = new Tok(K.Raw, (schema == null || rest[rest.Count - 1] == "*" ? "" : Q(schema) + ".") + string.Join(".", rest.Select(Q)));
                    raw.Schema = schema; raw.Table = rest[0];
                }
                t.RemoveRange(i, j - i);
                t.Insert(i, raw);
            }
        }

        /// <summary>ISNULL, GETDATE, CONVERT, CAST, COLLATE, TRUNCATE, (MAX), date literals.</summary>
        void Functions(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                bool call = i + 1 < t.Count && t[i + 1].Op("(");
                if (x.K == K.Str) { var d = NormalizeDate(x.T); if (d != x.T) t[i] = new Tok(K.Str, d); }
                else if (x.Is("ISNULL") && call) t[i] = new Tok(K.Word, "IFNULL");
                else if (x.Is("GETDATE") && call && i + 2 < t.Count && t[i + 2].Op(")"))
                { t.RemoveRange(i, 3); t.Insert(i, new Tok(K.Raw, Now)); }
                else if (x.Is("COLLATE") && i + 1 < t.Count) t[i + 1] = new Tok(K.Word, "SQLSRV");
                else if (x.Is("TRUNCATE") && i + 1 < t.Count && t[i + 1].Is("TABLE")) { t[i] = new Tok(K.Word, "DELETE"); t[i + 1] = new Tok(K.Word, "FROM"); }
                else if (x.Op("(") && i + 2 < t.Count && t[i + 1].Is("MAX") && t[i + 2].Op(")") && i > 0 && t[i - 1].IsName && IsTypeWord(t[i - 1]))
                { t.RemoveRange(i, 3); i--; }
                else if (x.Is("CONVERT") && call)
                {
                    int close = Close(t, i + 1), comma = -1, comma2 = -1, d = 0;
                    for (int j = i + 2; j < close; j++)
                    {
                        if (t[j].Op("(")) d++; else if (t[j].Op(")")) d--;
                        else if (d == 0 && t[j].Op(",")) { if (comma < 0) comma = j; else if (comma2 < 0) comma2 = j; }
                    }
                    if (comma < 0) throw new SqlErr(102, "Incorrect syntax near 'CONVERT'.");
                    var type = t.GetRange(i + 2, comma - i - 2);
                    // Only the type and the expression are used. A third CONVERT argument, the
                    // style, is skipped, so the date and number formats that SQL Server picks by
                    // style have no effect here.
                    var expr = t.GetRange(comma + 1, (comma2 < 0 ? close : comma2) - comma - 1);
                    var repl = CastOf(expr, type);
                    t.RemoveRange(i, close - i + 1);
                    t.InsertRange(i, repl);
                }
                else if (x.Is("CAST") && call)
                {
                    int close = Close(t, i + 1), asAt = -1, d = 0;
                    for (int j = i + 2; j < close; j++)
                    {
                        if (t[j].Op("(")) d++; else if (t[j].Op(")")) d--;
                        else if (d == 0 && t[j].Is("AS")) asAt = j;
                    }
                    if (asAt < 0) continue;
                    var repl = CastOf(t.GetRange(i + 2, asAt - i - 2), t.GetRange(asAt + 1, close - asAt - 1));
                    t.RemoveRange(i, close - i + 1);
                    t.InsertRange(i, repl);
                }
            }
        }

        static bool IsTypeWord(Tok t)
        {
            string s = t.T.ToLowerInvariant();
            return s.Contains("char") || s.Contains("binary");
        }

        /// <summary>CAST(expr AS type) with the type reduced to a SQLite affinity; binary casts keep the value as it is.</summary>
        static List<Tok> CastOf(List<Tok> expr, List<Tok> type)
        {
            string ty = type.Count > 0 ? type[0].T.ToLowerInvariant() : "";
            var r = new List<Tok>();
            // A cast to a binary type or image returns the value unchanged, whereas SQL Server
            // gives the bytes of the value.
            if (ty.Contains("binary") || ty == "image")
            {
                r.Add(new Tok(K.Op, "(")); r.AddRange(expr); r.Add(new Tok(K.Op, ")"));
                return r;
            }
            // Only the first type token is read, so a length, precision or scale is dropped.
            // CAST('abcdef' AS varchar(3)) keeps all six characters, and a decimal is not rounded
            // to its scale, unlike SQL Server.
            string aff = ty.Contains("char") || ty.Contains("text") || ty.StartsWith("date") || ty.Contains("time") || ty == "uniqueidentifier" ? "TEXT"
                : ty.Contains("int") || ty == "bit" ? "INTEGER" : "REAL";
            r.Add(new Tok(K.Word, "CAST")); r.Add(new Tok(K.Op, "(")); r.AddRange(expr);
            r.Add(new Tok(K.Word, "AS")); r.Add(new Tok(K.Word, aff)); r.Add(new Tok(K.Op, ")"));
            return r;
        }

        /// <summary>SELECT [DISTINCT] TOP n / TOP (n) → LIMIT n at the end of that SELECT.</summary>
        static void Top(List<Tok> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].Is("SELECT")) continue;
                int j = i + 1;
                if (j < t.Count && (t[j].Is("DISTINCT") || t[j].Is("ALL"))) j++;
                if (j >= t.Count || !t[j].Is("TOP")) continue;
                List<Tok> n;
                if (j + 1 < t.Count && t[j + 1].Op("(")) { int c = Close(t, j + 1); n = t.GetRange(j + 2, c - j - 2); t.RemoveRange(j, c - j + 1); }
                else { n = new List<Tok> { t[j + 1] }; t.RemoveRange(j, 2); }
                int d = 0, end = t.Count;
                for (int k = j; k < t.Count; k++)
                {
                    if (t[k].Op("(")) d++;
                    else if (t[k].Op(")")) { if (d == 0) { end = k; break; } d--; }
                }
                t.Insert(end, new Tok(K.Word, "LIMIT"));
                t.InsertRange(end + 1, n);
            }
        }

        static readonly string[] Cmp = { "=", "<>", "!=", "<", ">", "<=", ">=" };

        /// <summary>Text comparisons as SQL Server's default collation: COLLATE SQLSRV on the left operand.
        /// A number (literal or parameter) on the right is given NUMERIC affinity, so text on the left is
        /// compared as a number, as SQL Server converts varchar to int.</summary>
        static void Collate(List<Tok> t, HashSet<string> numeric)
        {
            bool update = t[0].Is("UPDATE"), inSet = false, expectAssign = false;
            int d = 0;
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                if (x.Op("(")) d++;
                else if (x.Op(")")) d--;
                if (update && d == 0)
                {
                    if (x.Is("SET")) { inSet = true; expectAssign = true; continue; }
                    if (x.Is("WHERE") || x.Is("FROM")) inSet = false;
                    if (inSet && x.Op(",")) { expectAssign = true; continue; }
                    if (inSet && expectAssign && x.Op("=")) { expectAssign = false; continue; }
                }
                if (x.K != K.Op || !Cmp.Contains(x.T) || i == 0) continue;
                int r = i + 1;
                if (r < t.Count && t[r].Op("-")) r++;
                if (r < t.Count && (t[r].K == K.Num || t[r].K == K.Param && numeric != null && numeric.Contains(t[r].T.ToLowerInvariant()))
                    && (r + 1 >= t.Count || !(t[r + 1].K == K.Op && "+-*/%.".Contains(t[r + 1].T))))
                {
                    t.Insert(r + 1, new Tok(K.Raw, "AS NUMERIC )"));
                    t.Insert(i + 1, new Tok(K.Raw, "CAST ("));
                }
                if (i >= 2 && t[i - 2].Is("COLLATE")) continue;
                t.Insert(i, new Tok(K.Word, "COLLATE"));
                t.Insert(i + 1, new Tok(K.Word, "SQLSRV"));
                i += 2;
            }
        }

        // ---------------------------------------------------------------- scripts: CREATE TABLE
        static readonly string[] Drop1 = { "CLUSTERED", "NONCLUSTERED", "ROWGUIDCOL", "SPARSE", "FILESTREAM" };

        string CreateTable(List<Tok> t)
        {
            int open = 2;
            while (open < t.Count && !t[open].Op("(")) open++;
            int close = Close(t, open);
            var name = t.GetRange(2, open - 2);
            var defs = new List<List<Tok>>();
            var cur = new List<Tok>();
            int d = 0;
            for (int i = open + 1; i < close; i++)
            {
                if (t[i].Op("(")) d++; else if (t[i].Op(")")) d--;
                if (d == 0 && t[i].Op(",")) { defs.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(t[i]);
            }
            if (cur.Count > 0) defs.Add(cur);

            string identity = null;
            foreach (var def in defs)
                if (def.Count > 1 && def.Any(x => x.Is("IDENTITY")) && !IsTableConstraint(def)) identity = def[0].T;

            var outDefs = new List<string>();
            foreach (var def in defs)
            {
                if (IsTableConstraint(def))
                {
                    var c = def.Where(x => !Drop1.Any(x.Is)).ToList();
                    int w = c.FindIndex(x => x.Is("WITH") || x.Is("ON"));
                    if (w >= 0) c = c.Take(w).ToList();
                    int pk = c.FindIndex(x => x.Is("PRIMARY"));
                    // FOREIGN KEY, CHECK and INDEX table constraints are left out, so they are not
                    // enforced and no index is built, where SQL Server enforces the keys and
                    // checks and creates the index.
                    if (c.Any(x => x.Is("FOREIGN") || x.Is("CHECK") || x.Is("INDEX"))) continue;
                    if (pk >= 0 && identity != null)
                    {
                        var cols = c.Skip(pk).Where(x => x.IsName && !x.Is("PRIMARY") && !x.Is("KEY") && !x.Is("ASC") && !x.Is("DESC")).ToList();
                        if (cols.Count == 1 && cols[0].T.Equals(identity, StringComparison.OrdinalIgnoreCase)) continue;
                        c[pk] = new Tok(K.Word, "UNIQUE"); c.RemoveAt(pk + 1);
                    }
                    outDefs.Add(Join(c));
                    continue;
                }
                outDefs.Add(ColumnDef(def));
            }
            return "CREATE TABLE " + Join(name) + " (" + string.Join(", ", outDefs) + ")";
        }

        static bool IsTableConstraint(List<Tok> def) =>
            def[0].Is("CONSTRAINT") && def.Count > 2 && (def[2].Is("PRIMARY") || def[2].Is("UNIQUE") || def[2].Is("FOREIGN") || def[2].Is("CHECK"))
            || def[0].Is("PRIMARY") || def[0].Is("UNIQUE") || def[0].Is("FOREIGN") || def[0].Is("CHECK") || def[0].Is("INDEX");

        string ColumnDef(List<Tok> def)
        {
            var col = def[0];
            if (def.Count > 1 && def[1].Is("AS")) return Join(def);   // computed column
            string type = def[1].T;
            int i = 2;
            string args = "";
            if (i < def.Count && def[i].Op("("))
            {
                int c = Close(def, i);
                args = "(" + string.Join(" ", def.GetRange(i + 1, c - i - 1).Select(x => x.Sql())) + ")";
                i = c + 1;
            }
            string lt = type.ToLowerInvariant();
            bool text = lt.Contains("char") || lt.Contains("text") || lt == "sysname";
            var rest = new List<string>();
            bool identity = false;
            while (i < def.Count)
            {
                var x = def[i];
                // The seed and increment in IDENTITY(seed, increment) are skipped. The column
                // becomes an SQLite INTEGER PRIMARY KEY AUTOINCREMENT, so it becomes the table's
                // key and counts from 1 by 1, where SQL Server honours the seed and increment and
                // keeps the declared type.
                if (x.Is("IDENTITY")) { identity = true; i++; if (i < def.Count && def[i].Op("(")) i = Close(def, i) + 1; continue; }
                if (x.Is("COLLATE")) { i += 2; continue; }
                if (Drop1.Any(x.Is)) { i++; continue; }
                if (x.Is("NOT") && i + 1 < def.Count && def[i + 1].Is("FOR")) { i += 3; continue; }   // NOT FOR REPLICATION
                if (x.Is("CONSTRAINT")) { rest.Add("CONSTRAINT " + def[i + 1].Sql()); i += 2; continue; }
                if (x.Is("DEFAULT"))
                {
                    int e = i + 1;
                    if (def[e].Op("(")) e = Close(def, e);
                    else if (def[e].Op("-") || def[e].Op("+")) e++;
                    rest.Add("DEFAULT " + string.Join(" ", def.GetRange(i + 1, e - i).Select(y => y.Sql())));
                    i = e + 1;
                    continue;
                }
                // Column REFERENCES and CHECK clauses are skipped, so these constraints are not
                // enforced as they are in SQL Server.
                if (x.Is("REFERENCES") || x.Is("CHECK"))
                {
                    i++;
                    while (i < def.Count && !def[i].Is("NOT") && !def[i].Is("NULL") && !def[i].Is("DEFAULT") && !def[i].Is("CONSTRAINT"))
                        i = def[i].Op("(") ? Close(def, i) + 1 : i + 1;
                    continue;
                }
                if (x.Is("ON")) { i += 2; continue; }
                rest.Add(x.Sql());
                i++;
            }
            if (identity) return col.Sql() + " INTEGER PRIMARY KEY AUTOINCREMENT";
            return col.Sql() + " " + type + args + (text ? " COLLATE SQLSRV" : "") + (rest.Count > 0 ? " " + string.Join(" ", rest) : "");
        }

        /// <summary>The (name-mapped) table token at position at, e.g. the target of INSERT INTO.</summary>
        public Tok Target(List<Tok> st, int at)
        {
            var t = new List<Tok>(st);
            Names(t);
            return at < t.Count ? t[at] : new Tok(K.Word, "");
        }
    }

    class SqlErr : Exception
    {
        public int Number;
        public SqlErr(int number, string msg) : base(msg) { Number = number; }
    }
}
