// T-SQL -> MariaDB translation, token based. Only what Gestor's code and schema use.
using System.Text;

namespace SqlServer;

// K: w word, q quoted identifier, s string literal (unescaped), n number, v @variable, o operator
public record struct Tok(char K, string T)
{
    public bool Is(string w) => K == 'w' && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
    public bool Op(string o) => K == 'o' && T == o;
    public string Up => T.ToUpperInvariant();
}

// Verb is the T-SQL statement's first word; "OPTION" marks a SET option (Sql = "NOCOUNT ON").
public record Stmt(string Sql, string Verb);

public class Ctx
{
    public bool InProc;
    public Func<string, List<string>> Lookup; // procedure -> parameters in order (without p_)
}

public static class Translator
{
    const string Ident = "CAST(LAST_INSERT_ID() AS DECIMAL(38,0))";

    class Node { public char Kind; public List<Tok> Toks; public List<Node> Kids = new(); }

    public static List<Stmt> Translate(string sql, Ctx c = null)
    {
        c ??= new Ctx();
        var t = Tokenize(sql);
        var res = new List<Stmt>();
        int i = 0;
        while (i < t.Count && t[i].Op(";")) i++;
        bool proc = i + 1 < t.Count && (t[i].Is("CREATE") || t[i].Is("ALTER"))
            && (t[i + 1].Is("PROC") || t[i + 1].Is("PROCEDURE") || (t[i + 1].Is("OR") && i + 3 < t.Count && t[i + 3].Up.StartsWith("PROC")));
        if (proc) { res.Add(Proc(Clean(t.GetRange(i, t.Count - i)), c)); return res; }
        while (i < t.Count) Flatten(Parse(t, ref i), c, res);
        return res;
    }

    // ---------------------------------------------------------------- tokens
    public static List<Tok> Tokenize(string s)
    {
        var l = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                i += c == '\'' ? 1 : 2;
                l.Add(new Tok('s', Quoted(s, ref i, '\'')));
                continue;
            }
            if (c == '[' || c == '"' || c == '`') { i++; l.Add(new Tok('q', Quoted(s, ref i, c == '[' ? ']' : c))); continue; }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int st = i;
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                l.Add(new Tok('n', (c == '.' ? "0" : "") + s[st..i]));
                continue;
            }
            if (c == '@' || c == '_' || c == '#' || char.IsLetter(c))
            {
                int st = i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                l.Add(new Tok(c == '@' ? 'v' : 'w', s[st..i]));
                continue;
            }
            string two = i + 1 < n ? s.Substring(i, 2) : "";
            if (two is "<=" or ">=" or "<>" or "!=") { l.Add(new Tok('o', two)); i += 2; continue; }
            l.Add(new Tok('o', c.ToString()));
            i++;
        }
        return l;
    }

    static string Quoted(string s, ref int i, char close)
    {
        var sb = new StringBuilder();
        while (i < s.Length)
        {
            if (s[i] == close)
            {
                if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; }
                i++;
                break;
            }
            sb.Append(s[i++]);
        }
        return sb.ToString();
    }

    static Tok W(string s) => new('w', s);
    static Tok O(string s) => new('o', s);

    static int Match(List<Tok> t, int i)
    {
        int d = 0;
        for (int j = i; j < t.Count; j++)
        {
            if (t[j].Op("(")) d++;
            else if (t[j].Op(")") && --d == 0) return j;
        }
        return t.Count - 1;
    }

    static int MatchEnd(List<Tok> t, int i)
    {
        int d = 0;
        for (int j = i; j < t.Count; j++)
        {
            if (t[j].Is("CASE")) d++;
            else if (t[j].Is("END") && --d == 0) return j;
        }
        return t.Count - 1;
    }

    // Ranges [s,e) of the comma separated items at depth 0 in [a,b).
    static List<(int s, int e)> Split(List<Tok> t, int a, int b)
    {
        var r = new List<(int, int)>();
        int d = 0, st = a;
        for (int j = a; j < b; j++)
        {
            if (t[j].Op("(") || t[j].Is("CASE")) d++;
            else if (t[j].Op(")") || t[j].Is("END")) d--;
            else if (d == 0 && t[j].Op(",")) { r.Add((st, j)); st = j + 1; }
        }
        if (b > st) r.Add((st, b));
        return r;
    }

    // ---------------------------------------------------------------- statements
    static readonly HashSet<string> Starts = new(StringComparer.OrdinalIgnoreCase) {
        "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "EXEC", "EXECUTE", "CREATE", "DROP", "ALTER",
        "TRUNCATE", "BEGIN", "END" };

    // Does word t[i] start a new statement, the current one starting at s?
    static bool IsStart(List<Tok> t, int i, int s, bool seenValues, bool seenSelect, bool seenSet)
    {
        if (t[i].K != 'w' || !Starts.Contains(t[i].T) || i == s) return false;
        string w = t[i].Up, first = t[s].Up, prev = t[i - 1].K == 'o' ? t[i - 1].T : t[i - 1].Up;
        switch (w)
        {
            case "SELECT":
                if (prev is "UNION" or "ALL" or "EXCEPT" or "INTERSECT" or "AS" or "FOR" or "(") return false;
                return !(first == "INSERT" && !seenValues && !seenSelect) && first != "WITH";
            case "INSERT": case "UPDATE": case "DELETE":
                return !(prev is "ON" or "FOR" or "AFTER" or "OF" or "," or "INSTEAD" or "GRANT");
            case "SET":
                return !((first == "UPDATE" && !seenSet) || prev is "DELETE" or "UPDATE" || first == "ALTER");
            case "DROP": case "ALTER":
                return first != "ALTER";
            default:
                return true;
        }
    }

    static Node Parse(List<Tok> t, ref int i)
    {
        while (i < t.Count && t[i].Op(";")) i++;
        if (i >= t.Count) return null;
        string nx = i + 1 < t.Count ? t[i + 1].Up : "";
        if (t[i].Is("BEGIN"))
        {
            var b = new Node { Kind = 'B' };
            i++;
            while (i < t.Count && !t[i].Is("END")) { var n = Parse(t, ref i); if (n != null) b.Kids.Add(n); }
            i++;
            return b;
        }
        if (t[i].Is("END")) { i++; return null; } // stray
        int st = i, depth = 0, cs = 0;
        bool values = false, select = false, set = false;
        for (; i < t.Count; i++)
        {
            var k = t[i];
            if (k.Op("(")) depth++;
            else if (k.Op(")")) depth--;
            else if (depth > 0) continue;
            else if (k.Op(";")) { i++; break; }
            else if (k.Is("CASE")) cs++;
            else if (k.Is("END") && cs > 0) cs--;
            else if (cs == 0 && IsStart(t, i, st, values, select, set)) break;
            else if (k.Is("VALUES")) values = true;
            else if (k.Is("SELECT")) select = true;
            else if (k.Is("SET")) set = true;
        }
        int e = i;
        while (e > st && t[e - 1].Op(";")) e--;
        return new Node { Kind = 'S', Toks = t.GetRange(st, e - st) };
    }

    static void Flatten(Node n, Ctx c, List<Stmt> res)
    {
        if (n == null) return;
        if (n.Kind == 'S') res.AddRange(Simple(n.Toks, c));
        else foreach (var k in n.Kids) Flatten(k, c, res);
    }

    static string Body(IEnumerable<Node> nodes, Ctx c)
    {
        var parts = nodes.Where(x => x != null).Select(x => EmitNode(x, c)).Where(x => x != "").ToList();
        return parts.Count == 0 ? "DO 0" : string.Join("; ", parts);
    }

    static string EmitNode(Node n, Ctx c)
    {
        if (n.Kind == 'B') return Body(n.Kids, c);
        return string.Join("; ", Simple(n.Toks, c).Where(s => s.Verb != "OPTION").Select(s => s.Sql));
    }

    static List<Stmt> Simple(List<Tok> s, Ctx c)
    {
        var r = new List<Stmt>();
        s = Clean(s);
        if (s.Count == 0) return r;
        string v = s[0].K == 'w' ? s[0].Up : "";
        switch (v)
        {
            case "SET":
                if (s.Count >= 2 && s[1].K == 'w')
                    return new() { new Stmt(s[1].Up + " " + (s.Count > 2 ? s[^1].Up : ""), "OPTION") };
                break;
            case "EXEC": case "EXECUTE": return Exec(s, c);
            case "DELETE":
                if (s.Count > 1 && !s.Exists(x => x.Is("FROM"))) s.Insert(1, W("FROM"));
                break;
            case "CREATE": case "ALTER":
                if (s.Count > 1 && s[1].Is("TABLE")) s = Ddl(s);
                break;
        }
        r.Add(new Stmt(Expr(s, c), v));
        return r;
    }

    // EXEC proc args  ->  CALL proc(args), named arguments put in the procedure's order
    static List<Stmt> Exec(List<Tok> s, Ctx c)
    {
        int i = 1;
        var r = new List<Stmt>();
        int ns = i;
        while (i < s.Count && (s[i].K is 'w' or 'q' || s[i].Op("."))) i++;
        string name = Emit(s, ns, i, c);
        var named = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var pos = new List<string>();
        foreach (var (a, b0) in Split(s, i, s.Count))
        {
            int b = b0;
            if (b - a > 2 && s[a].K == 'v' && s[a + 1].Op("=")) named[s[a].T[1..]] = Expr(s.GetRange(a + 2, b - a - 2), c);
            else pos.Add(Expr(s.GetRange(a, b - a), c));
        }
        var order = c.Lookup?.Invoke(name.Replace("`", "")) ?? new();
        if (order.Count == 0) pos.AddRange(named.Values);
        // A named argument missing from the call becomes NULL here, never the default declared on
        // the procedure, which SQL Server would use. When Lookup gives no order, the named values
        // are appended in the order they were written and not matched to parameter names, unlike
        // SQL Server, which binds them by name.
        for (int k = pos.Count; k < order.Count; k++) pos.Add(named.TryGetValue(order[k], out var x) ? x : "NULL");
        r.Add(new Stmt("CALL " + name + "(" + string.Join(", ", pos) + ")", "CALL"));
        return r;
    }

    // CREATE [OR ALTER] PROCEDURE name @p TYPE [= d], ... AS body
    static Stmt Proc(List<Tok> t, Ctx c0)
    {
        var c = new Ctx { InProc = true, Lookup = c0.Lookup };
        bool replace = t[0].Is("ALTER") || t[1].Is("OR");
        int i = t[1].Is("OR") ? 4 : 2, ns = i;
        while (i < t.Count && (t[i].K == 'q' || t[i].Op(".") || (t[i].K == 'w' && !t[i].Is("AS") && !t[i].Is("WITH")))) i++;
        string name = Emit(t, ns, i, c);
        int ps = i, pe;
        if (i < t.Count && t[i].Op("(")) { pe = Match(t, i); ps = i + 1; i = pe + 1; }
        else
        {
            int d = 0;
            for (; i < t.Count; i++)
            {
                if (t[i].Op("(")) d++; else if (t[i].Op(")")) d--;
                else if (d == 0 && (t[i].Is("AS") || t[i].Is("WITH"))) break;
            }
            pe = i;
        }
        var ps2 = new List<string>();
        foreach (var (a, b) in Split(t, ps, pe))
        {
            if (t[a].K != 'v') continue;
            // The type scan stops at =, so a parameter's default value never reaches the MariaDB
            // procedure, unlike SQL Server, where a caller may leave out a parameter that has a
            // default.
            int ts = a + 1 < b && t[a + 1].Is("AS") ? a + 2 : a + 1, te = ts;
            while (te < b && !t[te].Op("=")) te++;
            ps2.Add("IN p_" + t[a].T[1..] + " " + MapType(t.GetRange(ts, te - ts)));
        }
        while (i < t.Count && !t[i].Is("AS")) i++;
        i++;
        var nodes = new List<Node>();
        while (i < t.Count) { var n = Parse(t, ref i); if (n != null) nodes.Add(n); }
        return new Stmt((replace ? "CREATE OR REPLACE" : "CREATE") + " PROCEDURE " + name + "(" + string.Join(", ", ps2) + ") BEGIN " + Body(nodes, c) + "; END", "CREATE");
    }

    // ---------------------------------------------------------------- token passes
    // drops dbo. prefixes
    static List<Tok> Clean(List<Tok> t)
    {
        var o = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            if (t[i].K is 'w' or 'q' && t[i].T.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 1 < t.Count && t[i + 1].Op(".")) { i++; continue; }
            o.Add(t[i]);
        }
        return o;
    }

    // SELECT [DISTINCT] TOP n ...  ->  SELECT [DISTINCT] ... LIMIT n (at the end of that select)
    static List<Tok> Top(List<Tok> t)
    {
        t = new List<Tok>(t);
        for (int i = 1; i < t.Count; i++)
        {
            if (!t[i].Is("TOP") || !(t[i - 1].Is("SELECT") || t[i - 1].Is("DISTINCT"))) continue;
            List<Tok> n;
            if (i + 1 < t.Count && t[i + 1].Op("(")) { int m = Match(t, i + 1); n = t.GetRange(i + 2, m - i - 2); t.RemoveRange(i, m - i + 1); }
            else { n = t.GetRange(i + 1, 1); t.RemoveRange(i, 2); }
            int d = 0, e = i;
            for (; e < t.Count; e++)
            {
                if (t[e].Op("(")) d++;
                else if (t[e].Op(")") && d-- == 0) break;
            }
            t.Insert(e, W("LIMIT"));
            t.InsertRange(e + 1, n);
        }
        return t;
    }

    // Chains joined by + with a string literal among them -> CONCAT(...)
    static List<Tok> Concat(List<Tok> t, int a, int b)
    {
        var o = new List<Tok>();
        int i = a;
        while (i < b)
        {
            int e = Primary(t, i, b);
            if (e < 0) { o.Add(t[i++]); continue; }
            var ops = new List<(int s, int e)> { (i, e) };
            while (e + 1 < b && t[e].Op("+"))
            {
                int e2 = Primary(t, e + 1, b);
                if (e2 < 0) break;
                ops.Add((e + 1, e2));
                e = e2;
            }
            bool str = ops.Count > 1 && ops.Exists(p => p.e == p.s + 1 && t[p.s].K == 's');
            if (str) { o.Add(W("CONCAT")); o.Add(O("(")); }
            for (int k = 0; k < ops.Count; k++)
            {
                if (k > 0) o.Add(O(str ? "," : "+"));
                var (s, pe) = ops[k];
                if (t[s].Is("CASE")) { o.Add(t[s]); o.AddRange(Concat(t, s + 1, pe - 1)); o.Add(t[pe - 1]); continue; }
                int p = s;
                while (p < pe && !t[p].Op("(")) o.Add(t[p++]);
                if (p < pe) { o.Add(t[p]); o.AddRange(Concat(t, p + 1, pe - 1)); o.Add(t[pe - 1]); }
            }
            if (str) o.Add(O(")"));
            i = e;
        }
        return o;
    }

    static int Primary(List<Tok> t, int i, int b)
    {
        var k = t[i];
        if (k.Op("(")) return Math.Min(Match(t, i) + 1, b);
        if (k.Is("CASE")) return Math.Min(MatchEnd(t, i) + 1, b);
        if (k.K is 's' or 'n' or 'v') return i + 1;
        if (k.K is not ('w' or 'q')) return -1;
        int j = i + 1;
        while (j + 1 < b && t[j].Op(".") && (t[j + 1].K is 'w' or 'q' || t[j + 1].Op("*"))) j += 2;
        if (j < b && t[j].Op("(") && t[j - 1].K == 'w') j = Math.Min(Match(t, j) + 1, b);
        return j;
    }

    static string Expr(List<Tok> t, Ctx c)
    {
        var y = Top(Clean(t));
        var x = Concat(y, 0, y.Count);
        return Emit(x, 0, x.Count, c);
    }

    // ---------------------------------------------------------------- DDL
    static readonly HashSet<string> Types = new(StringComparer.OrdinalIgnoreCase) { "NVARCHAR", "VARCHAR", "BIT", "DATETIME", "NUMERIC", "DECIMAL" };

    static string MapType(List<Tok> ty)
    {
        if (ty.Count == 0) return "TEXT";
        string n = ty[0].Up;
        bool hasArgs = ty.Count > 1 && ty[1].Op("(");
        bool max = hasArgs && ty.Exists(x => x.Is("MAX"));
        var nums = hasArgs ? ty.Where(x => x.K == 'n').Select(x => x.T).ToList() : new List<string>();
        string args = nums.Count > 0 ? "(" + string.Join(",", nums) + ")" : "";
        int len = nums.Count > 0 && int.TryParse(nums[0], out var l) ? l : 0;
        return n switch
        {
            "NVARCHAR" or "VARCHAR" => max ? "LONGTEXT" : len > 1000 ? "TEXT" : "VARCHAR" + (args == "" ? "(255)" : args),
            "BIT" => "TINYINT(1)",
            "DATETIME" => "DATETIME(3)",
            "NUMERIC" or "DECIMAL" => "DECIMAL" + (args == "" ? "(18,0)" : args),
            _ => string.Join(" ", ty.Select(x => x.T)).Replace(" ( ", "(").Replace(" )", ")").Replace(" , ", ","),
        };
    }

    // CREATE TABLE / ALTER TABLE / CREATE INDEX: types, IDENTITY, SQL Server only options
    static List<Tok> Ddl(List<Tok> t)
    {
        bool pk = false;
        for (int i = 0; i + 1 < t.Count; i++) pk |= t[i].Is("PRIMARY") && t[i + 1].Is("KEY");
        var o = new List<Tok>();
        for (int i = 0; i < t.Count; i++)
        {
            var k = t[i];
            string nx = i + 1 < t.Count ? t[i + 1].Up : "";
            if (k.Is("IDENTITY"))
            {
                // IDENTITY(seed, increment) loses both numbers and becomes plain AUTO_INCREMENT,
                // unlike SQL Server, which starts at the seed and steps by the increment.
                if (nx == "(") i = Match(t, i + 1);
                o.Add(W("AUTO_INCREMENT"));
                // The column is made the primary key when the table declares none, which SQL
                // Server's IDENTITY never does on its own.
                if (!pk) { o.Add(W("PRIMARY")); o.Add(W("KEY")); pk = true; }
                continue;
            }
            if (k.K is 'w' or 'q' && o.Count >= 2 && o[^1].K is 'w' or 'q'
                && (o[^2].Op("(") || o[^2].Op(",")))
            {
                // a column type, maybe [bracketed]
                if (!Types.Contains(k.T)) { o.Add(k.K == 'q' && !k.T.Contains(' ') ? W(k.T) : k); continue; }
                int e = i + 1 < t.Count && t[i + 1].Op("(") ? Match(t, i + 1) : i;
                var ty = t.GetRange(i, e - i + 1);
                ty[0] = W(k.T);
                o.Add(W(MapType(ty)));
                i = e;
                continue;
            }
            o.Add(k);
        }
        return o;
    }

    // ---------------------------------------------------------------- emission and functions
    public static string Emit(List<Tok> t, int a, int b, Ctx c)
    {
        var sb = new StringBuilder();
        for (int i = a; i < b; i++)
        {
            var k = t[i];
            if (k.K == 'w' && i + 1 < b && t[i + 1].Op("("))
            {
                int j = Math.Min(Match(t, i + 1), b - 1);
                var f = Func(k.Up, t, i + 2, j, c);
                if (f != null) { Add(sb, f); i = j; continue; }
            }
            Add(sb, k.K switch
            {
                's' => "'" + k.T.Replace("\\", "\\\\").Replace("'", "''") + "'",
                'q' => "`" + k.T.Replace("`", "``") + "`",
                'w' when k.T.StartsWith('#') => "`" + k.T + "`",
                'v' => Var(k.T, c),
                _ => k.T,
            });
        }
        return sb.ToString();
    }

    static void Add(StringBuilder sb, string p)
    {
        if (sb.Length > 0 && p.Length > 0)
        {
            char a = sb[^1], b = p[0];
            bool glue = a == '(' || a == '.' || b == ')' || b == ',' || b == '.' || b == ';'
                || (b == '(' && p.Length == 1 && (char.IsLetterOrDigit(a) || a == '_' || a == '`'));
            if (!glue) sb.Append(' ');
        }
        sb.Append(p);
    }

    static string Var(string v, Ctx c)
    {
        return c.InProc && !v.StartsWith("@@") ? "p_" + v[1..] : v;
    }

    /// <summary>
    /// Any unit not listed, such as MILLISECOND or MS, falls to DAY, unlike SQL Server, whose
    /// DATEADD adds that unit.
    /// </summary>
    static string Unit(string u) => u.ToUpperInvariant() switch
    {
        "YEAR" or "YY" or "YYYY" => "YEAR",
        "QUARTER" or "QQ" or "Q" => "QUARTER",
        "MONTH" or "MM" or "M" => "MONTH",
        "WEEK" or "WK" or "WW" => "WEEK",
        "HOUR" or "HH" => "HOUR",
        "MINUTE" or "MI" or "N" => "MINUTE",
        "SECOND" or "SS" or "S" => "SECOND",
        _ => "DAY",
    };

    // Rewrites function calls; a..b is the inside of the parentheses. null = leave as is.
    static string Func(string name, List<Tok> t, int a, int b, Ctx c)
    {
        var args = Split(t, a, b);
        string E(int k) => Emit(t, args[k].s, args[k].e, c);
        string All() => string.Join(", ", args.Select((_, k) => E(k)));
        switch (name)
        {
            // MariaDB's NOW() with no precision argument has no fractional seconds, while GETDATE
            // keeps milliseconds.
            case "GETDATE": return "NOW()";
            case "SCOPE_IDENTITY": return Ident;
            case "ISNULL" when args.Count == 2: return "IFNULL(" + All() + ")";
            case "LEN" when args.Count == 1: return "CHAR_LENGTH(RTRIM(" + E(0) + "))";
            case "DATEADD" when args.Count == 3:
                {
                    return "DATE_ADD(" + E(2) + ", INTERVAL (" + E(1) + ") " + Unit(t[args[0].s].T) + ")";
                }
        }
        return null;
    }
}
