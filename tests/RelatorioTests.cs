/*
 * Runs the report pages end to end through a logged-in Browser and checks what they render. Each
 * test writes report definitions tagged with the instance marker m: RDLC reports through Rdlc, or
 * HTML reports through Html with their view parameters. It then opens a report page, posts values
 * by naming the clicked button or a postback target, and inspects the result. Relatorio cuts the
 * rv-table out of the page, so row assertions never match popup markup. xUnit builds a new
 * instance per test and calls Dispose after it, so m is unique per test and every row tagged with
 * it is removed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>Report pages: RDLC reports with their parameter popup, HTML template and slip reports, the report menu.</summary>
    public class RelatorioTests : IDisposable
    {
        /// <summary>
        /// Naming-container prefix of the controls inside MainContent. It is put before posted
        /// field names such as F + m + "Nome" and before the name attributes the tests look for.
        /// </summary>
        const string F = "ctl00$MainContent$";
        // The startup script that opens the parameter popup (the cancel handler before it names it too).
        const string Popup = "});Act.show('ctl00_MainContent_mpeParametros')";
        /// <summary>
        /// "RL" plus ten hex digits of a new GUID. Every apartment, report and parameter row of
        /// this test carries it, either exactly or as a prefix such as m + "A" or m + " O'Brien",
        /// so Dispose and Filtro can find them.
        /// </summary>
        readonly string m = "RL" + Guid.NewGuid().ToString("N").Substring(0, 10);

        // The rows of this test go: other screens list the apartments, the menu lists the reports.
        public void Dispose()
        {
            // Parameter rows are deleted before the report row because their subquery finds the
            // report by DESCRICAO. Deleting the report first would leave nothing for the subquery
            // to match.
            Sql("DELETE FROM ZRELATORIO_RPT_PARAMETRO WHERE RELATORIO IN (SELECT COD FROM ZRELATORIO_RPT WHERE DESCRICAO = @m)", "@m", m);
            Sql("DELETE FROM ZRELATORIO_RPT WHERE DESCRICAO = @m", "@m", m);
            // Same order as above: ZVISAO_PARAMETRO rows are found through VIEW_BD of the HTML
            // report, so they go before that report.
            Sql("DELETE FROM ZVISAO_PARAMETRO WHERE VISAO IN (SELECT VIEW_BD FROM ZRELATORIO_HTML WHERE NOME = @m)", "@m", m);
            Sql("DELETE FROM ZRELATORIO_HTML WHERE NOME LIKE @m", "@m", m + "%");
            // LIKE with the m prefix catches every suffix used by the tests: "A", "B", " O'Brien"
            // and " Aviso".
            Sql("DELETE FROM APARTAMENTOS WHERE DESCRICAO LIKE @m", "@m", m + "%");
        }

        /// <summary>
        /// A new Browser per call, so each page visit starts its own session. Login comes before
        /// Get so that the report page is reached as ADMIN.
        /// </summary>
        static Browser Admin(string path)
        {
            var b = new Browser();
            b.Login("ADMIN", "admin");
            b.Get(path);
            return b;
        }

        // Two apartments of this test, m+"A" and m+"B"; relation lists filter on them.
        int[] Apartamentos()
        {
            // Codes come back in insertion order: ap[0] is m + "A" and ap[1] is m + "B". The
            // assertions rely on that index.
            return new[]
            {
                Insere("INSERT INTO APARTAMENTOS (DESCRICAO) VALUES (@d)", "@d", m + "A"),
                Insere("INSERT INTO APARTAMENTOS (DESCRICAO) VALUES (@d)", "@d", m + "B")
            };
        }

        /// <summary>
        /// Serves two purposes. It is the WHERE clause of report SQL, and it is stored as
        /// FILTRO_RELACAO of every parameter, so combos and check lists only offer this test's
        /// apartments.
        /// </summary>
        string Filtro { get { return "DESCRICAO LIKE '" + m + "%'"; } }

        // An RDLC report named m over Arquivos/tabelas.rdlc (columns COD and NOME); each parameter is
        // { NOMEPARAMETRO, PARAMETRO, TIPOTELA[, MASCARA] }, related to the apartments of this test.
        int Rdlc(string sql, params object[][] parametros)
        {
            // VISAOBD holds SQL with bracketed placeholders such as [N]. The tests expect each one
            // to be replaced by the value typed for the parameter whose PARAMETRO it is.
            int cod = Insere("INSERT INTO ZRELATORIO_RPT (DESCRICAO, ARQUIVORPT, VISAOBD) VALUES (@d, 'tabelas.rdlc', @s)", "@d", m, "@s", sql);
            // Every parameter gets TAMANHO 100, the same TABELA_REL and CAMPO_REL, and Filtro.
            // MASCARA is 0 unless a fourth element is given; the CPF parameter passes 1 and the
            // test then expects an Act.mask call for its field.
            foreach (var p in parametros)
                Sql("INSERT INTO ZRELATORIO_RPT_PARAMETRO (RELATORIO, NOMEPARAMETRO, PARAMETRO, TIPOTELA, MASCARA, TAMANHO, TABELA_REL, CAMPO_REL, FILTRO_RELACAO) " +
                    "VALUES (@r, @n, @p, @t, @m, 100, 14, 1000, @f)",
                    "@r", cod, "@n", p[0], "@p", p[1], "@t", p[2], "@m", p.Length > 3 ? p[3] : 0, "@f", Filtro);
            return cod;
        }

        // An HTML report named m over the view or procedure nomeView; parameters { PARAMETRO, NOME_TELA, TIPOEB, OBRIGATORIO[, VALORES] }.
        int Html(string html, string nomeView, int tipoRel, params object[][] parametros)
        {
            // With no parameters VIEW_BD is 0, so the report has no ZVISAO_PARAMETRO rows.
            // Otherwise a random number from 100000 upward links the parameter rows to the report.
            int visao = parametros.Length == 0 ? 0 : new Random().Next(100000, int.MaxValue);
            // When a fifth element VALORES is given, TABELA_REL is 0 and the options come from
            // VALORES. For example, "1=UM;2=DOIS" is expected to render option value 2 with text
            // DOIS. Otherwise TABELA_REL is 14 and VALORES is null.
            foreach (var p in parametros)
                Sql("INSERT INTO ZVISAO_PARAMETRO (VISAO, PARAMETRO, NOME_TELA, TIPOEB, TAMANHO, OBRIGATORIO, TABELA_REL, CAMPO_REL, FILTRO_RELACAO, VALORES) " +
                    "VALUES (@v, @p, @n, @t, 100, @o, @tr, 1000, @f, @vl)",
                    "@v", visao, "@p", p[0], "@n", p[1], "@t", p[2], "@o", p[3], "@tr", p.Length > 4 ? 0 : 14, "@f", Filtro, "@vl", p.Length > 4 ? p[4] : null);
            // TIPO_REL 0 is used by the template tests. The slip test passes 1 with an empty HTML.
            return Insere("INSERT INTO ZRELATORIO_HTML (NOME, HTML, VIEW_BD, NOME_VIEW, TIPO_REL) VALUES (@n, @h, @v, @nv, @t)",
                "@n", m, "@h", html, "@v", visao, "@nv", nomeView, "@t", tipoRel);
        }

        static string Relatorio(string html)
        {
            // Singleline lets .*? cross line breaks, and the lazy match stops at the first
            // </table>. With no table the result is "", so Contains assertions fail and
            // DoesNotContain assertions pass.
            var r = Regex.Match(html, "<table class=\"rv-table\".*?</table>", RegexOptions.Singleline);
            return r.Success ? r.Value : "";
        }

        /// <summary>
        /// A report without parameter rows must render its rows on the first GET without the popup
        /// script.
        /// </summary>
        [Fact]
        public void RdlcReportWithoutParametersShowsItsRowsAtOnce()
        {
            int[] ap = Apartamentos();
            int cod = Rdlc("SELECT COD, DESCRICAO AS NOME FROM APARTAMENTOS WHERE " + Filtro);

            // The menu's link is the lowercase relatorio.aspx.
            var b = Admin("relatorio.aspx?rpt=" + cod);

            string rel = Relatorio(b.Html);
            Assert.Contains("<td>" + ap[0] + "</td><td>" + m + "A</td>", rel);
            Assert.Contains("<td>" + ap[1] + "</td><td>" + m + "B</td>", rel);
            Assert.DoesNotContain(Popup, b.Html);
        }

        [Fact]
        public void RdlcReportAsksItsParametersAndConfirmarShowsTheMatchingRows()
        {
            int[] ap = Apartamentos();
            // Every placeholder is concatenated into NOME, so the single row selected by [A] shows
            // each substituted value in parameter order, separated by '|'.
            int cod = Rdlc("SELECT COD, CONCAT(DESCRICAO, '|[N]|[C]|[L]|[S]|[T]|[P]|[D]') AS NOME FROM APARTAMENTOS WHERE COD = [A]",
                new object[] { "Nome", "[N]", 2 }, new object[] { "CPF", "[C]", 2, 1 }, new object[] { "Apto", "[A]", 4 },
                new object[] { "Lista", "[L]", 5 }, new object[] { "SN", "[S]", 6 }, new object[] { "TP", "[T]", 7 },
                new object[] { "Per", "[P]", 9 }, new object[] { "Dt", "[D]", 10 });
            var b = Admin("relatorio.aspx?rpt=" + cod);
            Assert.Contains(Popup, b.Html);
            Assert.Contains("Act.mask('ctl00_MainContent_" + m + "CPF'", b.Html);
            // Fields are named F + m + NOMEPARAMETRO. The list has items suffixed "$1", and the
            // Per parameter has a second field named F + "txtPF" + m + "Per" with no m after F.
            foreach (var campo in new[] { "Nome", "CPF", "Apto", "Lista$1", "SN", "TP", "Per", "txtPF" + m + "Per", "Dt" })
                Assert.Contains("name=\"" + F + (campo.StartsWith("txtPF") ? "" : m) + campo + "\"", b.Html);
            // Apto and the list item both carry ap[1], so the WHERE clause selects apartment B.
            // Only the first Per field is posted, and 01/02/2031 is what the row is expected to
            // show for [P].
            var valores = new Dictionary<string, string>
            {
                { F + m + "Nome", "Ana" }, { F + m + "CPF", "123.456.789-09" }, { F + m + "Apto", ap[1].ToString() }, { F + m + "Lista$1", ap[1].ToString() },
                { F + m + "SN", "0" }, { F + m + "TP", "2" }, { F + m + "Per", "01/02/2031" }, { F + m + "Dt", "03/04/2031" }
            };

            // Expected trace: mB|Ana|123.456.789-09|ap[1]|0|2|01/02/2031|03/04/2031, one value for
            // each of [N] [C] [L] [S] [T] [P] [D].
            b.Post(valores, button: F + "btnConfirmar");
            Assert.Contains("<td>" + ap[1] + "</td><td>" + m + "B|Ana|123.456.789-09|" + ap[1] + "|0|2|01/02/2031|03/04/2031</td>", Relatorio(b.Html));
        }

        [Fact]
        public void RelatoriosPageRunsTheReportAndItsTestButtonListsZtabelas()
        {
            int[] ap = Apartamentos();
            int cod = Rdlc("SELECT COD, DESCRICAO AS NOME FROM APARTAMENTOS WHERE DESCRICAO = '[N]'", new object[] { "Nome", "[N]", 2 });
            // The second report page takes an uppercase RPT parameter and also opens with the
            // popup.
            var b = Admin("Relatorios/Relatorio.aspx?RPT=" + cod);
            Assert.Contains(Popup, b.Html);

            // The quoted placeholder becomes DESCRICAO = 'mA', so only apartment A is listed.
            b.Post(new Dictionary<string, string> { { F + m + "Nome", m + "A" } }, button: F + "btnConfirmar");
            Assert.Contains("<td>" + ap[0] + "</td><td>" + m + "A</td>", Relatorio(b.Html));
            Assert.DoesNotContain(m + "B", Relatorio(b.Html));

            // Button1 is posted with no fields. The report then lists ZTABELAS, whose row with COD
            // 1 is named ZTABELAS.
            b.Post(new Dictionary<string, string>(), button: F + "Button1");
            Assert.Contains("<td>1</td><td>ZTABELAS</td>", Relatorio(b.Html));
            // One <tr> is the header, so the number of <tr> minus one must equal the number of
            // ZTABELAS rows. For example, 40 rows means 41 <tr>.
            Assert.Equal(Convert.ToInt32(Sql("SELECT COUNT(*) FROM ZTABELAS")), Regex.Matches(Relatorio(b.Html), "<tr>").Count - 1);
        }

        [Fact]
        public void RdlcParameterOutsideQuotesIsMatchedAsTheTypedValueOnBothReportPages()
        {
            // The description holds an apostrophe, and in the report SQL the [N] placeholder is
            // not quoted.
            int ap = Insere("INSERT INTO APARTAMENTOS (DESCRICAO) VALUES (@d)", "@d", m + " O'Brien");
            int cod = Rdlc("SELECT COD, DESCRICAO AS NOME FROM APARTAMENTOS WHERE DESCRICAO = [N]", new object[] { "Nome", "[N]", 2 });
            // Both report pages are checked against the same report code, and each gets its own
            // Browser session.
            foreach (var pagina in new[] { "relatorio.aspx?rpt=", "Relatorios/Relatorio.aspx?RPT=" })
            {
                var b = Admin(pagina + cod);
                b.Post(new Dictionary<string, string> { { F + m + "Nome", m + " O'Brien" } }, button: F + "btnConfirmar");
                // The row is expected to appear with its exact description, apostrophe included.
                Assert.Contains("<td>" + ap + "</td><td>" + m + " O'Brien</td>", Relatorio(b.Html));
            }
        }

        [Fact]
        public void ReportPagesOpenedWithAnUnknownReportCodeShowNoReport()
        {
            var b = Admin("relatorio.aspx?rpt=" + int.MaxValue);
            Assert.EndsWith("/relatorio.aspx", b.Address.AbsolutePath);
            Assert.Equal("", Relatorio(b.Html));
            // The HTML report page answers an unknown code with its no-data message instead.
            b.Get("RelatorioTela.aspx?rpt=" + int.MaxValue + "&t=1");
            Assert.Contains("NÃO FORAM ENCONTRADOS DADOS", b.Html);
        }

        [Fact]
        public void HtmlReportWithARequiredCheckListRunsOnlyWithAnItemChecked()
        {
            int[] ap = Apartamentos();
            // The procedure echoes its single argument, so the template shows which value reached
            // it.
            Sql("CREATE PROCEDURE P_" + m + " @f NVARCHAR(100) AS SELECT CONCAT('Marcado ', @f) AS V");
            // TIPOEB 5 with OBRIGATORIO 1. Its check list items are named F + "P" + PARAMETRO +
            // "$index", here Pf$1 for the second apartment.
            int cod = Html("<p>{V}</p>", "P_" + m, 0, new object[] { "f", "Lista", 5, 1 });
            var b = Admin("RelatorioTela.aspx?rpt=" + cod + "&t=1");
            Assert.Contains("name=\"" + F + "Pf$1\"", b.Html);

            // With nothing checked, the required list blocks generation and the template never
            // appears.
            b.Post(new Dictionary<string, string>(), button: F + "btnGerar");
            Assert.DoesNotContain("<p>Marcado", b.Html);
            // Checking item 1 sends ap[1], which renders "Marcado " followed by that apartment
            // code.
            b.Post(new Dictionary<string, string> { { F + "Pf$1", ap[1].ToString() } }, button: F + "btnGerar");
            Assert.Contains("<p>Marcado " + ap[1] + "</p>", b.Html);
        }

        [Fact]
        public void HtmlReportAsksEachKindOfParameterAndFillsItsTemplate()
        {
            int[] ap = Apartamentos();
            string proc = "P_" + m;
            // Nine arguments are joined with '|', so one output string shows every parameter's
            // value in declaration order.
            Sql("CREATE PROCEDURE " + proc + " @a NVARCHAR(100), @b NVARCHAR(100), @c NVARCHAR(100), @d NVARCHAR(100), @e NVARCHAR(100), " +
                "@f NVARCHAR(100), @g NVARCHAR(100), @h NVARCHAR(100), @i NVARCHAR(100) AS SELECT CONCAT(@a, '|', @b, '|', @c, '|', @d, '|', @e, '|', @f, '|', @g, '|', @h, '|', @i) AS V");
            int cod = Html("<p>{V}</p>", proc, 0,
                new object[] { "a", "Rotulo", 1, 0 }, new object[] { "b", "Texto", 2, 1 }, new object[] { "c", "Maiusc", 3, 0 },
                new object[] { "d", "Apto", 4, 0 }, new object[] { "e", "Opcao", 4, 0, "1=UM;2=DOIS" }, new object[] { "f", "Lista", 5, 0 },
                new object[] { "g", "SimNao", 6, 0 }, new object[] { "h", "Data", 7, 0 }, new object[] { "i", "DataSD", 8, 0 });
            var b = Admin("RelatorioTela.aspx?rpt=" + cod + "&t=1");
            // The TIPOEB 1 parameter renders as a span holding its NOME_TELA. The expected output
            // begins with "Rotulo", so that text is what reaches @a even though nothing is posted
            // for Pa.
            Assert.Contains("<span id=\"ctl00_MainContent_Pa\" class=\"valor\">Rotulo</span>", b.Html);
            // The apartment combo lists apartment B through Filtro, while Opcao lists the entries
            // of its VALORES string.
            Assert.Contains("<option value=\"" + ap[1] + "\">" + m + "B</option>", b.Html);
            Assert.Contains("<option value=\"2\">DOIS</option>", b.Html);
            foreach (var campo in new[] { "Pb", "Pc", "Pf$1", "Pg", "Ph", "Pi" })
                Assert.Contains("name=\"" + F + campo + "\"", b.Html);
            // Pf$0 checks the first apartment. Pd picks ap[1] and Pe picks option 2.
            var valores = new Dictionary<string, string>
            {
                { F + "Pb", "abc" }, { F + "Pc", "XY" }, { F + "Pd", ap[1].ToString() }, { F + "Pe", "2" }, { F + "Pf$0", ap[0].ToString() },
                { F + "Pg", "1" }, { F + "Ph", "01/02/2031" }, { F + "Pi", "03/04/2031" }
            };

            b.Post(valores, button: F + "btnGerar");
            // Expected trace: Rotulo|abc|XY|ap[1]|2|ap[0]|1|01/02/2031|03/04/2031, wrapped in the
            // lblRel span.
            Assert.Contains("<span id=\"ctl00_MainContent_lblRel\"><p>Rotulo|abc|XY|" + ap[1] + "|2|" + ap[0] + "|1|01/02/2031|03/04/2031</p></span>", b.Html);
            // After generation the TabRelatorio field is expected to hold 1.
            Assert.Contains("name=\"" + F + "TabRelatorio\" value=\"1\"", b.Html);
        }

        [Fact]
        public void HtmlReportWithoutParametersShowsAtOnceWithoutTheParameterTab()
        {
            // A one-row view whose columns fill the {NOME} and {APTO} placeholders of the
            // template.
            Sql("CREATE VIEW V_" + m + " AS SELECT 'Ana Souza' AS NOME, 101 AS APTO");
            int cod = Html("<p>{NOME} mora no {APTO}</p>", "V_" + m, 0);

            var b = Admin("RelatorioTela.aspx?rpt=" + cod + "&t=1");

            Assert.Contains("<span id=\"ctl00_MainContent_lblRel\"><p>Ana Souza mora no 101</p></span>", b.Html);
            // With no parameters the tabParans markup is absent, and the page title is the report
            // name m.
            Assert.DoesNotContain("tabParans", b.Html);
            Assert.Matches("<title>\\s*" + m + "\\s*</title>", b.Html);
        }

        [Fact]
        public void SlipReportShowsOneSlipPerRowOfItsView()
        {
            // A random year from 2100 to 2998 for month 05, so only the two rows inserted here
            // match. The third row uses 06/2031 and stays out.
            string competencia = "05/" + new Random().Next(2100, 2999);
            int ced = Insere("INSERT INTO CEDENTES (NOME_CEDENTE, CNPJ_CEDENTE, COD_BANCO, AGENCIA, CONTA, DV, CARTEIRA, ESPECIE) VALUES (@n, '11.222.333/0001-81', 104, '1234', '123456', '0', 'SR', 'DM')", "@n", m);
            int ap = Insere("INSERT INTO APARTAMENTOS (DESCRICAO, NOME_SACADO, CPF_SACADO, ENDERECO, CIDADE, UF) VALUES (@d, 'Ana Souza', '123.456.789-09', 'Rua A 1', 'Recife', 'PE')", "@d", m);
            // CONTAS_RECEBER and CEDENTES rows are not tagged with m, so the finally block removes
            // them by cedente code. The receivables go first, before the cedente row they point
            // to.
            try
            {
                // Each tuple is (competência, value, last digit of NOSSO_NUMERO).
                foreach (var t in new[] { Tuple.Create(competencia, 150.00m, "1"), Tuple.Create(competencia, 75.50m, "2"), Tuple.Create("06/2031", 99m, "3") })
                    Sql("INSERT INTO CONTAS_RECEBER (COD_AP, COD_CEDENTE, COMPETENCIA, VENCIMENTO, VALOR, NOSSO_NUMERO, OBSERVACAO, PAGO) VALUES (@a, @c, @m, '2031-05-10', @v, @nn, 'Taxa', 0)",
                        "@a", ap, "@c", ced, "@m", t.Item1, "@v", t.Item2, "@nn", "2400000000000000" + t.Item3);
                // The procedure returns the receivable, cedente and sacado columns for the slip.
                // It is filtered by competência and by this test's cedente code, which is
                // concatenated into its text.
                Sql("CREATE PROCEDURE P_" + m + " @comp NVARCHAR(7) AS SELECT CR.COD, CR.COD AS NUM_TITULO, CR.VENCIMENTO, CR.VALOR, CR.NOSSO_NUMERO, CR.OBSERVACAO, " +
                    "C.COD AS COD_CEDENTE, C.COD_BANCO, C.CNPJ_CEDENTE, C.NOME_CEDENTE, C.AGENCIA, C.CONTA, C.DV, C.CARTEIRA, C.ESPECIE, " +
                    "A.NOME_SACADO, A.CPF_SACADO, A.ENDERECO, A.COMPLEMENTO, A.BAIRRO, A.CIDADE, A.CEP, A.UF FROM CONTAS_RECEBER CR " +
                    "INNER JOIN CEDENTES C ON C.COD = CR.COD_CEDENTE INNER JOIN APARTAMENTOS A ON A.COD = CR.COD_AP WHERE CR.COMPETENCIA = @comp AND C.COD = " + ced);
                // TIPO_REL 1 with an empty template and one required text parameter, comp.
                int cod = Html("", "P_" + m, 1, new object[] { "comp", "Competência", 2, 1 });
                var b = Admin("RelatorioTela.aspx?rpt=" + cod + "&t=1");

                b.Post(new Dictionary<string, string> { { F + "Pcomp", competencia } }, button: F + "btnGerar");

                // Two matching rows give two boletoBancario elements. Values are shown with a
                // decimal comma: 150.00m becomes "150,00" and 75.50m becomes "75,50".
                Assert.Equal(2, Regex.Matches(b.Html, "id=\"ctl00_MainContent_boletoBancario").Count);
                Assert.Contains("<span class=\"valorDocumento\">150,00</span>", b.Html);
                Assert.Contains("<span class=\"valorDocumento\">75,50</span>", b.Html);
                Assert.Contains("Ana Souza", b.Html);
            }
            finally
            {
                Sql("DELETE FROM CONTAS_RECEBER WHERE COD_CEDENTE = @c", "@c", ced);
                Sql("DELETE FROM CEDENTES WHERE COD = @c", "@c", ced);
            }
        }

        [Fact]
        public void RdlcReportShowsATitleParameterOnceBesideTwoYesNoParametersOfOneWidth()
        {
            // The Aviso parameter has TIPOTELA 1 and no placeholder in the SQL. Pago and Vencido
            // are two TIPOTELA 6 parameters.
            int cod = Rdlc("SELECT COD, DESCRICAO AS NOME FROM APARTAMENTOS WHERE DESCRICAO = '[N]'", new object[] { "Aviso", "[A]", 1 },
                new object[] { "Nome", "[N]", 2 }, new object[] { "Pago", "[P]", 6 }, new object[] { "Vencido", "[V]", 6 });
            int ap = Insere("INSERT INTO APARTAMENTOS (DESCRICAO) VALUES (@d)", "@d", m + " Aviso");
            foreach (var pagina in new[] { "relatorio.aspx?rpt=", "Relatorios/Relatorio.aspx?RPT=" })
            {
                var b = Admin(pagina + cod);
                Assert.Contains(Popup, b.Html);
                // The Aviso caption must appear exactly once on each page.
                Assert.Single(Regex.Matches(b.Html, ">Aviso</span>").Cast<Match>());
                foreach (var campo in new[] { "Nome", "Pago", "Vencido" })
                    Assert.Contains("name=\"" + F + m + campo + "\"", b.Html);
                b.Post(new Dictionary<string, string> { { F + m + "Nome", m + " Aviso" } }, button: F + "btnConfirmar");
                Assert.Contains("<td>" + ap + "</td><td>" + m + " Aviso</td>", Relatorio(b.Html));
            }
        }

        [Fact]
        public void RdlcLookupParameterPicksARowAndConfirmarShowsItsRows()
        {
            int[] ap = Apartamentos();
            // TIPOTELA 11 renders a lookup control named "lk" + m + "Lk" that contains the grid
            // gvLockup.
            int cod = Rdlc("SELECT COD, DESCRICAO AS NOME FROM APARTAMENTOS WHERE COD = [K]", new object[] { "Lk", "[K]", 11 });
            var b = Admin("relatorio.aspx?rpt=" + cod);

            // The lookup's grid lists the apartments; its Selecionar link on B puts B into the combo.
            string linha = Regex.Match(b.Html, "Select\\$(\\d+)[^<]*</a></td><td>" + ap[1] + "</td>").Groups[1].Value;

            // Setting __EVENTARGUMENT to Select$ with the captured row index, and targeting the
            // grid, reproduces a click on that row's link. Afterwards the combo has ap[1]
            // selected.
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$" + linha } }, target: F + "lk" + m + "Lk$gvLockup");
            Assert.Contains("<option selected=\"selected\" value=\"" + ap[1] + "\">", b.Html);

            // Confirmar posts no fields. The combo's selection is expected to survive the postback
            // and select only apartment B.
            b.Post(new Dictionary<string, string>(), button: F + "btnConfirmar");
            Assert.Contains("<td>" + ap[1] + "</td><td>" + m + "B</td>", Relatorio(b.Html));
            Assert.DoesNotContain(m + "A", Relatorio(b.Html));
        }
    }
}
