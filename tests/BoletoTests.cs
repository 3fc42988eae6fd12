/*
 * Drives the condominium slip pages and the bank return upload end to end through a scripted
 * Browser, and seeds and reads the database through the statically imported Sql and Insere
 * helpers. Each test instance gets a random marker and a random month; every user, apartment and
 * cedente it creates is named with the marker, so Dispose can delete them by prefix and remove
 * that month's balance rows. The exclusive-access list of the GeraBoleto menu item is read when
 * the instance is built and written back in Dispose, because Menu changes it. Page results are
 * taken from the HTML with regular expressions, and form keys use the ctl00$MainContent$ prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>Condominium slips (GeraBoleto, BolCaixa) and bank return files (RetornoRemessa).</summary>
    public class BoletoTests : IDisposable
    {
        /// <summary>
        /// Prefix of the page's form field names; it is joined to control ids both for posted keys
        /// and for checks on the HTML.
        /// </summary>
        const string P = "ctl00$MainContent$";
        /// <summary>
        /// BT plus 12 hex digits of a new GUID. xUnit builds a new instance for each test, so each
        /// test's rows carry their own marker and Dispose's LIKE marker% matches only those rows.
        /// </summary>
        readonly string marca = "BT" + Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// Random.Next's upper bound is exclusive, so the year runs from 2100 to 2998. The month is
        /// "07/year", the same MM/yyyy form the page's month box takes.
        /// </summary>
        readonly string competencia = "07/" + new Random().Next(2100, 2999);
        /// <summary>
        /// Twenty days ahead, so this due date is never refused as already past.
        /// </summary>
        readonly DateTime venc = DateTime.Today.AddDays(20);

        int Usuario(string sufixo)
        {
            // The password 'x' is the one Entra sends for marked users; both USUARIO and NOME get
            // the marker plus the suffix.
            return Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, NOME, ATIVO, LOG, ALTERAR_SENHA_LOGIN, FILTRAR_TELA) VALUES (@u, 'x', @u, 1, 0, 0, 0)", "@u", marca + sufixo);
        }

        // The seeded Condomínio item of the page, opened to the given users; exclusivo (the users who may issue a fee) holds until Dispose.
        void Menu(string url, string exclusivo, params int[] usuarios)
        {
            // Only items under MENU_PAI 3 with this URL are looked up.
            int item = Convert.ToInt32(Sql("SELECT COD FROM ZMENU_ITEM WHERE MENU_PAI = 3 AND URL_CUSTOM = @u", "@u", url));
            // null leaves the exclusive list unchanged. Dispose restores only GeraBoleto's list,
            // so for any other URL exclusivo should stay null.
            if (exclusivo != null)
                Sql("UPDATE ZMENU_ITEM SET ACESSO_EXCLUSIVO = @e WHERE COD = @i", "@e", exclusivo, "@i", item);
            foreach (int u in usuarios)
                Sql("INSERT INTO ZMENU_ITEM_ACESSO (COD_MENU_ITEM, COD_USUARIO) VALUES (@i, @u)", "@i", item, "@u", u);
        }

        /// <summary>
        /// Field initializers run when the instance is built, before the test body can call Menu,
        /// so this holds the list as it was; Dispose writes it back.
        /// </summary>
        readonly object exclusivos = Sql("SELECT ACESSO_EXCLUSIVO FROM ZMENU_ITEM WHERE URL_CUSTOM = '~/GeraBoleto.aspx'");

        // Opens GeraBoleto from the side menu of the home page.
        static void Boletos(Browser b)
        {
            // Loads the home page first, so the side menu is on the page that Browser.Menu works
            // from.
            b.Get("Default.aspx");
            b.Menu("Condominio", "Emissão de boletos");
        }

        Browser Entra(string sufixo)
        {
            var b = new Browser();
            // A null suffix signs in as the seeded ADMIN account instead of a marked user.
            b.Login(sufixo == null ? "ADMIN" : marca + sufixo, sufixo == null ? "admin" : "x");
            return b;
        }

        int Apartamento(string sufixo, int? morador = null, int? dono = null)
        {
            // morador goes to COD_USER and dono to COD_USER_PROP, which lets one user be an
            // apartment's resident or its owner.
            return Insere("INSERT INTO APARTAMENTOS (DESCRICAO, COD_USER, COD_USER_PROP, NOME_SACADO, CPF_SACADO, ENDERECO, CIDADE, UF) VALUES (@d, @m, @p, 'Ana Souza', '12345678909', 'Rua A, 10', 'Recife', 'PE')",
                "@d", marca + sufixo, "@m", morador, "@p", dono);
        }

        // An open title of the test's month on a cedente of the test (Caixa, 104).
        void Titulo(int ap, DateTime vencimento, decimal valor, string nossoNumero, string mes = null)
        {
            // Looks up the cedente named exactly with the marker, so all titles of one test share
            // it; ?? inserts it on the first call. Cedentes named marker plus a suffix are not
            // matched here, but Dispose's LIKE still removes them.
            object cedente = Sql("SELECT COD FROM CEDENTES WHERE NOME_CEDENTE = @n", "@n", marca) ?? Insere("INSERT INTO CEDENTES (NOME_CEDENTE, CNPJ_CEDENTE, COD_BANCO, AGENCIA, CONTA, DV, CARTEIRA, ESPECIE) VALUES (@n, '11222333000181', 104, '1234', '123456', '7', 'SR', 'DM')", "@n", marca);
            // mes defaults to the test month, and PAGO 0 leaves the title open.
            Sql("INSERT INTO CONTAS_RECEBER (COD_AP, COD_CEDENTE, COMPETENCIA, VENCIMENTO, VALOR, NOSSO_NUMERO, PAGO) VALUES (@a, @c, @m, @v, @valor, @nn, 0)",
                "@a", ap, "@c", cedente, "@m", mes ?? competencia, "@v", vencimento, "@valor", valor, "@nn", nossoNumero);
        }

        public void Dispose()
        {
            // Runs before the apartments are deleted, because its subquery finds the titles
            // through APARTAMENTOS rows.
            Sql("DELETE FROM CONTAS_RECEBER WHERE COD_AP IN (SELECT COD FROM APARTAMENTOS WHERE DESCRICAO LIKE @m)", "@m", marca + "%");
            Sql("DELETE FROM APARTAMENTOS WHERE DESCRICAO LIKE @m", "@m", marca + "%");
            Sql("DELETE FROM CEDENTES WHERE NOME_CEDENTE LIKE @m", "@m", marca + "%");
            Sql("DELETE FROM BALANCETE_RECEITAS WHERE COMPETENCIA = @c", "@c", competencia);
            Sql("DELETE FROM BALANCETE_DESPESAS WHERE COMPETENCIA = @c", "@c", competencia);
            // Must run before ZUSUARIO is cleared, since the subquery finds the grants through the
            // marked users.
            Sql("DELETE FROM ZMENU_ITEM_ACESSO WHERE COD_USUARIO IN (SELECT COD FROM ZUSUARIO WHERE USUARIO LIKE @m)", "@m", marca + "%");
            Sql("UPDATE ZMENU_ITEM SET ACESSO_EXCLUSIVO = @e WHERE URL_CUSTOM = '~/GeraBoleto.aspx'", "@e", exclusivos);
            Sql("DELETE FROM ZUSUARIO WHERE USUARIO LIKE @m", "@m", marca + "%");
        }

        static string[] Apartamentos(Browser b)
        {
            // Singleline lets .*? run across lines, and the lazy match stops at the first
            // </select> after the apartment list.
            var lista = Regex.Match(b.Html, "<select name=\"ctl00\\$MainContent\\$ddlApartantos\".*?</select>", RegexOptions.Singleline).Value;
            // Values come back in page order, including an empty value when the list offers one.
            return Regex.Matches(lista, "value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        static string Vencimento(Browser b)
        {
            return b.Form()[P + "txtVencimento"];
        }

        // Types the month (its postback proposes the due date), then asks for the slips as the Gerar button does.
        static string Gera(Browser b, int ap, string mes, string vencimento, params string[] marcados)
        {
            // Posting with the month box as event target acts like its autopostback, so the page
            // proposes a due date before the second post overwrites it with vencimento.
            b.Post(new Dictionary<string, string> { { P + "ddlApartantos", ap.ToString() }, { P + "txtCompetencia", mes } }, target: P + "txtCompetencia");
            var campos = new Dictionary<string, string> { { P + "txtVencimento", vencimento } };
            // Each name in marcados is a checkbox id such as chkBalancete or chkSegVia, posted as
            // checked.
            foreach (var m in marcados) campos[P + m] = "on";
            b.Post(campos, button: P + "btnGerar");
            // Group 1 drops the leading slash. With no window.open in the page the result is "",
            // which the tests read as a refused issue.
            return Regex.Match(b.Html, "window.open\\('/([^']*)'").Groups[1].Value;
        }

        [Fact]
        public void ApartmentsListedAreThoseTheUserMayBill()
        {
            int morador = Usuario("M"), sindico = Usuario("S");
            // The síndico is on the exclusive list and the resident is not, and both are granted
            // the menu item.
            Menu("~/GeraBoleto.aspx", "0, " + sindico, morador, sindico);
            // The resident lives in meu and owns dele; outro has neither link to the resident.
            int meu = Apartamento("1", morador), dele = Apartamento("2", null, morador), outro = Apartamento("3");

            var b = Entra("M");
            Boletos(b);
            // Assert.Equal on arrays also checks order and length, so the resident's page lists
            // just these two, in this order, with no empty option.
            Assert.Equal(new[] { meu.ToString(), dele.ToString() }, Apartamentos(b));
            // A user not on the exclusive list is not offered the fee checkbox.
            Assert.DoesNotContain(P + "chkTaxa", b.Html);

            var s = Entra("S");
            Boletos(s);
            // xUnit's Subset takes the superset first: the síndico's list must hold the empty
            // option and all three apartments, and it may hold others.
            Assert.Subset(new HashSet<string>(Apartamentos(s)), new HashSet<string> { "", meu.ToString(), dele.ToString(), outro.ToString() });
            // The fee checkbox's postback is what brings the value box onto the page.
            s.Post(new Dictionary<string, string> { { P + "chkTaxa", "on" } }, target: P + "chkTaxa");
            Assert.Contains(P + "txtValor", s.Html);

            // With nobody on the exclusive-access list the resident still sees their own apartments.
            Menu("~/GeraBoleto.aspx", "");
            // Reuses the resident's browser from earlier in this test, which is still signed in.
            Boletos(b);
            Assert.Equal(new[] { meu.ToString(), dele.ToString() }, Apartamentos(b));
        }

        [Fact]
        public void TypingTheMonthProposesTheDueDate()
        {
            var b = Entra(null);
            Boletos(b);
            string mes = DateTime.Today.ToString("MM/yyyy");
            b.Post(new Dictionary<string, string> { { P + "txtCompetencia", mes } }, target: P + "txtCompetencia");

            // The configured due day for the current month before day 10; today otherwise.
            string hoje = DateTime.Today.ToString("dd/MM/yyyy");
            // Before day 10 the expected value is the configured ZSISTEMA due day followed by the
            // month; from day 10 on it is today.
            Assert.Equal(DateTime.Today.Day < 10 ? Sql("SELECT TOP 1 DIA_VENCIMENTO FROM ZSISTEMA ORDER BY COD") + "/" + mes : hoje, Vencimento(b));
            // A month other than the current one proposes today as well.
            b.Post(new Dictionary<string, string> { { P + "txtCompetencia", "01/2999" } }, target: P + "txtCompetencia");
            Assert.Equal(hoje, Vencimento(b));
        }

        [Fact]
        public void GerarOpensBolCaixaWithTheMonthsSlips()
        {
            int ap = Apartamento("1");
            Titulo(ap, venc, 100m, "123450001");
            Titulo(ap, venc, 150m, "123450002");
            // This title belongs to another month, so it must not be printed.
            Titulo(ap, venc, 999m, "123450009", "01/2099");

            var b = Entra(null);
            Boletos(b);
            string popup = Gera(b, ap, competencia, venc.ToString("dd/MM/yyyy"));

            // The month is escaped in the URL, so 07/year is sent as 07%2Fyear; the trailing &
            // requires more parameters to follow ap.
            Assert.StartsWith("BolCaixa.aspx?comp=" + Uri.EscapeDataString(competencia) + "&ap=" + ap + "&", popup, StringComparison.OrdinalIgnoreCase);
            b.Get(popup);
            var nossos = Regex.Matches(b.Html, "class=\"nossoNumero\">([^<]*)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            // The page prints the nosso número as 24 followed by the stored number padded with
            // zeros to 15 digits, so 123450001 gives 24000000123450001. Only the text before any
            // '-' is compared.
            Assert.Equal(new[] { "24000000123450001", "24000000123450002" }, nossos.Select(n => n.Split('-')[0]).ToArray());
        }

        [Fact]
        public void APastDueDateIsRefused()
        {
            int ap = Apartamento("1");
            Titulo(ap, venc, 100m, "123450001");
            var b = Entra(null);
            Boletos(b);

            // Yesterday as the due date: no popup opens.
            Assert.Equal("", Gera(b, ap, competencia, DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy")));
            Assert.Contains("O vencimento não pode ser inferior a data atual", b.Html);
            // After the refusal the page leaves the due-date box empty.
            Assert.Equal("", Vencimento(b));
        }

        [Fact]
        public void BolCaixaPrintsTheSlipsRedatedWithTheBalanceSheet()
        {
            int ap = Apartamento("1");
            // The title falls due in two days, but the slip is issued for venc, and the assertion
            // below expects venc to be printed.
            Titulo(ap, DateTime.Today.AddDays(2), 321.45m, "123450001");
            Sql("INSERT INTO BALANCETE_RECEITAS (COMPETENCIA, DESCRICAO_RECEITA, COMP_RECEITA, VR_RECEITA) VALUES (@c, @d, '06/2099', 5000.00)", "@c", competencia, "@d", marca + "R");
            Sql("INSERT INTO BALANCETE_DESPESAS (COMPETENCIA, DESCRICAO_DESPESA, COMP_DESPESA, VR_DESPESA) VALUES (@c, @d, '06/2099', 800.00)", "@c", competencia, "@d", marca + "D");

            var b = Entra(null);
            Boletos(b);
            b.Get(Gera(b, ap, competencia, venc.ToString("dd/MM/yyyy"), "chkBalancete"));

            Assert.Contains("class=\"vencimento\">" + venc.ToString("dd/MM/yyyy") + "<", b.Html);
            Assert.Contains(marca + "R", b.Html);
            // Amounts are printed with a comma as the decimal separator.
            Assert.Contains("5000,00", b.Html);
            Assert.Contains(marca + "D", b.Html);
            Assert.Contains("800,00", b.Html);
        }

        [Fact]
        public void PrintingAgainKeepsEachSlipApartAndItsDocumentNumber()
        {
            int ap = Apartamento("1");
            Titulo(ap, venc, 100m, "123450001");
            Titulo(ap, venc, 150m, "123450002");
            var b = Entra(null);
            Boletos(b);
            string popup = Gera(b, ap, competencia, venc.ToString("dd/MM/yyyy"), "chkBalancete");

            b.Get(popup);
            var ids = Regex.Matches(b.Html, "<div id=\"([^\"]*)\" class=\"boletoBancario\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            // Two slips must get two different div ids.
            Assert.Equal(2, ids.Distinct().Count());
            string documentos = string.Join(" ", Regex.Matches(b.Html, "class=\"numeroDocumento\">([^<]*)").Cast<Match>().Select(m => m.Groups[1].Value));
            b.Get(popup);
            // A second load of the same popup address must show the same document numbers in the
            // same order.
            Assert.Equal(documentos, string.Join(" ", Regex.Matches(b.Html, "class=\"numeroDocumento\">([^<]*)").Cast<Match>().Select(m => m.Groups[1].Value)));
        }

        [Fact]
        public void BolCaixaOpenedByItsAddressPrintsTheSlipsDueThatDay()
        {
            int ap = Apartamento("1");
            Titulo(ap, venc, 100m, "123450001");
            Titulo(ap, venc.AddDays(1), 150m, "123450002");
            var b = Entra(null);

            // Opened straight by address; venc keeps only the titles due that day, so the one due
            // the next day is left out.
            b.Get("BolCaixa.aspx?comp=" + Uri.EscapeDataString(competencia) + "&ap=" + ap + "&venc=" + venc.ToString("dd/MM/yyyy") + "&segvia=True&balancete=False");
            Assert.Equal("24000000123450001", Regex.Match(b.Html, "class=\"nossoNumero\">([^<-]*)").Groups[1].Value);
            Assert.Single(Regex.Matches(b.Html, "class=\"boletoBancario\"").Cast<Match>());
        }

        [Fact]
        public void ExclusiveUserIssuesAFeeOrASecondCopy()
        {
            int sindico = Usuario("S");
            // The síndico is both the only exclusive user and granted the item.
            Menu("~/GeraBoleto.aspx", sindico.ToString(), sindico);
            int ap = Apartamento("1");
            Titulo(ap, venc, 100m, "123450001");
            var b = Entra("S");
            Boletos(b);
            b.Post(new Dictionary<string, string> { { P + "chkTaxa", "on" } }, target: P + "chkTaxa");

            // A fee with no value and no reason opens no popup and shows the message below.
            Assert.Equal("", Gera(b, ap, competencia, venc.ToString("dd/MM/yyyy")));
            Assert.Contains("Para emissão de taxa é necessário informar o valor e o motivo do boleto.", b.Html);

            // Posts the value and the reason with no button and no event target, so they are
            // already in the form when Gera posts.
            b.Post(new Dictionary<string, string> { { P + "txtValor", "1.012,34" }, { P + "txtObs", marca + " mudança" } });
            b.Get(Gera(b, ap, competencia, venc.ToString("dd/MM/yyyy")));
            Assert.Contains("class=\"valorDocumento\">1.012,34<", b.Html);
            Assert.Single(Regex.Matches(b.Html, "class=\"boletoBancario\"").Cast<Match>());
            // Two titles: the seeded one plus the new fee title.
            Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM CONTAS_RECEBER WHERE COD_AP = @a", "@a", ap)));

            Boletos(b);
            b.Post(new Dictionary<string, string> { { P + "chkTaxa", "on" } }, target: P + "chkTaxa");
            b.Post(new Dictionary<string, string> { { P + "txtValor", "50,00" }, { P + "txtObs", marca } });
            // Second copy while fee fields are filled: the assertions expect both existing slips
            // printed and no third title created.
            b.Get(Gera(b, ap, competencia, venc.ToString("dd/MM/yyyy"), "chkSegVia"));
            Assert.Equal(2, Regex.Matches(b.Html, "class=\"boletoBancario\"").Count);
            Assert.Contains("class=\"valorDocumento\">100,00<", b.Html);
            Assert.Equal(2, Convert.ToInt32(Sql("SELECT COUNT(*) FROM CONTAS_RECEBER WHERE COD_AP = @a", "@a", ap)));
        }

        [Fact]
        public void FeeGoesOnTheCedenteOfTheApartmentsTitles()
        {
            // This first call creates the cedente named with the bare marker.
            Titulo(Apartamento("1"), venc, 100m, "123450001");
            int cedente = Insere("INSERT INTO CEDENTES (NOME_CEDENTE, CNPJ_CEDENTE, COD_BANCO, AGENCIA, CONTA, DV, CARTEIRA, ESPECIE) VALUES (@n, '11444777000161', 104, '4321', '654321', '1', 'SR', 'DM')", "@n", marca + "2");
            int ap = Apartamento("2");
            // A paid title ties the second apartment to the second cedente only.
            Sql("INSERT INTO CONTAS_RECEBER (COD_AP, COD_CEDENTE, COMPETENCIA, VENCIMENTO, VALOR, NOSSO_NUMERO, PAGO) VALUES (@a, @c, @m, @v, 80, '123450002', 1)",
                "@a", ap, "@c", cedente, "@m", competencia, "@v", venc);
            var b = Entra(null);
            Boletos(b);
            b.Post(new Dictionary<string, string> { { P + "chkTaxa", "on" } }, target: P + "chkTaxa");
            b.Post(new Dictionary<string, string> { { P + "txtValor", "30,00" }, { P + "txtObs", marca } });
            Assert.StartsWith("BolCaixa.aspx", Gera(b, ap, competencia, venc.ToString("dd/MM/yyyy")));
            // The fee title is found by its reason, which was set to the marker, and must carry
            // the second apartment's cedente.
            Assert.Equal(cedente, Convert.ToInt32(Sql("SELECT COD_CEDENTE FROM CONTAS_RECEBER WHERE COD_AP = @a AND OBSERVACAO = @o", "@a", ap, "@o", marca)));
        }

        // One CNAB240 line: bank 104, record type and segment, then (1-based position, text) pairs.
        static string Linha(char tipo, char segmento, params object[] campos)
        {
            // Example: Linha('3', 'T', 16, "06") starts "10400013", puts T at position 14 and "06"
            // at positions 16 and 17, and fills the rest of the 240 characters with spaces. Any
            // other record type gets "0000" after 104.
            var l = ("104" + (tipo == '3' ? "0001" : "0000") + tipo).PadRight(240).ToCharArray();
            l[13] = segmento;
            for (int i = 0; i < campos.Length; i += 2)
                ((string)campos[i + 1]).CopyTo(0, l, (int)campos[i] - 1, ((string)campos[i + 1]).Length);
            return new string(l);
        }

        static byte[] Retorno(params string[] nossosNumeros)
        {
            // The file's header line, carrying "2" at position 143.
            var linhas = new List<string> { Linha('0', ' ', 143, "2") };
            foreach (var nn in nossosNumeros)
            {
                // Each number gets a T and a U segment line. The U value 000000000009990 at
                // position 78 is expected on the page as 99,90, two implied decimals.
                linhas.Add(Linha('3', 'T', 16, "06", 40, nn, 74, "10082091", 82, "000000000010000"));
                linhas.Add(Linha('3', 'U', 16, "06", 78, "000000000009990", 146, "09082091"));
            }
            linhas.Add(Linha('9', ' '));
            // Every line, the last one too, ends with CRLF.
            return Encoding.ASCII.GetBytes(string.Join("\r\n", linhas) + "\r\n");
        }

        [Fact]
        public void ReturnFileSettlesTheTitlesItPays()
        {
            int usuario = Usuario("R");
            Menu("~/Trans_Bancaria/RetornoRemessa.aspx", null, usuario);
            // Same printed form as a stored title's nosso número: 24 plus a 9-digit number padded
            // to 15. It is stored in full, so the return line matches it.
            string conhecido = "24" + new Random().Next(100000000, 999999999).ToString().PadLeft(15, '0');
            // Prefix 29 and a value taken from the clock, never inserted, so the page must report
            // it as not found.
            string desconhecido = "29" + (DateTime.Now.Ticks % 1000000000000000L).ToString().PadLeft(15, '0');
            Titulo(Apartamento("1"), venc, 100m, conhecido);

            var b = Entra("R");
            b.Menu("Condominio", "Retorno bancário");
            // Concluding with no file uploaded only shows an alert.
            b.Post(new Dictionary<string, string>(), button: P + "btnConcluido");
            Assert.Contains("alert('Nenhum arquivo enviado!')", b.Html);
            b.Upload(P + "UpFile", "retorno.ret", Retorno(conhecido, desconhecido));
            b.Post(new Dictionary<string, string>(), button: P + "btnConcluido");

            // Keeps table rows that start with a td, replaces each run of tags and the whitespace
            // around them with one |, and trims the ends, which gives cells such as
            // "number|…|99,90|status".
            var linhas = Regex.Matches(b.Html, "<tr>\\s*<td>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(m => Regex.Replace(m.Value, "(\\s*<[^>]*>\\s*)+", "|").Trim('|')).ToArray();
            Assert.Contains(conhecido + "|10/08/2091|09/08/2091|99,90|Título Baixado", linhas);
            Assert.Contains(desconhecido + "|10/08/2091|09/08/2091|99,90|Título Não Encontrado", linhas);
            // The known title must now be settled in the database.
            Assert.True(Convert.ToBoolean(Sql("SELECT PAGO FROM CONTAS_RECEBER WHERE NOSSO_NUMERO = @nn", "@nn", conhecido)));
        }

        [Fact]
        public void UserTheMenuItemDoesNotOpenToIsSentToDefault()
        {
            int usuario = Usuario("N");
            // The user is the only exclusive user but gets no grant row, so neither page opens to
            // them.
            Menu("~/GeraBoleto.aspx", usuario.ToString());
            var b = Entra("N");

            b.Get("GeraBoleto.aspx");
            Assert.EndsWith("/Default.aspx", b.Address.AbsolutePath);
            b.Get("Trans_Bancaria/RetornoRemessa.aspx");
            Assert.EndsWith("/Default.aspx", b.Address.AbsolutePath);

            // Signed in still, but the session timed out: the first page of the new one is Home.aspx.
            b.PerdeSessao();
            // The first request of the new session goes to Home.aspx, so a second request is made
            // to test the redirect.
            b.Get("Trans_Bancaria/RetornoRemessa.aspx");
            b.Get("Trans_Bancaria/RetornoRemessa.aspx");
            Assert.EndsWith("/Default.aspx", b.Address.AbsolutePath);
        }
    }
}
