// TDS 7.4 (MS-TDS) server side: packets, tokens, and one session per client connection.
using System.Data;
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using MySqlConnector;

namespace SqlServer;

// A type as it goes on the wire (TYPE_INFO): Tds = type byte, Len = length byte/ushort, Plp = (max).
// Narrowed: a computed BIGINT sent as int when its values allow (COUNT(*) is int in SQL Server).
public record ColType(byte Tds, int Len, byte Prec = 0, byte Scale = 0, bool Plp = false, bool Narrowed = false)
{
    public static readonly ColType Int = new(0x26, 4), Long = new(0x26, 8), Bit = new(0x68, 1), Float = new(0x6D, 8),
        DateTime = new(0x6F, 8), Guid = new(0x24, 16), NVarMax = new(0xE7, 0xFFFF, Plp: true), VarBinMax = new(0xA5, 0xFFFF, Plp: true);
}

// Outgoing message, cut into packets of the negotiated size (type 0x04, tabular result).
sealed class PacketWriter(Stream s)
{
    public int Size = 4096;
    readonly byte[] buf = new byte[32768];
    int pos = 8;
    byte id = 1;

    public void Write(ReadOnlySpan<byte> b)
    {
        while (b.Length > 0)
        {
            if (pos == Size) Flush(false);
            int n = Math.Min(b.Length, Size - pos);
            b[..n].CopyTo(buf.AsSpan(pos));
            pos += n;
            b = b[n..];
        }
    }

    public void Flush(bool last)
    {
        buf[0] = 0x04; buf[1] = (byte)(last ? 1 : 0);
        buf[2] = (byte)(pos >> 8); buf[3] = (byte)pos; buf[4] = 0; buf[5] = 0x34; buf[6] = id++; buf[7] = 0;
        s.Write(buf, 0, pos);
        pos = 8;
        if (last) { s.Flush(); id = 1; }
    }
}

sealed class Reader(byte[] b, int p)
{
    public byte[] B = b;
    public int P = p;
    public bool End => P >= B.Length;
    public byte U8() => B[P++];
    public ushort U16() { P += 2; return BitConverter.ToUInt16(B, P - 2); }
    public int I32() { P += 4; return BitConverter.ToInt32(B, P - 4); }
    public long I64() { P += 8; return BitConverter.ToInt64(B, P - 8); }
    public byte[] Take(int n) { var r = B.AsSpan(P, n).ToArray(); P += n; return r; }
    public string BVar() => Encoding.Unicode.GetString(Take(U8() * 2));
    public byte[] Plp()
    {
        if ((ulong)I64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Take(n));
        return ms.ToArray();
    }
}

record RpcParam(string Name, object Value);

sealed class Session
{
    /// <summary>
    /// Every nvarchar column and value is sent with this one collation, whatever the MariaDB column
    /// uses, whereas SQL Server sends each column's own collation.
    /// </summary>
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General_CI_AS

    readonly Stream net;
    readonly PacketWriter w;
    readonly MemoryStream ms = new();
    readonly BinaryWriter bw;
    readonly string backend;
    readonly Ctx ctx;
    MySqlConnection db;
    bool nocount, fmtonly;
    int newSize;
    byte doneTok = 0xFD;
    (int st, int cmd, long n)? pend;

    public Session(TcpClient c, string backend)
    {
        net = c.GetStream();
        w = new PacketWriter(net);
        bw = new BinaryWriter(ms, Encoding.Unicode);
        this.backend = backend;
        ctx = new Ctx { Lookup = n => ProcParams(db, n) };
    }

    (byte type, byte status, byte[] data)? ReadMessage()
    {
        var hdr = new byte[8];
        var all = new MemoryStream();
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            if (!Fill(hdr)) return null;
            var body = new byte[((hdr[2] << 8) | hdr[3]) - 8];
            if (!Fill(body)) return null;
            if (first) { type = hdr[0]; status = hdr[1]; }
            all.Write(body);
            if ((hdr[1] & 1) != 0) return (type, status, all.ToArray());
        }
    }

    bool Fill(byte[] b)
    {
        for (int o = 0, n; o < b.Length; o += n)
            if ((n = net.Read(b, o, b.Length - o)) <= 0) return false;
        return true;
    }

    public void Run()
    {
        try
        {
            while (ReadMessage() is { } m)
            {
                var (type, status, data) = m;
                // A reset here clears only NOCOUNT and FMTONLY; the MariaDB connection keeps its
                // session state, such as user variables, temporary tables and open transactions,
                // which SQL Server's connection reset would discard.
                if ((status & 0x18) != 0 && type != 0x06) Reset();
                try
                {
                    switch (type)
                    {
                        case 0x12: Prelogin(); break;
                        // Login never checks the user name or password in the LOGIN7 record, so
                        // any credentials are accepted; only the database name and the packet size
                        // are read.
                        case 0x10: if (!Login(data)) { Put(); w.Flush(true); return; } break;
                        case 0x01: doneTok = 0xFD; Finish(!RunText(Encoding.Unicode.GetString(data, Headers(data), data.Length - Headers(data)), new())); break;
                        case 0x03: Rpc(data); break;
                        // An attention is only acknowledged. Each request has already finished
                        // before the next message is read, so nothing is cancelled, whereas SQL
                        // Server stops the batch that is running.
                        case 0x06: Done(0xFD, 0x20, 0, 0); break; // ATTENTION (Mono sends it after reading the reply)
                        // Other request types get an error here. This includes the transaction
                        // manager requests that SqlClient sends for BeginTransaction, Commit and
                        // Rollback, which SQL Server accepts.
                        default: Error(50000, "Unsupported TDS packet type " + type); Done(0xFD, 2, 0, 0); break;
                    }
                }
                catch (Exception e) when (e is not IOException)
                {
                    ms.SetLength(0); pend = null; doneTok = 0xFD;
                    Error(50000, e.Message);
                    Done(0xFD, 2, 0, 0);
                }
                Put();
                w.Flush(true);
                if (newSize > 0) { w.Size = newSize; newSize = 0; }
            }
        }
        catch (Exception) { }
        finally
        {
            try { db?.Dispose(); } catch { }
            net.Dispose();
        }
    }

    static int Headers(byte[] d) { int n = d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0; return n >= 4 && n <= d.Length ? n : 0; }

    void Reset()
    {
        nocount = fmtonly = false;
        EnvChange(18, Array.Empty<byte>(), Array.Empty<byte>());
    }

    // ---------------------------------------------------------------- login
    void Prelogin()
    {
        var opts = new (byte tok, byte[] val)[] { (0, new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, Array.Empty<byte>()), (4, new byte[] { 0 }) };
        int off = opts.Length * 5 + 1;
        foreach (var (tok, val) in opts)
        {
            bw.Write(tok); bw.Write((byte)(off >> 8)); bw.Write((byte)off); bw.Write((byte)0); bw.Write((byte)val.Length);
            off += val.Length;
        }
        bw.Write((byte)0xFF);
        foreach (var o in opts) bw.Write(o.val);
    }

    bool Login(byte[] d)
    {
        int size = BitConverter.ToInt32(d, 8);
        string Field(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
        string database = Field(68);
        try
        {
            var b = new MySqlConnectionStringBuilder(backend)
            {
                Database = database, AllowUserVariables = true, ConvertZeroDateTime = true, GuidFormat = MySqlGuidFormat.Char36,
                IgnoreCommandTransaction = true, DefaultCommandTimeout = 0, TreatTinyAsBoolean = true,
            };
            db = new MySqlConnection(b.ConnectionString);
            db.Open();
        }
        catch (Exception e)
        {
            Error(4060, $"Cannot open database \"{database}\" requested by the login. The login failed. ({e.Message})", 11);
            Done(0xFD, 2, 0, 0);
            return false;
        }
        EnvChange(1, database, "master");
        Token(0xAB, () => Msg(5701, $"Changed database context to '{database}'.", 0));
        EnvChange(7, Collation, Array.Empty<byte>());
        EnvChange(2, "us_english", "");
        Token(0xAD, () =>
        {
            bw.Write((byte)1); bw.Write(new byte[] { 0x74, 0, 0, 4 });
            BVar("Microsoft SQL Server"); bw.Write(new byte[] { 16, 0, 7, 0xD0 });
        });
        size = Math.Clamp(size == 0 ? 4096 : size, 512, 32767);
        EnvChange(4, size.ToString(), "4096");
        Done(0xFD, 0, 0, 0);
        newSize = size;
        return true;
    }

    // ---------------------------------------------------------------- tokens
    void Put() { w.Write(ms.GetBuffer().AsSpan(0, (int)ms.Length)); ms.SetLength(0); }

    void Token(byte type, Action body)
    {
        bw.Write(type);
        long at = ms.Position;
        bw.Write((ushort)0);
        body();
        long end = ms.Position;
        ms.Position = at; bw.Write((ushort)(end - at - 2)); ms.Position = end;
    }

    void BVar(string s) { bw.Write((byte)s.Length); bw.Write(Encoding.Unicode.GetBytes(s)); }

    void EnvChange(byte type, string nw, string old) => Token(0xE3, () => { bw.Write(type); BVar(nw); BVar(old); });
    void EnvChange(byte type, byte[] nw, byte[] old) => Token(0xE3, () => { bw.Write(type); bw.Write((byte)nw.Length); bw.Write(nw); bw.Write((byte)old.Length); bw.Write(old); });

    void Msg(int number, string text, byte cls)
    {
        if (text.Length > 4000) text = text[..4000];
        bw.Write(number); bw.Write((byte)1); bw.Write(cls);
        bw.Write((ushort)text.Length); bw.Write(Encoding.Unicode.GetBytes(text));
        // The server name, the empty procedure name and line number 1 are fixed for every message,
        // whereas SQL Server reports where the message actually arose.
        BVar("GESTOR-SQL"); BVar(""); bw.Write(1);
    }

    void Error(int number, string text, byte cls = 16)
    {
        FlushPend(true);
        Token(0xAA, () => Msg(number, text, cls));
    }

    void Done(byte tok, int status, int cmd, long n) { bw.Write(tok); bw.Write((ushort)status); bw.Write((ushort)cmd); bw.Write(n); }

    // The DONE of a statement is held back until it is known whether more follows (DONE_MORE).
    void Pend(int st, int cmd, long n) { FlushPend(true); pend = (st, cmd, n); }
    void FlushPend(bool more) { if (pend is { } p) { Done(doneTok, p.st | (more ? 1 : 0), p.cmd, p.n); pend = null; } }
    void Finish(bool err) { if (pend == null || err) { FlushPend(true); Done(0xFD, err ? 2 : 0, 0, 0); } else FlushPend(false); }

    // ---------------------------------------------------------------- execution
    MySqlCommand Cmd(string sql, IEnumerable<(string name, object val)> ps)
    {
        if (db.State != ConnectionState.Open) db.Open();
        var c = new MySqlCommand(sql, db);
        foreach (var (n, v) in ps) c.Parameters.AddWithValue(n, v ?? DBNull.Value);
        return c;
    }

    bool RunText(string sql, List<(string, object)> ps)
    {
        List<Stmt> stmts;
        try { stmts = Translator.Translate(sql, ctx); }
        catch (Exception e) { Error(102, "Could not translate the statement: " + e.Message); return false; }
        foreach (var s in stmts)
        {
            if (s.Verb == "OPTION")
            {
                if (s.Sql.StartsWith("NOCOUNT ")) nocount = s.Sql.EndsWith(" ON");
                if (s.Sql.StartsWith("FMTONLY ")) fmtonly = s.Sql.EndsWith(" ON");
                continue;
            }
            if (fmtonly && s.Verb != "SELECT") continue;
            // FMTONLY is imitated by skipping every statement except SELECTs and running each
            // SELECT with LIMIT 0. A SELECT that already contains LIMIT runs unchanged and can
            // still return rows, whereas SQL Server returns only metadata and runs nothing.
            if (!RunStmt(fmtonly && !s.Sql.Contains("LIMIT", StringComparison.OrdinalIgnoreCase) ? s with { Sql = s.Sql + " LIMIT 0" } : s, ps)) return false;
        }
        return true;
    }

    bool RunStmt(Stmt s, List<(string, object)> ps)
    {
        try
        {
            using var cmd = Cmd(s.Sql, ps);
            int affected;
            using (var r = cmd.ExecuteReader())
            {
                do
                {
                    if (r.FieldCount == 0) continue;
                    var cols = Columns(r, s.Sql);
                    List<object[]> buffered = null;
                    if (!fmtonly && cols.Exists(x => x.type.Narrowed))
                    {
                        buffered = new();
                        while (r.Read()) buffered.Add(Enumerable.Range(0, cols.Count).Select(i => r.IsDBNull(i) ? null : r.GetValue(i)).ToArray());
                        for (int i = 0; i < cols.Count; i++)
                            if (cols[i].type.Narrowed && buffered.Exists(row => row[i] != null && Convert.ToInt64(row[i]) is < int.MinValue or > int.MaxValue))
                                cols[i] = (cols[i].name, cols[i].type with { Tds = cols[i].type.Tds == 0x38 ? (byte)0x7F : (byte)0x26, Len = 8 }, cols[i].flags);
                    }
                    FlushPend(true);
                    bw.Write((byte)0x81); bw.Write((ushort)cols.Count);
                    foreach (var (name, ct, flags) in cols)
                    {
                        bw.Write(0u); bw.Write((ushort)flags); TypeInfo(ct); BVar(name.Length > 128 ? name[..128] : name);
                    }
                    Put();
                    long n = 0;
                    while (!fmtonly && (buffered != null ? n < buffered.Count : r.Read()))
                    {
                        var row = buffered?[(int)n];
                        bw.Write((byte)0xD1);
                        for (int i = 0; i < cols.Count; i++) Value(cols[i].type, row != null ? row[i] : r.IsDBNull(i) ? null : r.GetValue(i));
                        Put();
                        n++;
                    }
                    Pend(0x10, 0xC1, n);
                } while (r.NextResult());
                r.Close();
                affected = r.RecordsAffected;
            }
            int code = s.Verb switch { "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
            if (!nocount && affected >= 0 && (code != 0 || (s.Verb is "CALL" or "IF" && affected > 0))) Pend(0x10, code == 0 ? 0xE0 : code, affected);
            return true;
        }
        catch (Exception e) when (e is not IOException)
        {
            ms.SetLength(0);
            Error(e is MySqlException m ? Number(m.Number) : e is OverflowException ? 8115 : 50000, e.Message);
            return false;
        }
    }

    /// <summary>
    /// Only the MariaDB error numbers listed here are translated. Any other error reaches the
    /// client as 50000 rather than the number SQL Server would raise.
    /// </summary>
    static int Number(int mariadb) => mariadb switch
    {
        1146 => 208, 1054 => 207, 1062 => 2627, 1451 or 1452 => 547, 1064 => 102, 1048 => 515, 1406 => 8152,
        1213 => 1205, 1205 => 1222, 1305 => 2812, 1050 => 2714, _ => 50000,
    };

    static List<(string name, ColType type, int flags)> Columns(MySqlDataReader r, string sql)
    {
        var res = new List<(string, ColType, int)>();
        foreach (var c in r.GetColumnSchema())
        {
            string name = c.ColumnName ?? "";
            if (string.IsNullOrEmpty(c.BaseColumnName) && !System.Text.RegularExpressions.Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$")
                && !sql.Contains("'" + name.Replace("'", "''") + "'") && !sql.Contains("`" + name + "`"))
                name = ""; // unnamed expression, as SQL Server reports it
            int size = c.ColumnSize ?? 0;
            var pt = (c as MySqlDbColumn)?.ProviderType ?? MySqlDbType.VarChar;
            ColType t = pt switch
            {
                MySqlDbType.Bool => ColType.Bit,
                // COUNT(*) and int arithmetic are BIGINT in MariaDB but int in SQL Server; real BIGINT columns have length 20
                MySqlDbType.Int64 when string.IsNullOrEmpty(c.BaseColumnName) && size != 20 => ColType.Int with { Narrowed = true },
                MySqlDbType.UByte => new(0x26, 1),
                MySqlDbType.Byte or MySqlDbType.Int16 => new(0x26, 2),
                MySqlDbType.UInt16 or MySqlDbType.Int24 or MySqlDbType.UInt24 or MySqlDbType.Int32 or MySqlDbType.Year or MySqlDbType.Null => ColType.Int,
                MySqlDbType.UInt32 or MySqlDbType.Int64 or MySqlDbType.UInt64 or MySqlDbType.Bit => ColType.Long,
                MySqlDbType.Float => new(0x6D, 4),
                MySqlDbType.Double => ColType.Float,
                MySqlDbType.Decimal or MySqlDbType.NewDecimal => Numeric(c.NumericPrecision ?? 38, c.NumericScale ?? 0),
                MySqlDbType.DateTime or MySqlDbType.Date or MySqlDbType.Timestamp or MySqlDbType.Newdate => ColType.DateTime,
                MySqlDbType.Time => new(0x29, 5, 0, 7),
                MySqlDbType.Guid => ColType.Guid,
                MySqlDbType.TinyBlob or MySqlDbType.Blob or MySqlDbType.MediumBlob or MySqlDbType.LongBlob or MySqlDbType.Binary
                    or MySqlDbType.VarBinary or MySqlDbType.Geometry => size > 0 && size <= 8000 ? new(0xA5, size) : ColType.VarBinMax,
                _ => size > 0 && size <= 4000 ? new(0xE7, size * 2) : ColType.NVarMax,
            };
            bool nullable = c.AllowDBNull != false;
            if (!nullable) // as SQL Server does: fixed-length types for NOT NULL (SqlClient expects it)
                t = t.Tds switch
                {
                    0x26 => t with { Tds = t.Len switch { 1 => (byte)0x30, 2 => (byte)0x34, 4 => (byte)0x38, _ => (byte)0x7F } },
                    0x68 => t with { Tds = 0x32 }, 0x6D => t with { Tds = t.Len == 4 ? (byte)0x3B : (byte)0x3E }, 0x6F => t with { Tds = 0x3D },
                    _ => t,
                };
            res.Add((name, t, (nullable ? 1 : 0) | 0x08 | (c.IsAutoIncrement == true ? 0x10 : 0)));
        }
        return res;
    }

    static ColType Numeric(int p, int s) { p = Math.Clamp(p, 1, 38); return new(0x6C, 17, (byte)p, (byte)Math.Clamp(s, 0, p)); }

    static bool IsFixed(byte tds) => tds is 0x30 or 0x32 or 0x34 or 0x38 or 0x7F or 0x3B or 0x3E or 0x3D;

    void TypeInfo(ColType t)
    {
        bw.Write(t.Tds);
        if (IsFixed(t.Tds)) return;
        switch (t.Tds)
        {
            case 0x6C: bw.Write((byte)17); bw.Write(t.Prec); bw.Write(t.Scale); break;
            case 0x29: bw.Write(t.Scale); break;
            case 0xE7: bw.Write((ushort)t.Len); bw.Write(Collation); break;
            case 0xA5: bw.Write((ushort)t.Len); break;
            default: bw.Write((byte)t.Len); break;
        }
    }

    void Value(ColType t, object v)
    {
        var inv = CultureInfo.InvariantCulture;
        if (t.Tds is 0xE7 or 0xA5)
        {
            byte[] b = v == null ? null : t.Tds == 0xA5 ? v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, inv))
                : Encoding.Unicode.GetBytes(v is byte[] raw ? Encoding.UTF8.GetString(raw) : v is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss.fff", inv) : Convert.ToString(v, inv));
            if (t.Plp)
            {
                if (b == null) { bw.Write(ulong.MaxValue); return; }
                bw.Write((ulong)b.Length);
                if (b.Length > 0) { bw.Write(b.Length); bw.Write(b); }
                bw.Write(0);
            }
            else if (b == null) bw.Write((ushort)0xFFFF);
            else { bw.Write((ushort)Math.Min(b.Length, 0xFFFE)); bw.Write(b, 0, Math.Min(b.Length, 0xFFFE)); }
            return;
        }
        bool fix = IsFixed(t.Tds);
        if (v == null) { bw.Write(new byte[fix ? t.Len : 1]); return; }
        byte tds = fix ? t.Tds switch { 0x32 => (byte)0x68, 0x3B or 0x3E => (byte)0x6D, 0x3D => (byte)0x6F, _ => (byte)0x26 } : t.Tds;
        void L(int n) { if (!fix) bw.Write((byte)n); }
        switch (tds)
        {
            case 0x26:
                long x = v is bool bo ? (bo ? 1 : 0) : v is ulong u ? (long)u : Convert.ToInt64(v, inv);
                if (t.Len < 8 && x != (t.Len == 4 ? (int)x : t.Len == 2 ? (short)x : (byte)x)) throw new OverflowException($"value {x} does not fit the column");
                L(t.Len);
                for (int i = 0; i < t.Len; i++) bw.Write((byte)(x >> (8 * i)));
                break;
            case 0x68: L(1); bw.Write((byte)(Convert.ToBoolean(v, inv) ? 1 : 0)); break;
            case 0x6D:
                L(t.Len);
                if (t.Len == 4) bw.Write(Convert.ToSingle(v, inv)); else bw.Write(Convert.ToDouble(v, inv));
                break;
            case 0x6F:
                {
                    var d = v is DateTimeOffset o ? o.DateTime : Convert.ToDateTime(v, inv);
                    int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                    long t3 = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (t3 >= 25920000) { days++; t3 = 0; }
                    L(8); bw.Write(days); bw.Write((uint)t3);
                    break;
                }
            case 0x6C:
                {
                    decimal m = Math.Round(Convert.ToDecimal(v, inv), Math.Min((int)t.Scale, 28), MidpointRounding.AwayFromZero);
                    int[] bits = decimal.GetBits(m);
                    int e = (bits[3] >> 16) & 0xFF;
                    var mag = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                    mag = t.Scale >= e ? mag * BigInteger.Pow(10, t.Scale - e) : mag / BigInteger.Pow(10, e - t.Scale);
                    var bytes = new byte[16];
                    mag.TryWriteBytes(bytes, out _, isUnsigned: true);
                    bw.Write((byte)17); bw.Write((byte)(bits[3] < 0 && !mag.IsZero ? 0 : 1)); bw.Write(bytes);
                    break;
                }
            case 0x29:
                {
                    long ticks = (v is TimeSpan ts ? ts : TimeSpan.Parse(Convert.ToString(v, inv), inv)).Ticks % TimeSpan.TicksPerDay;
                    if (ticks < 0) ticks += TimeSpan.TicksPerDay;
                    bw.Write((byte)5);
                    for (int i = 0; i < 5; i++) bw.Write((byte)(ticks >> (8 * i)));
                    break;
                }
            case 0x24:
                bw.Write((byte)16); bw.Write((v is Guid g ? g : Guid.Parse(Convert.ToString(v, inv))).ToByteArray());
                break;
        }
    }

    // ---------------------------------------------------------------- RPC (sp_executesql, as SqlClient sends a command with parameters)
    void Rpc(byte[] data)
    {
        var r = new Reader(data, Headers(data));
        int nameLen = r.U16();
        // The procedure name or id is read past and never used. Every RPC is run as though it were
        // sp_executesql, so a request for a stored procedure by name is not run as that procedure.
        if (nameLen == 0xFFFF) r.U16(); else r.Take(nameLen * 2);
        r.U16(); // option flags
        var ps = new List<RpcParam>();
        while (!r.End && r.B[r.P] is not (0x80 or 0xFF or 0xFE))
        {
            string name = r.BVar();
            r.U8(); // status flags
            ps.Add(new RpcParam(name, ReadValue(r)));
        }
        doneTok = 0xFF;
        // The second parameter, the list of parameter declarations, is skipped. Declared types and
        // OUTPUT directions are never used, and no output parameter values are sent back, whereas
        // SQL Server returns them.
        bool ok = RunText(ps.Count > 0 ? Convert.ToString(ps[0].Value) : "", ps.Skip(2).Select(p => (p.Name, p.Value)).ToList());
        FlushPend(true);
        bw.Write((byte)0x79); bw.Write(ok ? 0 : -6);
        Done(0xFE, ok ? 0 : 2, 0xE0, 0);
        doneTok = 0xFD;
    }

    public static List<string> ProcParams(MySqlConnection db, string proc)
    {
        var res = new List<string>();
        using var c = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() "
            + "AND SPECIFIC_NAME = @n AND ROUTINE_TYPE = 'PROCEDURE' AND PARAMETER_NAME IS NOT NULL ORDER BY ORDINAL_POSITION", db);
        c.Parameters.AddWithValue("@n", proc[(proc.LastIndexOf('.') + 1)..]);
        using var r = c.ExecuteReader();
        while (r.Read())
        {
            string n = r.GetString(0);
            res.Add(n.StartsWith("p_") ? n[2..] : n);
        }
        return res;
    }

    // TYPE_INFO + value of an RPC parameter, of the types SqlClient gives Gestor's values
    // (int, bool, DateTime, decimal, string)
    static object ReadValue(Reader r)
    {
        byte t = r.U8();
        switch (t)
        {
            case 0x26 or 0x68 or 0x6F:
                {
                    r.U8();
                    int n = r.U8();
                    return n == 0 ? null : Fixed(t, r.Take(n), 0);
                }
            case 0x6C:
                {
                    r.U8(); r.U8(); byte s = r.U8();
                    int n = r.U8();
                    return n == 0 ? null : Fixed(t, r.Take(n), s);
                }
            case 0xE7:
                {
                    int max = r.U16();
                    r.Take(5);
                    byte[] b;
                    if (max == 0xFFFF) b = r.Plp();
                    else { int n = r.U16(); b = n == 0xFFFF ? null : r.Take(n); }
                    return b == null ? null : Encoding.Unicode.GetString(b);
                }
        }
        // Parameters of any other type are rejected, for example varbinary, uniqueidentifier,
        // float or the fixed-length int types. SQL Server accepts all of these.
        throw new NotSupportedException($"parameter type 0x{t:X2}");
    }

    static object Fixed(byte t, byte[] b, byte scale)
    {
        switch (t)
        {
            case 0x26: return b.Length switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
            case 0x68: return b[0] != 0;
            case 0x6F:
                var day0 = new DateTime(1900, 1, 1);
                if (b.Length == 4) return day0.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2));
                return day0.AddDays(BitConverter.ToInt32(b)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
            default:
                {
                    var mag = new BigInteger(b.AsSpan(1), isUnsigned: true);
                    decimal d = mag < (BigInteger.One << 96) && scale <= 28
                        ? new decimal((int)(uint)(mag & uint.MaxValue), (int)(uint)((mag >> 32) & uint.MaxValue), (int)(uint)(mag >> 64), false, scale)
                        : (decimal)((double)mag / Math.Pow(10, scale));
                    return b[0] == 1 ? d : -d;
                }
        }
    }
}
