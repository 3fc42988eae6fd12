/*
 * Drives headless Chromium against the running program and checks that pages and their partial
 * postbacks work without severe console errors. xUnit makes a new instance for each test, so each
 * test launches its own browser with a fresh profile directory, and Dispose quits that browser and
 * removes the directory. After every navigation or click, tests call Pronto, which waits until the
 * document is complete and no async postback is pending, then returns the severe console entries
 * logged since the previous call. Most tests assert that this list is empty. Id then finds visible
 * controls by the end of their ID.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Support.UI;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>Pages in headless Chromium, with their scripts running as a user's browser runs them.</summary>
    public class ChromiumTests : IDisposable
    {
        readonly ChromeDriver d;
        /// <summary>
        /// A unique profile directory per instance stops tests from sharing cookies or a locked
        /// profile.
        /// </summary>
        readonly string perfil = Path.Combine(Path.GetTempPath(), "gestor-chromium-" + Guid.NewGuid().ToString("N"));

        public ChromiumTests()
        {
            // Chromium and chromedriver come from fixed system paths, and the flags keep the
            // headless browser free of background traffic, updates and first-run prompts.
            var o = new ChromeOptions { BinaryLocation = "/usr/bin/chromium" };
            o.AddArguments("--headless=new", "--no-sandbox", "--disable-gpu", "--disable-background-networking", "--disable-component-update",
                "--disable-sync", "--no-first-run", "--user-data-dir=" + perfil);
            // Browser logging at all levels is what lets Pronto read console errors back.
            o.SetLoggingPreference(LogType.Browser, LogLevel.All);
            d = new ChromeDriver(ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver"), o);
            // The two-second implicit wait applies to every FindElement(s) call, including the
            // ones inside Id's explicit wait.
            d.Manage().Timeouts().ImplicitWait = TimeSpan.FromSeconds(2);
        }

        public void Dispose()
        {
            d.Quit();
            // An IOException while the profile files are still being released is ignored, so
            // disposal never fails a test.
            try { Directory.Delete(perfil, true); } catch (IOException) { }
        }

        // Waits for the page and any partial postback; the console errors since the last call.
        string[] Pronto()
        {
            // The half-second pause lets a click start its postback before readyState is polled;
            // without it, the check could pass on the old page.
            Thread.Sleep(500);
            // Polls up to 100 times, 200 ms apart (about 20 seconds), then carries on anyway, so a
            // stuck page shows up in a later assertion. The Sys checks keep the script working on
            // pages without the ASP.NET AJAX runtime.
            for (int i = 0; i < 100 && !(bool)d.ExecuteScript("return document.readyState=='complete' && !(window.Sys && Sys.WebForms && " +
                "Sys.WebForms.PageRequestManager.getInstance().get_isInAsyncPostBack())"); i++)
                Thread.Sleep(200);
            // Reading the browser log drains it, so each call sees only entries logged since the
            // previous one, and only Severe entries are kept.
            return d.Manage().Logs.GetLog(LogType.Browser).Where(e => e.Level == LogLevel.Severe).Select(e => e.Message).ToArray();
        }

        // The first shown element whose ID ends so; a partial postback's startup scripts may show it a moment after Pronto.
        IWebElement Id(string fim)
        {
            // The [id$=] selector matches an ID suffix, so callers pass a control ID without its
            // container prefixes. Until retries while the result is null, for up to five seconds,
            // then throws WebDriverTimeoutException.
            return new WebDriverWait(d, TimeSpan.FromSeconds(5)).Until(_ => d.FindElements(By.CssSelector("[id$='" + fim + "']")).FirstOrDefault(e => e.Displayed));
        }

        void Admin()
        {
            d.Navigate().GoToUrl(Url);
            d.Navigate().GoToUrl(Url + "login.aspx");
            Id("LoginUser_UserName").SendKeys("ADMIN");
            Id("LoginUser_Password").SendKeys("admin");
            Id("LoginUser_LoginButton").Click();
            // Leaves the logged-in page settled for the caller; the errors returned here are
            // discarded.
            Pronto();
        }

        [Fact]
        public void UsuariosSelecionarOpensTheRecordAndInserirItemShowsItsPopupThatClosesOnceTheItemIsSaved()
        {
            Admin();
            d.FindElement(By.LinkText("Usuários")).Click();
            Assert.Empty(Pronto());

            // Several grids can render Selecionar links, and only the first visible one is
            // clicked.
            d.FindElements(By.LinkText("Selecionar")).First(e => e.Displayed).Click();
            Assert.Empty(Pronto());
            Assert.Equal("ADMIN", Id("txtZUSUARIOUSUARIO").GetAttribute("value"));

            d.FindElements(By.CssSelector("input[value='Inserir Item']")).First(e => e.Displayed).Click();
            Assert.Empty(Pronto());
            Assert.True(Id("pnlDadosDetalhes").Displayed);

            // The option is picked by its text, through XPath relative to the select element.
            Id("ddlZCONTROLE_ACESSOCOD_TELA").FindElement(By.XPath("option[.='CLIENTES_BARBEARIA']")).Click();
            Id("btnSalvarDetalhe").Click();
            try
            {
                IAlert aviso = null;
                // Polls for the confirmation alert up to 50 times, 200 ms apart, because it
                // appears only after the save's round trip.
                for (int i = 0; i < 50 && aviso == null; i++)
                    try { aviso = d.SwitchTo().Alert(); } catch (NoAlertPresentException) { Thread.Sleep(200); }
                Assert.Equal("Informação salva com sucesso!", aviso.Text);
                aviso.Accept();
                Assert.Empty(Pronto());
                // FindElement is used instead of Id because Id returns only displayed elements and
                // would time out on the hidden panel.
                Assert.False(d.FindElement(By.CssSelector("[id$='pnlDadosDetalhes']")).Displayed);
                // Exactly one access row shows the save wrote once; the finally block removes that
                // row so the test can run again.
                Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM ZCONTROLE_ACESSO WHERE COD_USUARIO = 1 AND COD_TELA = 112")));
            }
            finally
            {
                Sql("DELETE FROM ZCONTROLE_ACESSO WHERE COD_USUARIO = 1 AND COD_TELA = 112");
            }
        }

        [Fact]
        public void PesquisaAvancadaRendersInThePage()
        {
            Admin();
            // The screen's key is looked up by its name, so the test does not depend on the key's
            // value.
            d.Navigate().GoToUrl(Url + "CadastroMestreA.aspx?tela=" + Sql("SELECT COD FROM ZTELA WHERE NOME = N'Configurações'"));
            // Errors from the initial load are drained and discarded here, so only those raised by
            // the search count.
            Pronto();
            Id("btnPesquisa").Click();

            Assert.Empty(Pronto());
            Assert.Contains("CadastroMestreA.aspx", d.Url);
            Assert.NotEmpty(d.FindElements(By.LinkText("Selecionar")));
        }

        [Fact]
        public void PesquisarInPesquisaAvancadaBringsBackTheResultListAndItsToolbar()
        {
            // A unique title makes the search match only this test's record.
            string titulo = Unico("Aviso");
            int cod = Insere("INSERT INTO AVISOS (TITULO, DATA_EVENTO) VALUES (@t, GETDATE())", "@t", titulo);
            try
            {
                Admin();
                d.Navigate().GoToUrl(Url + "CadastroMestreA.aspx?tela=" + Sql("SELECT COD FROM ZTELA WHERE NOME = N'Avisos'"));
                Pronto();
                Id("btnFiltro").Click();
                Assert.Empty(Pronto());

                Id("txtPAVISOSTITULO").SendKeys(titulo);
                Id("btnPesquisa").Click();

                Assert.Empty(Pronto());
                Assert.True(Id("btnNovoMestre").Displayed);
                // The XPath matches a cell whose whole text equals the title.
                Assert.NotEmpty(d.FindElements(By.XPath("//td[.='" + titulo + "']")));
            }
            finally
            {
                Sql("DELETE FROM AVISOS WHERE COD = @c", "@c", cod);
            }
        }

        [Fact]
        public void EsqueciMinhaSenhaOpensItsPopupForAVisitor()
        {
            // No login happens here: the reminder popup must work for a visitor.
            d.Navigate().GoToUrl(Url);
            d.Navigate().GoToUrl(Url + "login.aspx");
            Assert.Empty(Pronto());

            Id("lnkLembrarSenha").Click();

            Assert.Empty(Pronto());
            Assert.True(Id("pnlLembrar").Displayed);
        }
    }
}
