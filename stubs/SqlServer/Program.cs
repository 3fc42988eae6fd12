// Stands in for SQL Server: a TDS 7.4 server on 127.0.0.1 (no encryption) that translates T-SQL and
// runs it on MariaDB through MySqlConnector. Also runs T-SQL script files (--exec), split on GO lines.
//   dotnet bin/SqlServer.dll [--port 1433] [--backend "Server=127.0.0.1;Port=3307;User ID=root"]
//   dotnet bin/SqlServer.dll --exec FILE --database GESTOR [--create-database GESTOR] [--backend "..."]
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;
using SqlServer;

Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
var opt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
for (int i = 0; i < args.Length; i++)
{
    if (!args[i].StartsWith("--")) { Console.Error.WriteLine("unexpected argument: " + args[i]); return 2; }
    bool flag = i + 1 >= args.Length || args[i + 1].StartsWith("--");
    opt[args[i][2..]] = flag ? "" : args[++i];
}
string backend = opt.GetValueOrDefault("backend", "Server=127.0.0.1;Port=3307;User ID=root");

if (opt.TryGetValue("exec", out var file) || opt.ContainsKey("create-database"))
    return Script.Run(file, opt.GetValueOrDefault("database") ?? opt.GetValueOrDefault("create-database"), opt.GetValueOrDefault("create-database"), backend);

int port = int.Parse(opt.GetValueOrDefault("port", "1433"));
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, backend {new MySqlConnectionStringBuilder(backend) { Password = "" }.ConnectionString}");
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new Session(client, backend).Run()) { IsBackground = true }.Start();
}

static class Script
{
    // Runs a T-SQL file batch by batch (GO lines); stops at the first error with a non-zero exit code.
    public static int Run(string file, string database, string create, string backend)
    {
        if (string.IsNullOrEmpty(database)) { Console.Error.WriteLine("--database is required"); return 2; }
        var csb = new MySqlConnectionStringBuilder(backend) { AllowUserVariables = true, ConvertZeroDateTime = true, DefaultCommandTimeout = 0, IgnoreCommandTransaction = true };
        try
        {
            if (!string.IsNullOrEmpty(create))
            {
                using var c0 = new MySqlConnection(csb.ConnectionString);
                c0.Open();
                new MySqlCommand($"DROP DATABASE IF EXISTS `{create}`; CREATE DATABASE `{create}` CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci", c0).ExecuteNonQuery();
                Console.WriteLine($"database {create} created");
            }
            if (string.IsNullOrEmpty(file)) return 0;
            csb.Database = database;
            using var c = new MySqlConnection(csb.ConnectionString);
            c.Open();
            var ctx = new Ctx { Lookup = n => Session.ProcParams(c, n) };
            var lines = File.ReadAllLines(file);
            int batches = 0, stmts = 0, start = 0;
            for (int i = 0; i <= lines.Length; i++)
            {
                // Only a bare GO line ends a batch; the sqlcmd form with a repeat count, such as
                // "GO 2", does not match and stays inside the batch text.
                if (i < lines.Length && !Regex.IsMatch(lines[i], @"^\s*GO\s*;?\s*$", RegexOptions.IgnoreCase)) continue;
                string batch = string.Join("\n", lines[start..i]);
                int first = start + 1;
                start = i + 1;
                if (string.IsNullOrWhiteSpace(batch)) continue;
                batches++;
                foreach (var s in Translator.Translate(batch, ctx))
                {
                    // Statements the translator marks as options are never run in script mode, so
                    // a SET NOCOUNT or SET FMTONLY in a script has no effect.
                    if (s.Verb == "OPTION") continue;
                    try { new MySqlCommand(s.Sql, c).ExecuteNonQuery(); stmts++; }
                    catch (MySqlException e)
                    {
                        Console.Error.WriteLine($"{file}: batch {batches} (line {first}): {e.Message}\n  statement: {s.Sql}");
                        return 1;
                    }
                }
            }
            Console.WriteLine($"{file}: {batches} batches, {stmts} statements run on {database}");
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("error: " + e.Message);
            return 1;
        }
    }
}
