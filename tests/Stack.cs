using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace Gestor.Tests
{
    /// <summary>Where the started stack of scripts/gestor.sh is.</summary>
    public static class Stack
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("GESTOR_URL") ?? "http://127.0.0.1:8080/";
        public static readonly string MailDir = Environment.GetEnvironmentVariable("GESTOR_MAILDIR");
        public const string ConnectionString = "Data Source=127.0.0.1,1433;Initial Catalog=GESTOR;User ID=sa;Password=gestor;Encrypt=false";

        /// <summary>Runs sql on the stand-in with the parameters given as name, value pairs (null goes as DBNull); the first column of the first row.</summary>
        public static object Sql(string sql, params object[] nomesEValores)
        {
            using (var con = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(sql, con))
            {
                for (int i = 0; i < nomesEValores.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)nomesEValores[i], nomesEValores[i + 1] ?? DBNull.Value);
                con.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>Runs an INSERT as Sql does; the identity it made.</summary>
        public static int Insere(string sql, params object[] nomesEValores)
        {
            return Convert.ToInt32(Sql(sql + "; SELECT SCOPE_IDENTITY()", nomesEValores));
        }

        /// <summary>Eight hex digits in upper case, new each time.</summary>
        public static string Unico()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
        }

        /// <summary>prefixo, a space and eight hex digits in lower case, new each time.</summary>
        public static string Unico(string prefixo)
        {
            return prefixo + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>The messages in MailDir/new addressed to destino, newest first, waiting up to 10 s for the first.</summary>
        public static List<string> Mensagens(string destino, int espera = 50)
        {
            for (int i = 0; ; i++)
            {
                var achados = new DirectoryInfo(Path.Combine(MailDir, "new")).GetFiles()
                    .OrderByDescending(f => f.LastWriteTimeUtc)
                    .Select(f => File.ReadAllText(f.FullName)).Where(t => t.Contains(destino)).ToList();
                if (achados.Count > 0 || i >= espera) return achados;
                Thread.Sleep(200);
            }
        }

        /// <summary>The newest message in MailDir/new addressed to destino; fails when none comes.</summary>
        public static string Mensagem(string destino)
        {
            var m = Mensagens(destino);
            Assert.True(m.Count > 0, "No message for " + destino + " in " + MailDir);
            return m[0];
        }

        /// <summary>The decoded body of a single-part message (base64 or quoted-printable).</summary>
        public static string Corpo(string mensagem)
        {
            var partes = Regex.Split(mensagem, "\r?\n\r?\n");
            string cabecalho = partes[0], corpo = string.Join("\n\n", partes.Skip(1));
            if (Regex.IsMatch(cabecalho, @"Content-Transfer-Encoding:\s*base64", RegexOptions.IgnoreCase))
                return Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(corpo, @"\s", "")));
            if (Regex.IsMatch(cabecalho, @"Content-Transfer-Encoding:\s*quoted-printable", RegexOptions.IgnoreCase))
            {
                var bytes = new List<byte>();
                string q = Regex.Replace(corpo, "=\r?\n", "");
                for (int i = 0; i < q.Length; i++)
                {
                    if (q[i] == '=' && i + 2 < q.Length) { bytes.Add(Convert.ToByte(q.Substring(i + 1, 2), 16)); i += 2; }
                    else bytes.AddRange(Encoding.UTF8.GetBytes(q[i].ToString()));
                }
                return Encoding.UTF8.GetString(bytes.ToArray());
            }
            return corpo;
        }
    }

    /// <summary>A browser's part in a WebForms round trip: cookies, the last page and its form.</summary>
    public class Browser
    {
        readonly CookieContainer cookies = new CookieContainer();
        readonly HttpClient http;

        public string Html { get; private set; }
        public Uri Address { get; private set; }
        /// <summary>The last response and its bytes (a download), as they came.</summary>
        public HttpResponseMessage Response { get; private set; }
        public byte[] Bytes { get; private set; }

        public Browser()
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = true });
            http.Timeout = TimeSpan.FromMinutes(5);
            // Named as Chromium names itself: the program renders and answers for the browser it is told of.
            http.DefaultRequestHeaders.Add("User-Agent", "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36");
        }

        public string Get(string path)
        {
            return Keep(http.GetAsync(new Uri(new Uri(Stack.Url), path)).Result);
        }

        /// <summary>Signs in through login.aspx as a user does; the browser then holds the session.</summary>
        public string Login(string user, string password)
        {
            // The first request of a session is sent to Home.aspx (Global.Session_Start).
            if (!Get("login.aspx").Contains("LoginUser")) Get("login.aspx");
            return Post(new Dictionary<string, string>
            {
                { "ctl00$MainContent$LoginUser$UserName", user },
                { "ctl00$MainContent$LoginUser$Password", password },
                { "ctl00$MainContent$LoginUser$LoginButton", "Entrar" }
            });
        }

        /// <summary>Drops the session cookie and keeps the sign-in, as when the session times out before the sign-in does.</summary>
        public void PerdeSessao()
        {
            foreach (Cookie c in cookies.GetCookies(new Uri(Stack.Url)))
                if (c.Name == "ASP.NET_SessionId") c.Expired = true;
        }

        /// <summary>Follows the link named item in the side menu named menu (its pane or tab), as a click on it does.</summary>
        public string Menu(string menu, string item)
        {
            string painel = Regex.Match(Html, "id=\"ctl00_m" + menu + "\".*?_SkipLink", RegexOptions.Singleline).Value;
            var a = Regex.Match(painel, "<a[^>]*href=\"([^\"]*)\"[^>]*>" + Regex.Escape(item) + "</a>");
            Assert.True(a.Success, "No item " + item + " in the menu " + menu);
            return Get(new Uri(Address, HttpUtility.HtmlDecode(a.Groups[1].Value)).ToString());
        }

        /// <summary>Posts the page's form back: its fields, then the changes, as the control named by target raises.</summary>
        public string Post(IDictionary<string, string> changes, string target = "", string button = null)
        {
            var fields = Form();
            fields["__EVENTTARGET"] = target;
            fields["__EVENTARGUMENT"] = "";
            foreach (var c in changes) fields[c.Key] = c.Value;
            if (button != null) fields[button] = fields.ContainsKey(button) ? fields[button] : button;
            var action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value;
            var uri = new Uri(Address, HttpUtility.HtmlDecode(action));
            return Keep(http.PostAsync(uri, new FormUrlEncodedContent(fields)).Result);
        }

        /// <summary>Posts the page's form as multipart with a file in the named file field, as choosing a file in an AsyncFileUpload does.</summary>
        public string Upload(string field, string fileName, byte[] content)
        {
            var body = new MultipartFormDataContent();
            foreach (var f in Form()) body.Add(new StringContent(f.Value), f.Key);
            body.Add(new ByteArrayContent(content), field, fileName);
            var action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value;
            return Keep(http.PostAsync(new Uri(Address, HttpUtility.HtmlDecode(action)), body).Result);
        }

        /// <summary>The form's successful fields as the page holds them: inputs, checked boxes, selected options, text areas.</summary>
        public Dictionary<string, string> Form()
        {
            var f = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string name = Attr(m.Value, "name"), type = (Attr(m.Value, "type") ?? "text").ToLower();
                if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, "\\bchecked\\b", RegexOptions.IgnoreCase)) continue;
                f[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var sel = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*>", RegexOptions.IgnoreCase);
                var opt = sel.Success ? sel : Regex.Match(m.Groups[2].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
                if (opt.Success) f[HttpUtility.HtmlDecode(m.Groups[1].Value)] = Attr(opt.Value, "value") ?? "";
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                f[HttpUtility.HtmlDecode(m.Groups[1].Value)] = HttpUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            return f;
        }

        static string Attr(string tag, string name)
        {
            var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        string Keep(HttpResponseMessage r)
        {
            Address = r.RequestMessage.RequestUri;
            Response = r;
            Bytes = r.Content.ReadAsByteArrayAsync().Result;
            Html = r.Content.ReadAsStringAsync().Result;
            return Html;
        }
    }
}
