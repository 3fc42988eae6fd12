/*
 * Drives the roster, search popup, items list, master form and public sign-up pages through
 * Browser, then asserts on the returned HTML and on database rows. Every row a test creates
 * carries the per-instance marker marca. Tests that add lookup rows or change ZCAMPOS undo that in
 * a finally block. Valor and Linha read values out of the HTML. Postbacks either name the clicked
 * button, or set __EVENTARGUMENT with a target to reproduce grid commands such as Select$n.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>Public sign-up (CadPublic), duty roster (Escala), the search popup, the items list and the master form.</summary>
    public class SignUpRosterAndFormTests
    {
        /// <summary>
        /// Naming-container prefix of the ucItem user control inside MainContent, used for posted
        /// field names and button names.
        /// </summary>
        const string Uc = "ctl00$MainContent$ucItem$";
        readonly string marca = "PG" + Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Each call logs in a fresh session as ADMIN before the first GET.
        /// </summary>
        static Browser Admin(string pagina)
        {
            var b = new Browser();
            b.Login("ADMIN", "admin");
            b.Get(pagina);
            return b;
        }

        static string Valor(string html, string id)
        {
            // The two alternatives cover value written before or after id. Only one group matches
            // and the other stays empty, so concatenating them gives the value. For example,
            // id="x" value="7" yields "7". Returns null when neither alternative matches.
            return Regex.Match(html, "id=\"" + id + "\"[^>]*value=\"([^\"]*)\"|value=\"([^\"]*)\"[^>]*id=\"" + id + "\"") is Match m && m.Success
                ? m.Groups[1].Value + m.Groups[2].Value : null;
        }

        // The cells (attributes, text) of the grid row whose first cell is primeira.
        static List<Tuple<string, string>> Linha(string html, string primeira)
        {
            // The first cell must equal primeira exactly. The lazy match stops at the row's own
            // </tr>, and a missing row fails with a message naming it.
            var tr = Regex.Match(html, "<tr[^>]*>\\s*<td>" + primeira + "</td>(.*?)</tr>", RegexOptions.Singleline);
            Assert.True(tr.Success, "row " + primeira);
            // Returns the cells after the first, each as (attribute text, inner HTML). Attributes
            // carry the background colours; inner HTML carries the booking text.
            return Regex.Matches(tr.Groups[1].Value, "<td([^>]*)>(.*?)</td>", RegexOptions.Singleline).Cast<Match>()
                .Select(c => Tuple.Create(c.Groups[1].Value, c.Groups[2].Value)).ToList();
        }

        [Fact]
        public void RosterShowsBookingsByShiftAndDayWithSundaysAndHolidays()
        {
            int turno = Insere("INSERT INTO TURNO_TRABALHO (DESCRICAO) VALUES (@d)", "@d", marca);
            int func = Insere("INSERT INTO TB_FUNCIONARIOS (NOME, APELIDO) VALUES (@n, 'Zeca')", "@n", marca);
            int setor = Insere("INSERT INTO TB_SETORES (DESCRICAO) VALUES ('Corte')");
            // 04/03/2091 is a Sunday; 06/03 is a holiday (day and month)
            Sql("INSERT INTO TB_AGENDAMENTOS (DATA, TURNO, FUNCIONARIO, SETOR) VALUES ('02/03/91', @t, @f, @s)", "@t", turno, "@f", func, "@s", setor);
            Sql("INSERT INTO ZFERIADOS (DIA, MES, DESCRICAO) VALUES (6, 3, @d)", "@d", marca);
            try
            {
                var b = Admin("Default.aspx?item=Escala");
                // The default range runs from today to today + 30 inclusive, which gives 31 day
                // cells in the test's row.
                Assert.Equal(DateTime.Today.ToString("dd/MM/yyyy"), Valor(b.Html, "ctl00_MainContent_ucItem_txt_data_ini"));
                Assert.Equal(DateTime.Today.AddDays(30).ToString("dd/MM/yyyy"), Valor(b.Html, "ctl00_MainContent_ucItem_txt_data_fim"));
                Assert.Equal(31, Linha(b.Html, marca).Count);

                // Narrow the range to seven days, 01/03/2091 to 07/03/2091.
                b.Post(new Dictionary<string, string> { { Uc + "txt_data_ini", "01/03/2091" }, { Uc + "txt_data_fim", "07/03/2091" } }, button: Uc + "btnAtualizar");

                // Column headers use two-digit years.
                Assert.Contains("<th scope=\"col\">01/03/91</th>", b.Html);
                var dias = Linha(b.Html, marca);
                // Index 0 is 01/03, so 02/03 is index 1, 04/03 is index 3 and 06/03 is index 5. A
                // booking shows as the APELIDO with the sector in parentheses; an empty day shows
                // &nbsp;.
                Assert.Equal(7, dias.Count);
                Assert.Equal("Zeca(Corte)", dias[1].Item2);
                Assert.Equal("&nbsp;", dias[0].Item2);
                Assert.Contains("#4FB9FF", dias[3].Item1);
                Assert.Contains("#F5E482", dias[5].Item1);
                // 03/03 is neither Sunday nor holiday, so its cell has no background.
                Assert.DoesNotContain("background", dias[2].Item1);

                // an end before the start, or a day that does not exist, draws no roster (and no error)
                foreach (var datas in new[] { new[] { "07/03/2091", "01/03/2091" }, new[] { "31/02/2091", "07/03/2091" } })
                {
                    // Each bad range must keep the page on Default.aspx and draw no row for the
                    // shift.
                    b.Post(new Dictionary<string, string> { { Uc + "txt_data_ini", datas[0] }, { Uc + "txt_data_fim", datas[1] } }, button: Uc + "btnAtualizar");
                    Assert.EndsWith("/Default.aspx", b.Address.AbsolutePath);
                    Assert.DoesNotContain("<td>" + marca + "</td>", b.Html);
                }
            }
            finally
            {
                // Bookings are deleted before the shift, employee and sector they reference.
                Sql("DELETE FROM TB_AGENDAMENTOS WHERE TURNO = @t", "@t", turno);
                Sql("DELETE FROM TURNO_TRABALHO WHERE COD = @t; DELETE FROM TB_FUNCIONARIOS WHERE COD = @f; DELETE FROM TB_SETORES WHERE COD = @s", "@t", turno, "@f", func, "@s", setor);
                Sql("DELETE FROM ZFERIADOS WHERE DESCRICAO = @d", "@d", marca);
            }
        }

        [Fact]
        public void SearchPopupBuildsItsFieldsForTheTableOfTheLink()
        {
            // TABELA and TITULO come from the query string. Search fields are named txtP + table
            // name + column name.
            var b = Admin("Default.aspx?item=Pesquisa&TABELA=CLIENTES_BARBEARIA&TITULO=" + marca);
            Assert.Contains(">" + marca + "</span>", b.Html);
            Assert.Contains("name=\"" + Uc + "txtPCLIENTES_BARBEARIANOME\"", b.Html);
            // the record view (Detalhes) holds the table's form
            Assert.Matches("name=\"ctl00\\$MainContent\\$ucItem\\$\\w+\\$txtCLIENTES_BARBEARIANOME\"", b.Html);
            Assert.DoesNotContain("alert(", b.Html);

            // TABELA comes again from the link on each postback: search, then view the record found
            Sql("INSERT INTO CLIENTES_BARBEARIA (NOME, TELEFONE) VALUES (@n, '555')", "@n", marca);
            // The NOME search must find exactly the one row just inserted, shown with one
            // Visualizar link.
            b.Post(new Dictionary<string, string> { { Uc + "txtPCLIENTES_BARBEARIANOME", marca } }, button: Uc + "btnPesquisa");
            Assert.Single(Regex.Matches(b.Html, ">Visualizar</a>"));
            // Select$0 on gvDados opens that row in the record view, where TELEFONE 555 is
            // expected.
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$0" } }, target: Uc + "gvDados");
            Assert.Matches("value=\"555\"[^>]*name=\"ctl00\\$MainContent\\$ucItem\\$\\w+\\$txtCLIENTES_BARBEARIATELEFONE\"", b.Html);
        }

        [Fact]
        public void ItemsListAndSelectingARowFillsTheForm()
        {
            Insere("INSERT INTO ITENS_ORCAMENTO (DESCRICAO, QUANTIDADE) VALUES (@d, 7)", "@d", marca);
            var b = Admin("Default.aspx?item=CadastroItens");
            Assert.Contains("name=\"" + Uc + "txtDESCRICAO\"", b.Html);
            // Only rows that start with a Selecionar link count. Their position i is posted as
            // Select$i, so it must match the grid's row index.
            var linhas = Regex.Matches(b.Html, "<tr[^>]*>\\s*<td><a[^>]*>Selecionar</a></td>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>().ToList();
            int i = linhas.FindIndex(l => l.Value.Contains(marca));
            Assert.True(i >= 0);

            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$" + i } }, target: Uc + "gvDados");

            Assert.Equal(marca, Valor(b.Html, "ctl00_MainContent_ucItem_txtDESCRICAO"));
            Assert.Equal("7", Valor(b.Html, "ctl00_MainContent_ucItem_txtQUANTIDADE"));
        }

        [Fact]
        public void ItemsAndMasterFormsShowLabelRadioAndCheckBoxFields()
        {
            // Sets TIPO_CAMPO of one ITENS_ORCAMENTO field in ZCAMPOS. The finally block sets both
            // fields back to 1 even when an assertion fails.
            const string tipo = "UPDATE ZCAMPOS SET TIPO_CAMPO = @k WHERE NOME_CAMPO = @n AND COD_TABELA = (SELECT COD FROM ZTABELAS WHERE NOME = 'ITENS_ORCAMENTO')";
            // Row b has QUANTIDADE 2 and VALOR 7. Row a has NULL and 5, so it should show no
            // selection.
            Insere("INSERT INTO ITENS_ORCAMENTO (DESCRICAO, QUANTIDADE, VALOR) VALUES (@d, 2, 7)", "@d", marca + "b");
            Insere("INSERT INTO ITENS_ORCAMENTO (DESCRICAO, QUANTIDADE, VALOR) VALUES (@d, NULL, 5)", "@d", marca + "a");
            try
            {
                // VALOR shown as a label; QUANTIDADE as the radio list of person kinds, of sexes (horizontal), then as a check box
                Sql(tipo, "@k", 0, "@n", "VALOR");
                // The form is reopened for each TIPO_CAMPO value, so every value is rendered
                // freshly.
                foreach (int quantidade in new[] { 8, 9, 3 })
                {
                    Sql(tipo, "@k", quantidade, "@n", "QUANTIDADE");
                    var b = Admin("Default.aspx?item=CadastroItens");
                    // With 3 only row a is selected and checked.
                    foreach (string linha in quantidade == 3 ? new[] { "a" } : new[] { "b", "a" })
                    {
                        var linhas = Regex.Matches(b.Html, "<tr[^>]*>\\s*<td><a[^>]*>Selecionar</a></td>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>().ToList();
                        b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$" + linhas.FindIndex(l => l.Value.Contains(marca + linha)) } }, target: Uc + "gvDados");
                        Assert.Equal(marca + linha, Valor(b.Html, "ctl00_MainContent_ucItem_txtDESCRICAO"));
                        // VALOR renders as the etqVALOR label, with 7 for row b and 5 for row a.
                        Assert.Matches("id=\"ctl00_MainContent_ucItem_etqVALOR\"[^>]*>" + (linha == "b" ? "7" : "5"), b.Html);
                        // The field is read as chk when the value is 3, otherwise as rbl.
                        // TryGetValue leaves marcado null when the field is absent, which row a
                        // expects.
                        b.Form().TryGetValue(Uc + (quantidade == 3 ? "chk" : "rbl") + "QUANTIDADE", out string marcado);
                        Assert.Equal(linha == "b" ? "2" : null, marcado);
                    }
                }
                // The master form must render VALOR as a label too.
                Assert.Contains("id=\"ctl00_MainContent_ucItem_etqVALOR\"", Admin("Default.aspx?item=MestreDetalhe&TabelaMestre=ITENS_ORCAMENTO").Html);
            }
            finally
            {
                Sql(tipo, "@k", 1, "@n", "VALOR");
                Sql(tipo, "@k", 1, "@n", "QUANTIDADE");
            }
        }

        [Fact]
        public void MasterFormIsBuiltForTabelaMestre()
        {
            // TabelaMestre chooses the table whose form is built, and TituloMestre becomes the
            // heading.
            var b = Admin("Default.aspx?item=MestreDetalhe&TabelaMestre=ITENS_ORCAMENTO&TituloMestre=" + marca);
            Assert.Contains(">" + marca + "</span>", b.Html);
            Assert.Contains("name=\"" + Uc + "txtDESCRICAO\"", b.Html);
            Assert.Contains("name=\"" + Uc + "txtQUANTIDADE\"", b.Html);
            // the form built on the first request is kept in session and shown again on a postback
            b.Post(new Dictionary<string, string>(), button: Uc + "btnNovo");
            Assert.Contains("name=\"" + Uc + "txtQUANTIDADE\"", b.Html);
        }

        static Browser CadPublic()
        {
            var b = new Browser();
            // The first request of a session is sent to Home.aspx (Global.Session_Start).
            if (!b.Get("CadPublic.aspx").Contains("btnSalvar")) b.Get("CadPublic.aspx");
            return b;
        }

        [Fact]
        public void SignUpWithoutLoginStoresTheClient()
        {
            var b = CadPublic();
            // The page is reached without logging in.
            Assert.EndsWith("/CadPublic.aspx", b.Address.AbsolutePath);
            b.Post(new Dictionary<string, string>
            {
                { "ctl00$MainContent$txtCLIENTES_BARBEARIANOME", marca },
                { "ctl00$MainContent$txtCLIENTES_BARBEARIATELEFONE", "81 99999-0000" }
            }, button: "ctl00$MainContent$btnSalvar");

            Assert.Contains("Informação salva com sucesso!", b.Html);
            // The stored TELEFONE must equal the posted text exactly.
            Assert.Equal("81 99999-0000", Sql("SELECT TELEFONE FROM CLIENTES_BARBEARIA WHERE NOME = @n", "@n", marca));
        }

        [Fact]
        public void SignUpWithoutTheRequiredNameIsRefused()
        {
            var b = CadPublic();
            b.Post(new Dictionary<string, string>
            {
                { "ctl00$MainContent$txtCLIENTES_BARBEARIANOME", "" },
                { "ctl00$MainContent$txtCLIENTES_BARBEARIAEMAIL", marca }
            }, button: "ctl00$MainContent$btnSalvar");
            // With an empty NOME, the required marker appears, no success message is shown, and no
            // row with EMAIL equal to marca is stored.
            Assert.Contains("*OBRIGATÓRIO</span>", b.Html);
            Assert.DoesNotContain("Informação salva com sucesso!", b.Html);
            Assert.Null(Sql("SELECT COD FROM CLIENTES_BARBEARIA WHERE EMAIL = @e", "@e", marca));
        }
    }
}
