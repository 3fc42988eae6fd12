using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>
    /// The master/detail screen (CadastroMestreDetalheA.aspx with Grid.ascx and Detalhes.ascx) through
    /// HTTP, on a screen of its own: a master P with the detail tables I (two field groups) and N.
    /// </summary>
    public class MestreDetalheTests : IClassFixture<MestreDetalheTests.Tela>
    {
        public class Tela
        {
            public readonly string P, I, N;
            public readonly int Cod;

            public Tela()
            {
                // The suffix is the first six hex digits of a new Guid, uppercased, so each run
                // gets tables of its own.
                string s = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
                P = "MDP_" + s; I = "MDI_" + s; N = "MDN_" + s;
                Sql("CREATE TABLE [" + P + "] (COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NULL)");
                Sql("CREATE TABLE [" + I + "] (COD INT IDENTITY(1,1) PRIMARY KEY, PEDIDO INT NULL, DESCRICAO NVARCHAR(100) NULL, OBS NVARCHAR(100) NULL)");
                Sql("CREATE TABLE [" + N + "] (COD INT IDENTITY(1,1) PRIMARY KEY, PEDIDO INT NULL, TEXTO NVARCHAR(100) NULL)");
                int p = Tabela(P), i = Tabela(I), n = Tabela(N);
                // COD is type 1 and not editable in every table. NOME's field code is kept because
                // the detail keys show it as their display column.
                Campo(p, 0, "COD", 1, false, 0);
                int nome = Campo(p, 0, "NOME", 1, true, 0);
                foreach (int d in new[] { i, n })
                {
                    Campo(d, 0, "COD", 1, false, 0);
                    // PEDIDO in both detail tables is a type 2 field related to P, with NOME as
                    // the shown column. ZRELACIONAMENTOS links master and detail through that
                    // column, and the screen renders it as the ddl…PEDIDO select.
                    Campo(d, 0, "PEDIDO", 2, true, p, nome);
                    Insere("INSERT INTO ZRELACIONAMENTOS (TABELA_MESTRE, TABELA_DETALHE, COLUNA) VALUES (@p, @d, 'PEDIDO')", "@p", p, "@d", d);
                }
                Campo(i, 0, "DESCRICAO", 1, true, 0);
                // OBS goes into a second field group, Extra, of table I, so I's form has two
                // groups. Fields with ficha 0 stay on the first group, which is index 0 of
                // tbDetalhes.
                Campo(i, Insere("INSERT INTO ZFICHAS_CAMPOS (COD_TABELA, NOME, ORDEM) VALUES (@t, 'Extra', 1)", "@t", i), "OBS", 1, true, 0);
                Campo(n, 0, "TEXTO", 1, true, 0);
                // Itens and Notas become the detail tabs of P, in that order.
                Insere("INSERT INTO ZFICHAS_TABELAS (COD_TABELA, TAB_RELACAO, NOME, ORDEM) VALUES (@p, @d, 'Itens', 1)", "@p", p, "@d", i);
                Insere("INSERT INTO ZFICHAS_TABELAS (COD_TABELA, TAB_RELACAO, NOME, ORDEM) VALUES (@p, @d, 'Notas', 2)", "@p", p, "@d", n);
                // The screen's name and master title are both "Pedidos " plus the suffix, and
                // OpenShowsTheFormsAndTheQuickSearchFindsANameWithAQuote checks that text.
                Cod = Insere("INSERT INTO ZTELA (NOME, TIPO_TELA, TABELA_MESTRE, TITULO_MESTRE, TITULO_DETALHE, EXIBE_PESQUISA, EXIBE_CADASTRO) " +
                    "VALUES (@n, 2, @p, @n, 'Itens do pedido', 1, 1)", "@n", "Pedidos " + s, "@p", p);
            }

            static int Tabela(string nome)
            {
                return Insere("INSERT INTO ZTABELAS (NOME) VALUES (@n)", "@n", nome);
            }

            /// <summary>
            /// Adds a visible, searchable field at ORDEM 0 whose caption is its own name. Plain
            /// fields pass 0 for both tabelaRel and campoRel.
            /// </summary>
            static int Campo(int tabela, int ficha, string nome, int tipo, bool editavel, int tabelaRel, int campoRel = 0)
            {
                return Insere("INSERT INTO ZCAMPOS (COD_TABELA, COD_FICHA, NOME_CAMPO, NOME_CAPTION, TIPO_CAMPO, VISIVEL, EDITAVEL, PESQUISAVEL, TABELA_REL, CAMPO_REL, ORDEM) " +
                    "VALUES (@t, @f, @n, @n, @k, 1, @e, 1, @r, @c, 0)", "@t", tabela, "@f", ficha, "@n", nome, "@k", tipo, "@e", editavel,
                    "@r", tabelaRel, "@c", campoRel);
            }
        }

        readonly Tela t;
        readonly string uc, grid;

        public MestreDetalheTests(Tela tela)
        {
            // uc and grid are the name prefixes of I's detail form control and of its detail grid.
            // Buttons and fields inside them are posted as prefix plus control name.
            t = tela;
            uc = "ctl00$MainContent$ucDetalhe" + t.I + "$";
            grid = "ctl00$MainContent$gvDetalhe" + t.I + "$";
        }

        /// <summary>A master named nome with one item per description.</summary>
        int Pedido(string nome, params string[] itens)
        {
            // The master row is inserted first, so its COD can be written into PEDIDO of each
            // item.
            int cod = Insere("INSERT INTO [" + t.P + "] (NOME) VALUES (@n)", "@n", nome);
            foreach (string d in itens)
                Insere("INSERT INTO [" + t.I + "] (PEDIDO, DESCRICAO) VALUES (@p, @d)", "@p", cod, "@d", d);
            return cod;
        }

        Browser Abre(string usuario = "ADMIN", string senha = "admin")
        {
            var b = new Browser();
            b.Login(usuario, senha);
            b.Get("CadastroMestreDetalheA.aspx?tela=" + t.Cod);
            return b;
        }

        /// <summary>Opens the screen, finds the master by the advanced search and selects it.</summary>
        Browser Seleciona(string nome, string usuario = "ADMIN", string senha = "admin")
        {
            // The name goes into the P-prefixed advanced search field. Select$0 then selects the
            // grid's first row, so the name must match only the intended master.
            var b = Abre(usuario, senha);
            b.Post(new Dictionary<string, string> { { "ctl00$MainContent$txtP" + t.P + "NOME", nome } }, button: "ctl00$MainContent$btnPesquisa");
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$0" } }, "ctl00$MainContent$gvDadosMestre");
            return b;
        }

        /// <summary>The rendered grid: gvDadosMestre, or the detail grid of a table.</summary>
        static string Grade(Browser b, string tabela = null)
        {
            // Detail grids nest an inner gvDetalhe inside gvDetalhe{tabela}. The lazy match stops
            // at the first </table>, and the result is empty when the grid is not rendered.
            string id = tabela == null ? "gvDadosMestre" : "gvDetalhe" + tabela + "_gvDetalhe";
            return Regex.Match(b.Html, "id=\"ctl00_MainContent_" + id + "\".*?</table>", RegexOptions.Singleline).Value;
        }

        static string Item(string tabela, int cod, string coluna)
        {
            // Convert.ToString maps null and DBNull to an empty string, so a row that no longer
            // exists reads as "", which the tests use to check deletions.
            return Convert.ToString(Sql("SELECT [" + coluna + "] FROM [" + tabela + "] WHERE COD = @c", "@c", cod));
        }

        [Fact]
        public void OpenShowsTheFormsAndTheQuickSearchFindsANameWithAQuote()
        {
            // The name holds an apostrophe, which the grid renders as &#39;.
            string nome = Unico("D'Avila");
            Pedido(nome);
            var b = Abre();
            // The title is checked with the suffix alone, taken from P after its four-character
            // MDP_ prefix.
            Assert.Contains("Pedidos " + t.P.Substring(4), b.Html);
            var f = b.Form();
            // The master's form field txt{P}NOME and its search field txtP{P}NOME both render, as
            // does the first field of each detail form.
            Assert.Contains("ctl00$MainContent$txt" + t.P + "NOME", f.Keys);
            Assert.Contains("ctl00$MainContent$txtP" + t.P + "NOME", f.Keys);
            Assert.Contains(uc + "txt" + t.I + "DESCRICAO", f.Keys);
            Assert.Contains("ctl00$MainContent$ucDetalhe" + t.N + "$txt" + t.N + "TEXTO", f.Keys);
            // The screen opens with an empty master grid and its no-records message.
            Assert.Contains("Nenhum registro encontrado.", b.Html);

            // Quick search over every column, on the empty grid the screen opens with.
            b.Post(new Dictionary<string, string> { { "ctl00$MainContent$UcBarraFerramenta$txtPesquisa", nome } },
                button: "ctl00$MainContent$UcBarraFerramenta$btnPesquisar");
            // The quick search posts back to the same page and lists the match in the master grid.
            Assert.EndsWith("CadastroMestreDetalheA.aspx", b.Address.AbsolutePath);
            Assert.Contains(nome.Replace("'", "&#39;"), Grade(b));
        }

        [Fact]
        public void SelectingTheMasterFillsOneGridTabPerDetailTable()
        {
            string nome = Unico("Sel");
            int cod = Pedido(nome, "Parafuso");
            // A note for the same master, plus another master with its own item, so the grids must
            // show only the selected master's rows.
            Insere("INSERT INTO [" + t.N + "] (PEDIDO, TEXTO) VALUES (@p, 'Urgente')", "@p", cod);
            Pedido(Unico("Outro"), "Porca");
            var b = Seleciona(nome);
            // Selecting a master copies its values into the master form.
            Assert.Equal(nome, b.Form()["ctl00$MainContent$txt" + t.P + "NOME"]);
            Assert.Contains("tbPnlGrid" + t.I + "_tab\"", b.Html);
            Assert.Contains("tbPnlGrid" + t.N + "_tab\"", b.Html);
            Assert.Contains("Parafuso", Grade(b, t.I));
            Assert.DoesNotContain("Porca", Grade(b, t.I));
            Assert.Contains("Urgente", Grade(b, t.N));
        }

        [Fact]
        public void NewMasterIsSavedAndInserirItemSavesAnItemWithItsKey()
        {
            string nome = Unico("Novo");
            var b = Abre();
            // btnNovoMestre clears the form. The save inserts the master and writes the new COD
            // back into the form.
            b.Post(new Dictionary<string, string>(), button: "ctl00$MainContent$UcBarraFerramenta$btnNovoMestre");
            b.Post(new Dictionary<string, string> { { "ctl00$MainContent$txt" + t.P + "NOME", nome } }, button: "ctl00$MainContent$btnSalvarMestre");
            int cod = Convert.ToInt32(Sql("SELECT COD FROM [" + t.P + "] WHERE NOME = @n", "@n", nome));
            Assert.Equal(cod.ToString(), b.Form()["ctl00$MainContent$txt" + t.P + "COD"]);

            // The form opens on its first group even when the user left it on another.
            b.Post(new Dictionary<string, string> { { uc + "tbDetalhes" + t.I, "1" } }, button: "ctl00$MainContent$btnNovo" + t.I);
            Assert.Contains("Act.show('ctl00_MainContent_ucDetalhe" + t.I + "_mpeDadosDetalhes')", b.Html);
            Assert.Equal("0", b.Form()[uc + "tbDetalhes" + t.I]);
            Assert.Equal(cod.ToString(), b.Form()[uc + "ddl" + t.I + "PEDIDO"]);

            b.Post(new Dictionary<string, string> { { uc + "txt" + t.I + "DESCRICAO", "Arruela" } }, button: uc + "btnSalvarDetalhe");
            // The item is stored under the master just saved and shows up in I's grid.
            Assert.Equal("Arruela", Convert.ToString(Sql("SELECT DESCRICAO FROM [" + t.I + "] WHERE PEDIDO = @p", "@p", cod)));
            Assert.Contains("Arruela", Grade(b, t.I));

            // The item opened right after is offered Excluir and deleted from its form.
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$0" } }, grid + "gvDetalhe");
            // Takes the first input tag with an attribute value ending in btnExcluirDetalhe and
            // checks it carries no disabled attribute.
            Assert.DoesNotContain("disabled", Regex.Match(b.Html, "<input[^>]*btnExcluirDetalhe\"[^>]*>").Value);
            b.Post(new Dictionary<string, string>(), button: uc + "btnExcluirDetalhe");
            // Excluir asks for confirmation, and btnSimDetalhe confirms it.
            b.Post(new Dictionary<string, string>(), button: uc + "btnSimDetalhe");
            Assert.Null(Sql("SELECT COD FROM [" + t.I + "] WHERE PEDIDO = @p", "@p", cod));
        }

        [Fact]
        public void AnItemIsEditedAndDeletedInItsForm()
        {
            string nome = Unico("Edit");
            int cod = Pedido(nome, "Prego");
            int item = Convert.ToInt32(Sql("SELECT COD FROM [" + t.I + "] WHERE PEDIDO = @p", "@p", cod));
            var b = Seleciona(nome);
            // Selecting the item fills the detail form from the stored row.
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$0" } }, grid + "gvDetalhe");
            Assert.Equal("Prego", b.Form()[uc + "txt" + t.I + "DESCRICAO"]);
            // The master's key is shown and locked, as when the item was inserted.
            Assert.Matches("<select[^>]*ddl" + t.I + "PEDIDO\"[^>]*(disabled|aspNetDisabled)", b.Html);

            b.Post(new Dictionary<string, string> { { uc + "txt" + t.I + "DESCRICAO", "Prego 2" } }, button: uc + "btnSalvarDetalhe");
            Assert.Equal("Prego 2", Item(t.I, item, "DESCRICAO"));
            // Editing the description leaves the item tied to the same master.
            Assert.Equal(cod.ToString(), Item(t.I, item, "PEDIDO"));
            Assert.Contains("Prego 2", Grade(b, t.I));

            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$0" } }, grid + "gvDetalhe");
            b.Post(new Dictionary<string, string>(), button: uc + "btnExcluirDetalhe");
            b.Post(new Dictionary<string, string>(), button: uc + "btnSimDetalhe");
            // An empty COD means the item row is gone.
            Assert.Equal("", Item(t.I, item, "COD"));
            Assert.DoesNotContain("Prego", Grade(b, t.I));
        }

        [Fact]
        public void AUserGrantedOnlyInsertingSavesANewItemButIsOfferedNeitherSaveNorDeleteOnAnExistingOne()
        {
            string nome = Unico("Perm"), usuario = "MDU" + Unico();
            int cod = Pedido(nome, "Arame");
            // A user whose password is 'x' gets insert permission only on this screen, with change
            // and delete refused.
            int u = Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, NOME, ATIVO, LOG, ALTERAR_SENHA_LOGIN, FILTRAR_TELA) VALUES (@u, 'x', @u, 1, 0, 0, 0)", "@u", usuario);
            Sql("INSERT INTO ZCONTROLE_ACESSO (COD_TELA, COD_USUARIO, PERMITE_INCLUIR, PERMITE_ALTERAR, PERMITE_EXCLUIR) VALUES (@t, @u, 1, 0, 0)", "@t", t.Cod, "@u", u);
            try
            {
                var b = Seleciona(nome, usuario, "x");
                b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$0" } }, grid + "gvDetalhe");
                Assert.Equal("Arame", b.Form()[uc + "txt" + t.I + "DESCRICAO"]);
                // Neither button is rendered for an existing item. The closing quote in each
                // pattern pins the exact control id.
                Assert.DoesNotContain("ucDetalhe" + t.I + "_btnSalvarDetalhe\"", b.Html);
                Assert.DoesNotContain("ucDetalhe" + t.I + "_btnExcluirDetalhe\"", b.Html);

                // The same user can still open a new item and save it, and it is stored with the
                // selected master's key.
                b.Post(new Dictionary<string, string>(), button: "ctl00$MainContent$btnNovo" + t.I);
                b.Post(new Dictionary<string, string> { { uc + "txt" + t.I + "DESCRICAO", "Arame 2" } }, button: uc + "btnSalvarDetalhe");
                Assert.Equal(cod.ToString(), Convert.ToString(Sql("SELECT PEDIDO FROM [" + t.I + "] WHERE DESCRICAO = 'Arame 2'")));
            }
            finally
            {
                // Access rows go before the user in one batch.
                Sql("DELETE FROM ZCONTROLE_ACESSO WHERE COD_USUARIO = @u; DELETE FROM ZUSUARIO WHERE COD = @u", "@u", u);
            }
        }

        [Fact]
        public void TickedItemsAreDeletedTogether()
        {
            string nome = Unico("Marca");
            int cod = Pedido(nome, "Um", "Dois", "Tres");
            var b = Seleciona(nome);
            // Collects the name of each item's delete checkbox; the master has three items.
            var caixas = Regex.Matches(Grade(b, t.I), "name=\"([^\"]*chkExcluir)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(3, caixas.Count);
            // Ticks the first and third items. An image button click arrives as name.x and name.y
            // fields, so these two fields stand for pressing imbDelete.
            b.Post(new Dictionary<string, string> { { caixas[0], "on" }, { caixas[2], "on" }, { grid + "imbDelete.x", "1" }, { grid + "imbDelete.y", "1" } });
            Assert.Equal("Dois", Convert.ToString(Sql("SELECT DESCRICAO FROM [" + t.I + "] WHERE PEDIDO = @p", "@p", cod)));
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM [" + t.I + "] WHERE PEDIDO = @p", "@p", cod)));
            // Matching the cell text between > and < checks whole cells, not parts of other words.
            Assert.DoesNotContain(">Um<", Grade(b, t.I));
            Assert.Contains(">Dois<", Grade(b, t.I));
        }

        [Fact]
        public void AnEventWithoutParametersRunsAfterSavingAndTheFormCloses()
        {
            string nome = Unico("O'Brien");
            // A second screen over the same master table with FECHAR_CADASTRO set. INSERT … SELECT
            // takes TABELA_MESTRE from P's ZTABELAS row.
            int tela = Insere("INSERT INTO ZTELA (NOME, TIPO_TELA, TABELA_MESTRE, TITULO_MESTRE, EXIBE_PESQUISA, EXIBE_CADASTRO, FECHAR_CADASTRO) " +
                "SELECT @n, 2, COD, @n, 1, 1, 1 FROM ZTABELAS WHERE NOME = @p", "@n", Unico("Fecha"), "@p", t.P);
            // A [LimpaBusca] event with empty PARAMETROS and USAREG 0 runs on this screen.
            Sql("INSERT INTO ZEVENTOS_TELA (COD_TELA, NOME_EVENTO, PARAMETROS, USAREG) VALUES (@t, '[LimpaBusca]', '', 0)", "@t", tela);
            try
            {
                var b = new Browser();
                b.Login("ADMIN", "admin");
                b.Get("CadastroMestreDetalheA.aspx?tela=" + tela);
                b.Post(new Dictionary<string, string>(), button: "ctl00$MainContent$UcBarraFerramenta$btnNovoMestre");
                b.Post(new Dictionary<string, string> { { "ctl00$MainContent$txt" + t.P + "NOME", nome } }, button: "ctl00$MainContent$btnSalvarMestre");
                // The master is saved before the event runs.
                Assert.NotNull(Sql("SELECT COD FROM [" + t.P + "] WHERE NOME = @n", "@n", nome));
                // The form field is gone and the master grid is rendered, so the form closed after
                // saving.
                Assert.DoesNotContain("ctl00$MainContent$txt" + t.P + "NOME", b.Form().Keys);
                Assert.Contains("id=\"ctl00_MainContent_gvDadosMestre\"", b.Html);
            }
            finally { Sql("DELETE FROM ZEVENTOS_TELA WHERE COD_TELA = @t; DELETE FROM ZTELA WHERE COD = @t", "@t", tela); }
        }

        [Fact]
        public void TickedItemsThatCannotBeDeletedAreReported()
        {
            string nome = Unico("Preso"), r = "MDR_" + Unico();
            int cod = Pedido(nome, "Um");
            // ITEM has a foreign key to I, so once a row refers to an item, deleting that item
            // fails.
            Sql("CREATE TABLE [" + r + "] (COD INT IDENTITY(1,1) PRIMARY KEY, ITEM INT NOT NULL, FOREIGN KEY (ITEM) REFERENCES [" + t.I + "] (COD))");
            try
            {
                Sql("INSERT INTO [" + r + "] (ITEM) SELECT COD FROM [" + t.I + "] WHERE PEDIDO = @p", "@p", cod);
                var b = Seleciona(nome);
                string caixa = Regex.Match(Grade(b, t.I), "name=\"([^\"]*chkExcluir)\"").Groups[1].Value;
                b.Post(new Dictionary<string, string> { { caixa, "on" }, { grid + "imbDelete.x", "1" }, { grid + "imbDelete.y", "1" } });
                // The failed delete is reported on the page, and the item is still there.
                Assert.Contains("Não foi possível excluir os seguintes registros", b.Html);
                Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM [" + t.I + "] WHERE PEDIDO = @p", "@p", cod)));
            }
            finally
            {
                // Dropping the table also removes the row that held the item.
                Sql("DROP TABLE [" + r + "]");
            }
        }

        [Fact]
        public void TheSelectedMasterIsChangedAndDeleted()
        {
            string nome = Unico("Muda");
            int cod = Pedido(nome);
            var b = Seleciona(nome);
            // Saving with the master selected updates its NOME in place under the same COD.
            b.Post(new Dictionary<string, string> { { "ctl00$MainContent$txt" + t.P + "NOME", nome + " B" } }, button: "ctl00$MainContent$btnSalvarMestre");
            Assert.Equal(nome + " B", Item(t.P, cod, "NOME"));

            // Posting btnSim deletes the selected master and empties the COD field of the form.
            b.Post(new Dictionary<string, string>(), button: "ctl00$MainContent$btnSim");
            Assert.Equal("", Item(t.P, cod, "COD"));
            Assert.Equal("", b.Form()["ctl00$MainContent$txt" + t.P + "COD"]);
        }
    }
}
