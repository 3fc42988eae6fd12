/*
 * Drives the site frame over HTTP with a Browser and checks each page against rows read from and
 * written to the database through Sql and Insere. Each test seeds the rows it needs (users, menus,
 * screens, reports, notices), signs in through Browser.Login, and asserts on the address it lands
 * on and on the rendered HTML. Its rows are deleted in a finally block, so a failed assertion
 * still leaves the shared database as it was. A test that changes ZSISTEMA puts the old value back
 * the same way. A new Browser is opened wherever a session that has not signed in yet is needed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>The site frame, Home, login, logout, the menu and Default's notices, through HTTP.</summary>
    public class FrameTests
    {
        /// <summary>
        /// Adds a ZUSUARIO row with FILTRAR_TELA always 0 and returns what Insere returns, which
        /// callers use as the user's COD when granting access and deleting the row. ativo, log and
        /// alterar feed ATIVO, LOG and ALTERAR_SENHA_LOGIN. By default the user is active, has no
        /// access log and is not asked to change the password.
        /// </summary>
        static int Usuario(string login, string senha, bool ativo = true, bool log = false, bool alterar = false)
        {
            return Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, ATIVO, LOG, ALTERAR_SENHA_LOGIN, FILTRAR_TELA) VALUES (@u, @s, @a, @l, @t, 0)",
                "@u", login, "@s", senha, "@a", ativo, "@l", log, "@t", alterar);
        }

        [Fact]
        public void FirstRequestLandsOnHomeOrGoesOnToLogin()
        {
            // The configured home text is kept so the finally block can restore TELA_HOME after it
            // is cleared below.
            string home = (string)Sql("SELECT TELA_HOME FROM ZSISTEMA");
            var b = new Browser();
            // With no sign-in, Default.aspx ends on Home.aspx while TELA_HOME is set. The title
            // must hold the system name, with only whitespace around it.
            b.Get("Default.aspx");
            Assert.EndsWith("/Home.aspx", b.Address.AbsolutePath);
            Assert.Contains(home, b.Html);
            Assert.Matches("<title>\\s*" + (string)Sql("SELECT NOME FROM ZSISTEMA") + "\\s*</title>", b.Html);
            // Clearing TELA_HOME changes where the first request goes: without a home text, a new
            // session goes straight to login.aspx.
            Sql("UPDATE ZSISTEMA SET TELA_HOME = NULL");
            try
            {
                // A second Browser makes this visit start like the first one, before any sign-in.
                b = new Browser();
                b.Get("Default.aspx");
                Assert.EndsWith("/login.aspx", b.Address.AbsolutePath);
            }
            finally { Sql("UPDATE ZSISTEMA SET TELA_HOME = @h", "@h", home); }
        }

        [Fact]
        public void AdminSignsInAndReachesDefault()
        {
            var b = new Browser();
            b.Login("ADMIN", "admin");
            Assert.EndsWith("/Default.aspx", b.Address.AbsolutePath);
            Assert.Contains((string)Sql("SELECT TELA_PRINCIPAL FROM ZSISTEMA"), b.Html);
        }

        [Fact]
        public void WrongPasswordUnknownLoginAndInactiveUserStayOnLogin()
        {
            string n = Unico();
            int inativo = Usuario("FRI" + n, "senha", ativo: false);
            try
            {
                // Three failures must behave alike: a wrong password for ADMIN, an FRX login that
                // was never inserted, and the inactive FRI user with its right password. Each
                // stays on login.aspx and shows the inline message, with no script alert.
                foreach (var par in new[] { new[] { "ADMIN", "errada" }, new[] { "FRX" + n, "senha" }, new[] { "FRI" + n, "senha" } })
                {
                    var b = new Browser();
                    b.Login(par[0], par[1]);
                    Assert.EndsWith("/login.aspx", b.Address.AbsolutePath);
                    Assert.Contains("Login ou senha inv", b.Html);
                    Assert.DoesNotContain("alert(", b.Html);
                }
                // The login page shows the logo to users not signed in yet.
                var c = new Browser();
                c.Get("login.aspx");
                // The logo under Arquivos is requested from a session that never signed in. Ending
                // on the logo's own path shows the file was served, not redirected to login.
                string logo = "Arquivos/" + (string)Sql("SELECT LOGO FROM ZSISTEMA");
                c.Get(logo);
                Assert.EndsWith("/" + logo, c.Address.AbsolutePath);
            }
            finally { Sql("DELETE FROM ZUSUARIO WHERE COD = @c", "@c", inativo); }
        }

        [Fact]
        public void UserWithLogGetsAnAccessLogRow()
        {
            string login = "FRL" + Unico();
            // log: true is what makes a sign-in write to ZLOG_ACESSO.
            int cod = Usuario(login, "senha", log: true);
            try
            {
                var b = new Browser();
                b.Login(login, "senha");
                Assert.EndsWith("/Default.aspx", b.Address.AbsolutePath);
                // Exactly one access row must exist for this user. DATA only has to fall within
                // the last two days, so the count does not hinge on matching an exact time.
                Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ZLOG_ACESSO WHERE USUARIO = @c AND DATA > @d", "@c", cod, "@d", DateTime.Now.AddDays(-2))));
            }
            finally
            {
                Sql("DELETE FROM ZLOG_ACESSO WHERE USUARIO = @c", "@c", cod);
                Sql("DELETE FROM ZUSUARIO WHERE COD = @c", "@c", cod);
            }
        }

        [Fact]
        public void UserWhoMustChangeThePasswordSetsANewOneThatWorks()
        {
            string login = "FRS" + Unico();
            int cod = Usuario(login, "antiga", alterar: true);
            // The user is granted the Avisos screen so the test can show that a pending password
            // change still lets granted screens open.
            int avisos = Convert.ToInt32(Sql("SELECT COD FROM ZTELA WHERE NOME = 'Avisos'"));
            Sql("INSERT INTO ZCONTROLE_ACESSO (COD_TELA, COD_USUARIO) VALUES (@t, @u)", "@t", avisos, "@u", cod);
            try
            {
                var b = new Browser();
                b.Login(login, "antiga");
                // With ALTERAR_SENHA_LOGIN set, signing in lands on the change-password page
                // instead of Default.
                Assert.EndsWith("/Account/ChangePassword.aspx", b.Address.AbsolutePath);
                // Signed in already, the user may open a screen granted to him before changing it.
                b.Get("CadastroMestreA.aspx?tela=" + avisos);
                Assert.EndsWith("/CadastroMestreA.aspx", b.Address.AbsolutePath);
                b.Get("Account/ChangePassword.aspx");
                // The same new password goes into both the password and the confirmation field.
                b.Post(new Dictionary<string, string> { { "ctl00$MainContent$txtSenha", "nova" }, { "ctl00$MainContent$txtConfirma", "nova" } }, button: "ctl00$MainContent$btnSalvar");
                Assert.EndsWith("/Default.aspx", b.Address.AbsolutePath);
                // Saving the new password clears the flag, so later sign-ins go straight to
                // Default.
                Assert.False(Convert.ToBoolean(Sql("SELECT ALTERAR_SENHA_LOGIN FROM ZUSUARIO WHERE COD = @c", "@c", cod)));

                // A separate Browser checks the stored password: the old one is now refused and
                // the new one signs in.
                var c = new Browser();
                c.Login(login, "antiga");
                Assert.EndsWith("/login.aspx", c.Address.AbsolutePath);
                c.Login(login, "nova");
                Assert.EndsWith("/Default.aspx", c.Address.AbsolutePath);
            }
            finally
            {
                Sql("DELETE FROM ZCONTROLE_ACESSO WHERE COD_USUARIO = @c", "@c", cod);
                Sql("DELETE FROM ZUSUARIO WHERE COD = @c", "@c", cod);
            }
        }

        [Fact]
        public void LogoutReturnsHomeAndThePagesAskForLoginAgain()
        {
            var b = new Browser();
            b.Login("ADMIN", "admin");
            // Once signed in, the frame carries a link to logout.aspx.
            Assert.Contains("logout.aspx", b.Html);
            b.Get("logout.aspx");
            // Logging out lands on Home.aspx, and afterwards the same session is sent to
            // login.aspx again.
            Assert.EndsWith("/Home.aspx", b.Address.AbsolutePath);
            b.Get("Default.aspx");
            Assert.EndsWith("/login.aspx", b.Address.AbsolutePath);
        }

        [Fact]
        public void FrameShowsTitleLogoAndTheMenuEachUserMayOpen()
        {
            // The lowercase suffix goes into every seeded name. The login uses it uppercased, and
            // the pane ids below are matched with the lowercase form.
            string n = Unico().ToLower();
            // Three menus: a holds most entries, b holds one screen and one HTML report, and c
            // holds only a screen the user is never granted.
            int a = Insere("INSERT INTO ZMENU (NOME) VALUES (@n)", "@n", "FRA" + n);
            int b = Insere("INSERT INTO ZMENU (NOME) VALUES (@n)", "@n", "FRB" + n);
            int c = Insere("INSERT INTO ZMENU (NOME) VALUES (@n)", "@n", "FRC" + n);
            Func<string, int, int, int> tela = (nome, tipo, menu) => Insere("INSERT INTO ZTELA (NOME, TIPO_TELA, MENU) VALUES (@n, @t, @m)", "@n", nome + n, "@t", tipo, "@m", menu);
            Func<string, int, int> html = (nome, menu) => Insere("INSERT INTO ZRELATORIO_HTML (NOME, MENU) VALUES (@n, @m)", "@n", nome + n, "@m", menu);
            // Every menu item hangs under menu a. A null control or URL is stored as DBNull.Value.
            Func<string, string, string, int> item = (nome, controle, url) => Insere("INSERT INTO ZMENU_ITEM (NOME, MENU_PAI, CONTROLE, URL_CUSTOM) VALUES (@n, @m, @c, @u)",
                "@n", nome + n, "@m", a, "@c", (object)controle ?? DBNull.Value, "@u", (object)url ?? DBNull.Value);
            // s1, s3 and s4 are type 1 screens and s2 is type 2. The admin assertions show type 1
            // linking to CadastroMestreA.aspx and type 2 to CadastroMestreDetalheA.aspx.
            int s1 = tela("Tsimples", 1, a), s2 = tela("Tdetalhe", 2, a), s3 = tela("Toutra", 1, b), s4 = tela("Tfechada", 1, c);
            int r1 = Insere("INSERT INTO ZRELATORIO_RPT (DESCRICAO, MENU) VALUES (@n, @m)", "@n", "Rrdlc" + n, "@m", a);
            int h1 = html("Hliberado", a), h2 = html("Hnegado", a), h3 = html("Hsozinho", b);
            // i1 has a control and no URL, so it links as Default.aspx?item=Escala. i2 has only a
            // custom URL, so it links straight to GeraBoleto.aspx.
            int i1 = item("Icontrole", "Escala", null), i2 = item("Iurl", null, "GeraBoleto.aspx");
            string login = "FRM" + n.ToUpper();
            int u = Usuario(login, "senha");
            // The user is granted only s1, h1, h3 and i1. No grant row is written for r1, s2, s3,
            // s4, h2 or i2.
            Sql("INSERT INTO ZCONTROLE_ACESSO (COD_TELA, COD_USUARIO) VALUES (@t, @u)", "@t", s1, "@u", u);
            Sql("INSERT INTO ZRELATORIO_HTML_ACESSO (COD_RELATORIO, COD_USUARIO) VALUES (@r, @u)", "@r", h1, "@u", u);
            Sql("INSERT INTO ZRELATORIO_HTML_ACESSO (COD_RELATORIO, COD_USUARIO) VALUES (@r, @u)", "@r", h3, "@u", u);
            Sql("INSERT INTO ZMENU_ITEM_ACESSO (COD_MENU_ITEM, COD_USUARIO) VALUES (@i, @u)", "@i", i1, "@u", u);
            try
            {
                var adm = new Browser();
                adm.Login("ADMIN", "admin");
                Assert.Contains((string)Sql("SELECT NOME FROM ZSISTEMA"), adm.Html);
                Assert.Contains("arquivos/" + (string)Sql("SELECT LOGO FROM ZSISTEMA"), adm.Html);
                // The admin sees every entry, including menu c and the screens of menus b and c.
                foreach (string s in new[] { "CadastroMestreA.aspx?tela=" + s1 + "&amp;t=", "CadastroMestreDetalheA.aspx?tela=" + s2 + "&amp;t=",
                    "relatorio.aspx?rpt=" + r1, "RelatorioTela.aspx?rpt=" + h1 + "&amp;", "RelatorioTela.aspx?rpt=" + h2 + "&amp;",
                    "Default.aspx?item=Escala&amp;t=", "GeraBoleto.aspx", "tela=" + s3 + "&amp;", "tela=" + s4 + "&amp;", "FRC" + n })
                    Assert.Contains(s, adm.Html);

                var usr = new Browser();
                usr.Login(login, "senha");
                // The user sees the entries granted to him, and also the RDLC report r1, which has
                // no grant row. Menu FRB appears because of h3 alone.
                foreach (string s in new[] { "tela=" + s1 + "&amp;", "rpt=" + r1, "rpt=" + h1 + "&amp;", "Default.aspx?item=Escala", "FRA" + n, "FRB" + n, "rpt=" + h3 + "&amp;" })
                    Assert.Contains(s, usr.Html);
                // Ungranted entries are hidden. Menu FRC disappears entirely, since its only
                // screen, s4, is not granted.
                foreach (string s in new[] { "tela=" + s2 + "&amp;", "rpt=" + h2 + "&amp;", "GeraBoleto.aspx", "tela=" + s3 + "&amp;", "FRC" + n })
                    Assert.DoesNotContain(s, usr.Html);
                // A link opens the pane it sits in: t is that pane's place among the panes the user gets.
                foreach (var p in new[] { new[] { "FRA", "tela=" + s1 }, new[] { "FRB", "rpt=" + h3 } })
                {
                    // Finds the pane of menu FRA or FRB by its id and reads its data-i index. Each
                    // link must end with t equal to that index plus one, so a pane with data-i 0
                    // gives links ending in &amp;t=1.
                    var pane = Regex.Match(usr.Html, "id=\"ctl00_tab_" + p[0] + n + "\"[^>]*data-i=\"(\\d+)\"");
                    Assert.True(pane.Success, "No pane " + p[0]);
                    Assert.Contains(p[1] + "&amp;t=" + (int.Parse(pane.Groups[1].Value) + 1) + "\"", usr.Html);
                }
            }
            finally
            {
                // Access rows and the user go first. Menus go last, after every row that names
                // them in MENU or MENU_PAI.
                Sql("DELETE FROM ZCONTROLE_ACESSO WHERE COD_USUARIO = @u", "@u", u);
                Sql("DELETE FROM ZRELATORIO_HTML_ACESSO WHERE COD_USUARIO = @u", "@u", u);
                Sql("DELETE FROM ZMENU_ITEM_ACESSO WHERE COD_USUARIO = @u", "@u", u);
                Sql("DELETE FROM ZUSUARIO WHERE COD = @u", "@u", u);
                Sql("DELETE FROM ZMENU_ITEM WHERE MENU_PAI = @a", "@a", a);
                Sql("DELETE FROM ZRELATORIO_RPT WHERE COD = @r", "@r", r1);
                Sql("DELETE FROM ZRELATORIO_HTML WHERE MENU IN (@a, @b)", "@a", a, "@b", b);
                Sql("DELETE FROM ZTELA WHERE MENU IN (@a, @b, @c)", "@a", a, "@b", b, "@c", c);
                Sql("DELETE FROM ZMENU WHERE COD IN (@a, @b, @c)", "@a", a, "@b", b, "@c", c);
            }
        }

        [Fact]
        public void DefaultShowsTheNoticesDueWithinTheirDays()
        {
            string n = Unico();
            // Inserts a notice dated dias days from now, with painel as its DIAS_PAINEL and a
            // description built from the title.
            Func<string, double, int, int> aviso = (titulo, dias, painel) => Insere("INSERT INTO AVISOS (TITULO, DATA_EVENTO, DESCRICAO, DIAS_PAINEL) VALUES (@t, @d, @x, @p)",
                "@t", titulo + n, "@d", DateTime.Now.AddDays(dias), "@x", "Descricao" + titulo + n, "@p", painel);
            // All three notices use a 5-day window. The one 2 days ahead must show; the one a day
            // past and the one 30 days ahead must not.
            int[] cods = { aviso("FRProximo", 2, 5), aviso("FRPassado", -1, 5), aviso("FRDistante", 30, 5) };
            try
            {
                var b = new Browser();
                b.Login("ADMIN", "admin");
                Assert.Contains("FRProximo" + n, b.Html);
                Assert.Contains("DescricaoFRProximo" + n, b.Html);
                // The due date is shown in dd/MM/yyyy form.
                Assert.Contains(DateTime.Now.AddDays(2).ToString("dd/MM/yyyy"), b.Html);
                Assert.DoesNotContain("FRPassado" + n, b.Html);
                Assert.DoesNotContain("FRDistante" + n, b.Html);
            }
            finally { Sql("DELETE FROM AVISOS WHERE COD IN (@a, @b, @c)", "@a", cods[0], "@b", cods[1], "@c", cods[2]); }
        }
    }
}
