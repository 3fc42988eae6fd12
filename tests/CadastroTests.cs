/*
 * Drives the generic single-table screen end to end over HTTP against a live database. A class
 * fixture builds a uniquely named set of tables, registers their fields, groups, field event,
 * screen option, screen and users in the metadata tables, and removes all of it once every test
 * has run. Each test inserts its own rows under a distinct NOME prefix, because the table is
 * shared. It then opens a freshly logged-in Browser and raises postbacks by naming the control
 * that fires them. Results are read back by scraping the returned HTML with regular expressions,
 * or by querying the table directly. Tests that change metadata put it back in a finally block, so
 * later tests still see the original setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>The generic single-table screen CadastroMestreA.aspx, through HTTP, on a screen of every field kind.</summary>
    public class CadastroTests : IClassFixture<CadastroTests.Tela>
    {
        /// <summary>
        /// Prefix that server controls inside the main content area carry in posted form names; the
        /// matching rendered ids use "ctl00_MainContent_" instead.
        /// </summary>
        const string M = "ctl00$MainContent$";

        /// <summary>
        /// Table T with a field of every kind in two groups ("Dados", "Outros"), its relations (a city
        /// list, a district list filtered by the city, 120 clients shown through the lookup), a field
        /// event (NOME fills APELIDO with UPPER(NOME)), a screen option (procedure T_OPC, then a page with the name), and three
        /// users: R granted nothing to do, F granted everything, N not granted the screen.
        /// </summary>
        public class Tela : IDisposable
        {
            /// <summary>
            /// Random eight-character suffix, so concurrent or leftover runs never share tables.
            /// The related tables, the procedure and the users all derive their names from it (T +
            /// "C", T + "_OPC", T + "R").
            /// </summary>
            public readonly string T = "CAD_" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            /// <summary>
            /// Keys filled by the constructor: the screen, its option, the two cities and the
            /// master table's ZTABELAS row. Tests use them to build URLs, post drop-down values and
            /// patch ZCAMPOS.
            /// </summary>
            public int Cod, Opcao, Recife, Olinda, Mestre;
            public string R { get { return T + "R"; } }
            public string F { get { return T + "F"; } }
            public string N { get { return T + "N"; } }

            /// <summary>
            /// Builds in dependency order: physical tables and procedure, then their ZTABELAS rows,
            /// then fields that point at those rows, then the event on the NOME field, then the
            /// screen, its option and the access rows that point at the screen key.
            /// </summary>
            public Tela()
            {
                Sql("CREATE TABLE [" + T + "C] (COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NULL)");
                Sql("CREATE TABLE [" + T + "B] (COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NULL, COD_CIDADE INT NULL)");
                Sql("CREATE TABLE [" + T + "L] (COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NULL)");
                Sql("CREATE TABLE [" + T + "] (COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NOT NULL, APELIDO NVARCHAR(100) NULL, " +
                    "CPF NVARCHAR(14) NULL, CIDADE INT NULL, BAIRRO INT NULL, CLIENTE INT NULL, ATIVO BIT NULL, UFS NVARCHAR(200) NULL, " +
                    "PESSOA INT NULL, SEXO INT NULL, NASCIMENTO DATETIME NULL, HOJE DATETIME NULL, SENHA NVARCHAR(50) NULL, " +
                    "VALOR DECIMAL(12,2) NULL, TEXTO NVARCHAR(MAX) NULL, OBS NVARCHAR(MAX) NULL, FOTO NVARCHAR(200) NULL, " +
                    "ARQUIVO NVARCHAR(200) NULL, QTD INT NULL)");
                // Prefixes its argument, so "Ana O'Brien" comes back as "Sr. Ana O'Brien" in the
                // RESULT column that the screen option maps onto APELIDO.
                Sql("CREATE PROCEDURE [" + T + "_OPC] @N NVARCHAR(100) AS SELECT 'Sr. ' + @N AS RESULT");
                Recife = Insere("INSERT INTO [" + T + "C] (NOME) VALUES (@n)", "@n", "Recife");
                Olinda = Insere("INSERT INTO [" + T + "C] (NOME) VALUES (@n)", "@n", "Olinda");
                // Each district is tied to one city (Boa Viagem to Recife, Carmo to Olinda), which
                // is what the dependent drop-down test checks after each city change.
                Sql("INSERT INTO [" + T + "B] (NOME, COD_CIDADE) VALUES (@a, @r), (@b, @o)", "@a", "Boa Viagem", "@r", Recife, "@b", "Carmo", "@o", Olinda);
                // Flattens 120 name/value pairs into one array: "@p1", "Cliente 001", "@p2",
                // "Cliente 002" and so on. The three-digit padding makes text order match numeric
                // order in the lookup's sort and search assertions.
                var clientes = Enumerable.Range(1, 120).SelectMany(i => new object[] { "@p" + i, "Cliente " + i.ToString("000") }).ToArray();
                Sql("INSERT INTO [" + T + "L] (NOME) VALUES " + string.Join(", ", Enumerable.Range(1, 120).Select(i => "(@p" + i + ")")), clientes);

                // Each related table gets a ZTABELAS row and a NOME field in group 0. That field
                // key is what the master's relation fields name as the column to show.
                int cidades = Tabela(T + "C"), bairros = Tabela(T + "B"), lista = Tabela(T + "L");
                Mestre = Tabela(T);
                int nomeCidade = Campo(cidades, 0, "NOME", 1, 1), nomeBairro = Campo(bairros, 0, "NOME", 1, 1), nomeCliente = Campo(lista, 0, "NOME", 1, 1);
                // The two groups render as the "Dados" and "Outros" tabs, in their ORDEM.
                int dados = Insere("INSERT INTO ZFICHAS_CAMPOS (COD_TABELA, NOME, ORDEM) VALUES (@t, 'Dados', 1)", "@t", Mestre);
                int outros = Insere("INSERT INTO ZFICHAS_CAMPOS (COD_TABELA, NOME, ORDEM) VALUES (@t, 'Outros', 2)", "@t", Mestre);
                // The first test checks the control each field kind produces. The txt, lb, ddl,
                // chk, chkl and rbl ids it asserts come from these TIPO_CAMPO values.
                Campo(Mestre, dados, "COD", 1, 0, editavel: false);
                int nome = Campo(Mestre, dados, "NOME", 1, 1, pesquisavel: true, obrigatorio: true, evento: true);
                Campo(Mestre, dados, "APELIDO", 1, 2);
                Campo(Mestre, dados, "CPF", 1, 3, mascara: 1);
                Campo(Mestre, dados, "ROTULO", 0, 4, pesquisavel: true);
                // BAIRRO is inserted before CIDADE because CIDADE's atualizar argument needs
                // BAIRRO's key. ORDEM 6 still places it after CIDADE (5). Its filter takes @CID
                // from the CIDADE field's current value.
                int bairro = Campo(Mestre, dados, "BAIRRO", 2, 6, tabRel: bairros, campoRel: nomeBairro, filtro: "COD_CIDADE = @CID", parametro: "@CID=CIDADE");
                Campo(Mestre, dados, "CIDADE", 2, 5, pesquisavel: true, tabRel: cidades, campoRel: nomeCidade, atualizar: bairro);
                Campo(Mestre, dados, "CLIENTE", 2, 7, pesquisavel: true, tabRel: lista, campoRel: nomeCliente);
                Campo(Mestre, dados, "ATIVO", 3, 8, pesquisavel: true);
                Campo(Mestre, outros, "UFS", 4, 9, idEnum: 5);
                Campo(Mestre, outros, "PESSOA", 8, 10);
                Campo(Mestre, outros, "SEXO", 9, 11);
                Campo(Mestre, outros, "NASCIMENTO", 10, 12, pesquisavel: true);
                Campo(Mestre, outros, "HOJE", 11, 13);
                Campo(Mestre, outros, "SENHA", 12, 14);
                Campo(Mestre, outros, "VALOR", 13, 15);
                Campo(Mestre, outros, "TEXTO", 14, 16);
                Campo(Mestre, outros, "OBS", 16, 17);
                Campo(Mestre, outros, "FOTO", 17, 18);
                Campo(Mestre, outros, "ARQUIVO", 18, 19);
                Campo(Mestre, outros, "QTD", 6, 20, pesquisavel: true);

                // The event runs NOMEVIEW followed by PARAM_CONSULTA with @NOME filled from the
                // field. The result lands in @NOMEUP.
                int evento = Insere("INSERT INTO ZEVENTOS_CAMPO (COD_CAMPO, NOME_TABELA, NOMEVIEW, PARAM_CONSULTA, TIPO_RETORNO, VAR_RETORNO) " +
                    "VALUES (@c, @t, 'SELECT UPPER', '(@NOME)', 'VARCHAR', '@NOMEUP')", "@c", nome, "@t", T);
                // The return row names the variable without its "@" and sends it to APELIDO, so
                // typing "José da Silva" fills APELIDO with "JOSÉ DA SILVA".
                Sql("INSERT INTO ZEVENTOS_CAMPO_RETORNO (COD_EVENTO, NOME_CAMPO, NOME_TABELA, VARIAVEL_RETORNO) VALUES (@e, 'APELIDO', @t, 'NOMEUP')", "@e", evento, "@t", T);
                // The title "Cadastro " + T is what the first test looks for in the page header.
                Cod = Insere("INSERT INTO ZTELA (NOME, TIPO_TELA, TABELA_MESTRE, TITULO_MESTRE, EXIBE_PESQUISA, EXIBE_CADASTRO) VALUES (@n, 1, @t, @c, 1, 1)",
                    "@n", T, "@t", Mestre, "@c", "Cadastro " + T);
                // PARAM_FUN_BD and PARAM_URL name the NOME textbox by its control id (txt + T +
                // NOME). CAMPOS_ATU_RETORNO writes the RESULT column into the APELIDO textbox. @N
                // in the redirect URL is replaced by the url-encoded NOME.
                Opcao = Insere("INSERT INTO ZOPCOES_TELA (COD_TELA, NOME, SALVAR_ANTES, SALVAR_DEPOIS, NOME_FUNCAO, PARAM_FUN_BD, CAMPOS_ATU_RETORNO, MSG_SUCESSO, URL_REDIRECT, PARAM_URL) " +
                    "VALUES (@c, 'Tratamento', 0, 0, @f, @p, @r, 'Tratamento aplicado', 'Default.aspx?nome=@N', @u)", "@c", Cod, "@f", "EXEC [" + T + "_OPC] ", "@p", "@txt" + T + "NOME",
                    "@r", "txt" + T + "APELIDO=RESULT", "@u", "@N=txt" + T + "NOME");
                // All three users log in with password "x". Only R and F get a ZCONTROLE_ACESSO
                // row, whose three permission bits are u == F: all false for R, all true for F. N
                // has no row at all.
                foreach (var u in new[] { R, F, N })
                {
                    int cod = Insere("INSERT INTO ZUSUARIO (USUARIO, SENHA, NOME, ATIVO, LOG, ALTERAR_SENHA_LOGIN, FILTRAR_TELA) VALUES (@u, 'x', @u, 1, 0, 0, 0)", "@u", u);
                    if (u != N)
                        Sql("INSERT INTO ZCONTROLE_ACESSO (COD_TELA, COD_USUARIO, PERMITE_INCLUIR, PERMITE_ALTERAR, PERMITE_EXCLUIR) VALUES (@t, @u, @p, @p, @p)",
                            "@t", Cod, "@u", cod, "@p", u == F);
                }
            }

            /// <summary>
            /// Registers a table by name and returns its ZTABELAS key, which the fields and the
            /// screen reference.
            /// </summary>
            int Tabela(string nome)
            {
                return Insere("INSERT INTO ZTABELAS (NOME) VALUES (@n)", "@n", nome);
            }

            /// <summary>
            /// Every field is visible and 150 wide. The caption is the name with only its first
            /// letter kept upper case, for example "NASCIMENTO" becomes "Nascimento". The
            /// required-field message and the export header show "Nome" from this rule. Unused
            /// relation and mask arguments are stored as 0 or NULL.
            /// </summary>
            int Campo(int tabela, int ficha, string nome, int tipo, int ordem, bool editavel = true, bool obrigatorio = false, bool pesquisavel = false,
                bool evento = false, int mascara = 0, int idEnum = 0, int tabRel = 0, int campoRel = 0, string filtro = null, string parametro = null, int atualizar = 0)
            {
                return Insere("INSERT INTO ZCAMPOS (COD_TABELA, COD_FICHA, NOME_CAMPO, NOME_CAPTION, TIPO_CAMPO, MASCARA, ID_ENUM, TAMANHO_CAMPO, VISIVEL, EDITAVEL, " +
                    "OBRIGATORIO, PESQUISAVEL, POSSUIEVENTO, CAMPO_ATUALIZAR, TABELA_REL, CAMPO_REL, FILTRO_RELACAO, PARAMETRO_FILTRO, ORDEM) " +
                    "VALUES (@t, @f, @n, @c, @k, @m, @e, 150, 1, @ed, @ob, @pe, @ev, @at, @tr, @cr, @fi, @pa, @o)",
                    "@t", tabela, "@f", ficha, "@n", nome, "@c", nome.Substring(0, 1) + nome.Substring(1).ToLower(), "@k", tipo, "@m", mascara, "@e", idEnum,
                    "@ed", editavel, "@ob", obrigatorio, "@pe", pesquisavel, "@ev", evento, "@at", atualizar, "@tr", tabRel, "@cr", campoRel,
                    "@fi", filtro, "@pa", parametro, "@o", ordem);
            }

            /// <summary>
            /// Removes the screen-level rows by screen key, the users by name, and the event and
            /// group rows by table name or key. Then, for each physical table, it deletes the
            /// fields and the ZTABELAS row before dropping the table. That drop also discards every
            /// row the tests inserted.
            /// </summary>
            public void Dispose()
            {
                Sql("DELETE FROM ZCONTROLE_ACESSO WHERE COD_TELA = @c; DELETE FROM ZOPCOES_TELA WHERE COD_TELA = @c; DELETE FROM ZTELA WHERE COD = @c; " +
                    "DELETE FROM ZUSUARIO WHERE USUARIO IN (@r, @f, @n); DELETE FROM ZEVENTOS_CAMPO_RETORNO WHERE NOME_TABELA = @t; " +
                    "DELETE FROM ZEVENTOS_CAMPO WHERE NOME_TABELA = @t; DELETE FROM ZFICHAS_CAMPOS WHERE COD_TABELA = @m",
                    "@c", Cod, "@r", R, "@f", F, "@n", N, "@t", T, "@m", Mestre);
                foreach (var t in new[] { T, T + "C", T + "B", T + "L" })
                {
                    Sql("DELETE FROM ZCAMPOS WHERE COD_TABELA IN (SELECT COD FROM ZTABELAS WHERE NOME = @t); DELETE FROM ZTABELAS WHERE NOME = @t", "@t", t);
                    Sql("DROP TABLE [" + t + "]");
                }
                Sql("DROP PROCEDURE [" + T + "_OPC]");
            }
        }

        /// <summary>
        /// One Tela is built for the whole class through IClassFixture and shared by every test, so
        /// tests must not depend on rows another test creates.
        /// </summary>
        readonly Tela tela;
        readonly string T;

        public CadastroTests(Tela tela)
        {
            this.tela = tela;
            T = tela.T;
        }

        /// <summary>
        /// A new Browser per call keeps each session's view state and selections separate. The
        /// defaults log in as ADMIN; the permission tests pass R, F or N with "x".
        /// </summary>
        Browser Abre(string usuario = "ADMIN", string senha = "admin")
        {
            var b = new Browser();
            b.Login(usuario, senha);
            b.Get("CadastroMestreA.aspx?tela=" + tela.Cod);
            return b;
        }

        /// <summary>
        /// Inserts straight into the table, bypassing the screen. Columns not passed stay NULL,
        /// which the "Não" filter case relies on for Caio's ATIVO.
        /// </summary>
        int Registro(string nome, string apelido = null, int? cidade = null, bool? ativo = null, DateTime? nascimento = null, int? qtd = null, decimal? valor = null)
        {
            return Insere("INSERT INTO [" + T + "] (NOME, APELIDO, CIDADE, ATIVO, NASCIMENTO, QTD, VALOR) VALUES (@n, @a, @c, @t, @d, @q, @v)",
                "@n", nome, "@a", apelido, "@c", cidade, "@t", ativo, "@d", nascimento, "@q", qtd, "@v", valor);
        }

        /// <summary>
        /// The column name is concatenated into the query and comes only from literal arguments.
        /// When no row has that NOME the result is null, which the delete test asserts.
        /// </summary>
        object Coluna(string coluna, string nome)
        {
            return Sql("SELECT " + coluna + " FROM [" + T + "] WHERE NOME = @n", "@n", nome);
        }

        /// <summary>
        /// Looks up the ZCAMPOS key of a master-table field so tests can patch its metadata and put
        /// it back.
        /// </summary>
        int Campo(string nome)
        {
            return Convert.ToInt32(Sql("SELECT COD FROM ZCAMPOS WHERE COD_TABELA = @t AND NOME_CAMPO = @n", "@t", tela.Mestre, "@n", nome));
        }

        /// <summary>
        /// Fills the toolbar's quick-search box and posts it with the search button as the
        /// submitter.
        /// </summary>
        static void Busca(Browser b, string texto)
        {
            b.Post(new Dictionary<string, string> { { M + "UcBarraFerramenta$txtPesquisa", texto } }, button: M + "UcBarraFerramenta$btnPesquisar");
        }

        /// <summary>
        /// Raises the grid's Select command for a zero-based row of the current page. "Select$2"
        /// picks the third visible row.
        /// </summary>
        static void Seleciona(Browser b, int linha = 0, string grade = "gvDados")
        {
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$" + linha } }, M + grade);
        }

        /// <summary>The NOME column of the rows a grid shows (the second column, after COD).</summary>
        static List<string> Linhas(Browser b, string grade = "gvDados")
        {
            // Cuts the grid's markup from its id up to the first closing table tag. Singleline
            // lets ".*?" cross line breaks. The row pattern only matches rows that start with a
            // Selecionar link, so the "Nenhum registro" row of an empty grid yields an empty list.
            var tabela = Regex.Match(b.Html, "id=\"ctl00_MainContent_" + grade + "\".*?</table>", RegexOptions.Singleline).Value;
            return Regex.Matches(tabela, "Selecionar</a></td><td>\\d+</td><td>([^<]*)</td>").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).ToList();
        }

        static List<string> Opcoes(Browser b, string id)
        {
            // Returns option texts in page order, HTML-decoded, including the leading empty
            // option, so "D'Avila" compares as typed.
            var lista = Regex.Match(b.Html, "<select[^>]*id=\"ctl00_MainContent_" + id + "\".*?</select>", RegexOptions.Singleline).Value;
            return Regex.Matches(lista, "<option[^>]*>([^<]*)</option>").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).ToList();
        }

        static string Tag(Browser b, string id)
        {
            // Returns the whole input tag, or an empty string when the control is not rendered.
            // The permission test uses that to prove the save button is hidden.
            return Regex.Match(b.Html, "<input[^>]*id=\"ctl00_MainContent_" + id + "\"[^>]*>").Value;
        }

        string Valor(Browser b, string campo)
        {
            string v;
            // Reads the value the page would post back for a control. It is null when the control
            // is absent; a checked checkbox gives "on".
            return b.Form().TryGetValue(M + campo, out v) ? v : null;
        }

        static string Aberto(Browser b)
        {
            // Takes the path a window.open script opens, without its leading slash, or an empty
            // string when the page opens nothing.
            return Regex.Match(b.Html, "window.open\\('/([^']*)'").Groups[1].Value;
        }

        [Fact]
        public void ScreenOpensWithTitleGroupsEveryFieldKindAndAnEmptyGrid()
        {
            var b = Abre();
            Assert.Contains(">Cadastro " + T + "</span>", b.Html);
            Assert.Contains(">Dados</a>", b.Html);
            Assert.Contains(">Outros</a>", b.Html);
            foreach (var id in new[] { "txt" + T + "NOME", "lb" + T + "ROTULO", "ddl" + T + "CIDADE", "ddl" + T + "CLIENTE", "btnLockupCLIENTE", "chk" + T + "ATIVO",
                "chkl" + T + "UFS_12", "rbl" + T + "PESSOA_1", "rbl" + T + "SEXO_1", "txt" + T + "NASCIMENTO", "html" + T + "TEXTO", "txt" + T + "OBS",
                "imgup" + T + "FOTO", "fup" + T + "FOTObtn", "dow" + T + "FOTO", "txt" + T + "ARQUIVO", "fup" + T + "ARQUIVObtn", "fup" + T + "ARQUIVO_UpFile" })
                Assert.Contains("id=\"ctl00_MainContent_" + id + "\"", b.Html);
            Assert.Equal("", Valor(b, "txt" + T + "CPF"));
            // Recife was inserted first, yet Olinda is listed before it, so the list is ordered by
            // name.
            Assert.Equal(new[] { "", "Olinda", "Recife" }, Opcoes(b, "ddl" + T + "CIDADE"));
            // The client drop-down starts with only its empty option. The 120 clients appear in
            // the lookup grid instead, hence "Cliente 001" elsewhere in the page.
            Assert.Equal(new[] { "" }, Opcoes(b, "ddl" + T + "CLIENTE"));
            Assert.Contains("Cliente 001", b.Html);
            // HOJE is prefilled with today's date in dd/MM/yyyy even on an empty form.
            Assert.Equal(DateTime.Now.ToString("dd/MM/yyyy"), Valor(b, "txt" + T + "HOJE"));
            Assert.Contains("type=\"password\"", Tag(b, "txt" + T + "SENHA"));
            Assert.Contains("semImagem.jpg", b.Html);
            Assert.Empty(Linhas(b));
            Assert.Contains("Nenhum registro encontrado.", b.Html);
        }

        [Fact]
        public void ScreenTheUserMayNotOpenSendsToDefault()
        {
            // N has no access row, so opening the screen ends on the Default page.
            var b = Abre(tela.N, "x");
            Assert.EndsWith("/Default.aspx", b.Address.AbsolutePath);
        }

        [Fact]
        public void QuickSearchFindsAnyColumnAndKeepsItsRowsWhenOneIsSelected()
        {
            // The search term matches only APELIDO, so finding "Rapida Um" shows the quick search
            // is not limited to NOME.
            Registro("Rapida Um", apelido: "qk-" + T);
            Registro("Rapida Dois");
            var b = Abre();
            // The first search starts from the empty grid, so its columns come from the table.
            Busca(b, "qk-" + T);
            Assert.Equal(new[] { "Rapida Um" }, Linhas(b));
            Seleciona(b);
            Assert.Equal("Rapida Um", Valor(b, "txt" + T + "NOME"));
            // After the row is selected, the grid still shows the searched rows instead of
            // reloading every row.
            Assert.Equal(new[] { "Rapida Um" }, Linhas(b));
        }

        [Fact]
        public void AdvancedSearchFiltersByTextListYesNoDateAndNumberRanges()
        {
            Registro("Avancada Ana", cidade: tela.Recife, ativo: true, nascimento: new DateTime(1990, 3, 15), qtd: 5);
            Registro("Avancada Bia", cidade: tela.Olinda, ativo: false, nascimento: new DateTime(2001, 1, 1), qtd: 50);
            // Caio has no ATIVO value, which makes him the NULL case for the yes/no filter.
            Registro("Avancada Caio", cidade: tela.Recife, nascimento: new DateTime(1985, 6, 1), qtd: 500);
            var b = Abre();
            // The title shows its caption once; the number bounds take digits, the date bounds a date.
            var p = Abre();
            p.Post(new Dictionary<string, string>(), button: M + "UcBarraFerramenta$btnFiltro");
            Assert.Single(Regex.Matches(p.Html, "id=\"ctl00_MainContent_lbP" + T + "ROTULO\"").Cast<Match>());
            Assert.Contains("Act.mask('ctl00_MainContent_txtPF" + T + "QTD','999999999'", p.Html);
            Assert.Contains("Act.mask('ctl00_MainContent_txtPF" + T + "NASCIMENTO','99/99/9999'", p.Html);
            // Each call reopens the filter panel before posting its fields, so no earlier criteria
            // carry over. NOME is always "Avancada", which keeps rows from other tests out.
            Func<string, string, string, string, string, string, List<string>> pesquisa = (cidade, ativo, de, ate, min, max) =>
            {
                b.Post(new Dictionary<string, string>(), button: M + "UcBarraFerramenta$btnFiltro");
                b.Post(new Dictionary<string, string> { { M + "txtP" + T + "NOME", "Avancada" }, { M + "ddlP" + T + "CIDADE", cidade }, { M + "chkP" + T + "ATIVO", ativo },
                    { M + "txtPI" + T + "NASCIMENTO", de }, { M + "txtPF" + T + "NASCIMENTO", ate }, { M + "txtPI" + T + "QTD", min }, { M + "txtPF" + T + "QTD", max } },
                    button: M + "btnPesquisa");
                return Linhas(b);
            };
            // ATIVO "2" with all other fields empty returns all three rows, so that value applies
            // no yes/no filter.
            Assert.Equal(new[] { "Avancada Ana", "Avancada Bia", "Avancada Caio" }, pesquisa("", "2", "", "", "", ""));
            // The city filter posts the city key and keeps Ana and Caio, both in Recife.
            Assert.Equal(new[] { "Avancada Ana", "Avancada Caio" }, pesquisa(tela.Recife.ToString(), "2", "", "", "", ""));
            // "Não" also takes the rows with no value.
            Assert.Equal(new[] { "Avancada Bia", "Avancada Caio" }, pesquisa("", "0", "", "", "", ""));
            // The end date includes its whole day.
            Assert.Equal(new[] { "Avancada Ana", "Avancada Bia" }, pesquisa("", "2", "15/03/1990", "01/01/2001", "", ""));
            // QTD 10 to 100 keeps only Bia's 50; Ana's 5 and Caio's 500 fall outside.
            Assert.Equal(new[] { "Avancada Bia" }, pesquisa("", "2", "", "", "10", "100"));
        }

        [Fact]
        public void ClearSearchListsEveryRowAgain()
        {
            Registro("Limpa Um");
            Registro("Limpa Dois");
            var b = Abre();
            Busca(b, "Limpa Um");
            Assert.Equal(new[] { "Limpa Um" }, Linhas(b));
            // Clearing resets the search box and lists both "Limpa" rows again.
            b.Post(new Dictionary<string, string>(), button: M + "UcBarraFerramenta$btnLimpar");
            Assert.Contains("Limpa Um", Linhas(b));
            Assert.Contains("Limpa Dois", Linhas(b));
            Assert.Equal("", Valor(b, "UcBarraFerramenta$txtPesquisa"));
        }

        [Fact]
        public void SelectedRowIsShownThenChangedAndSaved()
        {
            Registro("Edita Um", apelido: "antes", cidade: tela.Olinda, ativo: true, nascimento: new DateTime(1990, 3, 15), valor: 1234.5m);
            var b = Abre();
            Busca(b, "Edita Um");
            Seleciona(b);
            Assert.Equal("antes", Valor(b, "txt" + T + "APELIDO"));
            Assert.Equal(tela.Olinda.ToString(), Valor(b, "ddl" + T + "CIDADE"));
            Assert.Equal("on", Valor(b, "chk" + T + "ATIVO"));
            Assert.Equal("15/03/1990", Valor(b, "txt" + T + "NASCIMENTO"));
            // The decimal is shown with a comma and two places, so 1234.5 reads "1234,50".
            Assert.Equal("1234,50", Valor(b, "txt" + T + "VALOR"));
            // Only APELIDO and VALOR are posted as changed. "99,90" is parsed with the comma as
            // decimal separator into 99.9.
            b.Post(new Dictionary<string, string> { { M + "txt" + T + "APELIDO", "depois" }, { M + "txt" + T + "VALOR", "99,90" } }, button: M + "btnSalvarMestre");
            Assert.Contains("Informação salva com sucesso!", b.Html);
            Assert.Equal("depois", Coluna("APELIDO", "Edita Um"));
            Assert.Equal(99.9m, Convert.ToDecimal(Coluna("VALOR", "Edita Um")));
            // NASCIMENTO was not changed, and saving keeps its date rather than clearing it.
            Assert.Equal(new DateTime(1990, 3, 15), Convert.ToDateTime(Coluna("NASCIMENTO", "Edita Um")));
        }

        [Fact]
        public void NewRecordStartsFromAClearedFormAndSavingInsertsIt()
        {
            Registro("Novo Antes");
            var b = Abre();
            Busca(b, "Novo Antes");
            Seleciona(b);
            // The new-record button clears the form even though a row was selected, including the
            // COD textbox.
            b.Post(new Dictionary<string, string>(), button: M + "UcBarraFerramenta$btnNovoMestre");
            Assert.Equal("", Valor(b, "txt" + T + "NOME"));
            Assert.Equal("", Valor(b, "txt" + T + "COD"));
            // Checkbox-list items are posted by item index ($12, $19) with their values 26 and 35,
            // and are stored joined as "26,35". "1.234,56" uses a dot for thousands and becomes
            // 1234.56.
            b.Post(new Dictionary<string, string> { { M + "txt" + T + "NOME", "Novo Um" }, { M + "ddl" + T + "CIDADE", tela.Recife.ToString() },
                { M + "chk" + T + "ATIVO", "on" }, { M + "chkl" + T + "UFS$12", "26" }, { M + "chkl" + T + "UFS$19", "35" }, { M + "rbl" + T + "PESSOA", "2" },
                { M + "rbl" + T + "SEXO", "1" }, { M + "txt" + T + "NASCIMENTO", "28/02/1975" }, { M + "txt" + T + "VALOR", "1.234,56" },
                { M + "txt" + T + "SENHA", "segredo" }, { M + "html" + T + "TEXTO", "texto rico" }, { M + "txt" + T + "OBS", "observação" } },
                button: M + "btnSalvarMestre");
            Assert.Contains("Informação salva com sucesso!", b.Html);
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM [" + T + "] WHERE NOME = 'Novo Um'")));
            Assert.Equal(tela.Recife, Convert.ToInt32(Coluna("CIDADE", "Novo Um")));
            Assert.True((bool)Coluna("ATIVO", "Novo Um"));
            Assert.Equal("26,35", Coluna("UFS", "Novo Um"));
            Assert.Equal(2, Convert.ToInt32(Coluna("PESSOA", "Novo Um")));
            Assert.Equal(1, Convert.ToInt32(Coluna("SEXO", "Novo Um")));
            Assert.Equal(new DateTime(1975, 2, 28), Convert.ToDateTime(Coluna("NASCIMENTO", "Novo Um")));
            Assert.Equal(1234.56m, Convert.ToDecimal(Coluna("VALOR", "Novo Um")));
            Assert.Equal("segredo", Coluna("SENHA", "Novo Um"));
            Assert.Equal("texto rico", Coluna("TEXTO", "Novo Um"));
            Assert.Equal("observação", Coluna("OBS", "Novo Um"));
            // HOJE was never posted, yet its prefilled date is saved as today.
            Assert.Equal(DateTime.Today, Convert.ToDateTime(Coluna("HOJE", "Novo Um")));
            // After the insert, the COD textbox shows the new row's identity.
            Assert.Equal(Valor(b, "txt" + T + "COD"), Coluna("COD", "Novo Um").ToString());
        }

        [Fact]
        public void RequiredFieldLeftEmptyIsRefused()
        {
            var b = Abre();
            b.Post(new Dictionary<string, string>(), button: M + "UcBarraFerramenta$btnNovoMestre");
            // NOME is required, so saving with only APELIDO lists its caption "Nome" and inserts
            // nothing.
            b.Post(new Dictionary<string, string> { { M + "txt" + T + "APELIDO", "sem-nome-" + T } }, button: M + "btnSalvarMestre");
            Assert.Contains("<li>Nome</li>", b.Html);
            Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM [" + T + "] WHERE APELIDO = @a", "@a", "sem-nome-" + T)));
        }

        [Fact]
        public void RowIsDeletedAfterConfirmation()
        {
            Registro("Apaga Um");
            var b = Abre();
            // Delete stays disabled until a row is selected.
            Assert.Contains("disabled", Tag(b, "btnExcluirMestre"));
            Busca(b, "Apaga Um");
            Seleciona(b);
            Assert.DoesNotContain("disabled", Tag(b, "btnExcluirMestre"));
            // btnSim is the confirmation's yes button; posting it deletes the selected row.
            b.Post(new Dictionary<string, string>(), button: M + "btnSim");
            Assert.Contains("Registro excluido com sucesso!", b.Html);
            Assert.Null(Coluna("COD", "Apaga Um"));
            Assert.Equal("", Valor(b, "txt" + T + "NOME"));
        }

        [Fact]
        public void GrantsOfANonAdminHideSaveAndDisableDelete()
        {
            Registro("Permissao Um");
            var r = Abre(tela.R, "x");
            Assert.Equal("", Tag(r, "btnSalvarMestre"));
            Busca(r, "Permissao Um");
            Seleciona(r);
            Assert.Equal("Permissao Um", Valor(r, "txt" + T + "NOME"));
            Assert.Equal("", Tag(r, "btnSalvarMestre"));
            Assert.Contains("disabled", Tag(r, "btnExcluirMestre"));
            var f = Abre(tela.F, "x");
            Assert.NotEqual("", Tag(f, "btnSalvarMestre"));
            Busca(f, "Permissao Um");
            Seleciona(f);
            Assert.NotEqual("", Tag(f, "btnSalvarMestre"));
            Assert.DoesNotContain("disabled", Tag(f, "btnExcluirMestre"));
        }

        [Fact]
        public void DependentDropDownRefillsWhenTheFieldItNamesChanges()
        {
            var b = Abre();
            Assert.Equal(new[] { "" }, Opcoes(b, "ddl" + T + "BAIRRO"));
            // Posting the city drop-down as the event target runs its change. Its CAMPO_ATUALIZAR
            // names BAIRRO, so BAIRRO refills under the COD_CIDADE filter.
            b.Post(new Dictionary<string, string> { { M + "ddl" + T + "CIDADE", tela.Olinda.ToString() } }, M + "ddl" + T + "CIDADE");
            Assert.Equal(new[] { "", "Carmo" }, Opcoes(b, "ddl" + T + "BAIRRO"));
            b.Post(new Dictionary<string, string> { { M + "ddl" + T + "CIDADE", tela.Recife.ToString() } }, M + "ddl" + T + "CIDADE");
            Assert.Equal(new[] { "", "Boa Viagem" }, Opcoes(b, "ddl" + T + "BAIRRO"));

            // A filter that also names a text field, quoted in the filter, takes a name with an apostrophe as typed.
            int davila = Insere("INSERT INTO [" + T + "B] (NOME) VALUES (@n)", "@n", "D'Avila");
            string bairro = "UPDATE ZCAMPOS SET FILTRO_RELACAO = @f, PARAMETRO_FILTRO = @p WHERE COD_TABELA = @t AND NOME_CAMPO = 'BAIRRO'";
            // The filter quotes '@NOME' itself, so the apostrophe in the typed value must not
            // break the query or the match.
            Sql(bairro, "@f", "COD_CIDADE = @CID OR NOME = '@NOME'", "@p", "@CID=CIDADE,@NOME=NOME", "@t", tela.Mestre);
            try
            {
                b = Abre();
                b.Post(new Dictionary<string, string> { { M + "txt" + T + "NOME", "D'Avila" }, { M + "ddl" + T + "CIDADE", tela.Olinda.ToString() } }, M + "ddl" + T + "CIDADE");
                // Olinda yields Carmo through COD_CIDADE and D'Avila through NOME.
                Assert.Equal(new[] { "", "Carmo", "D'Avila" }, Opcoes(b, "ddl" + T + "BAIRRO"));

                // Such a filter on a list shown only through its lookup: the lookup lists that client, and picking it fills the list.
                Sql("INSERT INTO [" + T + "L] (NOME) VALUES (@n); UPDATE ZCAMPOS SET TIPO_CAMPO = 19, FILTRO_RELACAO = 'NOME = ''@NOME''', PARAMETRO_FILTRO = '@NOME=NOME' " +
                    "WHERE COD = @c; UPDATE ZCAMPOS SET CAMPO_ATUALIZAR = @c WHERE COD_TABELA = @t AND NOME_CAMPO = 'CIDADE'", "@n", "D'Avila", "@c", Campo("CLIENTE"), "@t", tela.Mestre);
                b = Abre();
                b.Post(new Dictionary<string, string> { { M + "txt" + T + "NOME", "D'Avila" }, { M + "ddl" + T + "CIDADE", tela.Olinda.ToString() } }, M + "ddl" + T + "CIDADE");
                // The lookup grid holds only the filtered client.
                Assert.Equal(new[] { "D'Avila" }, Linhas(b, "lk" + T + "CLIENTE_gvLockup"));
                Seleciona(b, 0, "lk" + T + "CLIENTE$gvLockup");
                // After the pick, the option selected just before the lookup button is that
                // client.
                Assert.Equal("D'Avila", HttpUtility.HtmlDecode(Regex.Match(b.Html, "<option selected=\"selected\" value=\"\\d+\">([^<]*)</option>\\s*</select><input[^>]*btnLockupCLIENTE").Groups[1].Value));
            }
            finally
            {
                // Restores the BAIRRO filter, deletes the added rows, and puts CLIENTE back to
                // kind 2 and CIDADE's refresh back to BAIRRO, so the shared fixture is as built
                // for the other tests.
                Sql(bairro, "@f", "COD_CIDADE = @CID", "@p", "@CID=CIDADE", "@t", tela.Mestre);
                Sql("DELETE FROM [" + T + "B] WHERE COD = @c; DELETE FROM [" + T + "L] WHERE NOME = @n; UPDATE ZCAMPOS SET TIPO_CAMPO = 2, FILTRO_RELACAO = NULL, PARAMETRO_FILTRO = NULL " +
                    "WHERE COD = @l; UPDATE ZCAMPOS SET CAMPO_ATUALIZAR = @b WHERE COD_TABELA = @t AND NOME_CAMPO = 'CIDADE'",
                    "@c", davila, "@n", "D'Avila", "@l", Campo("CLIENTE"), "@b", Campo("BAIRRO"), "@t", tela.Mestre);
            }
        }

        [Fact]
        public void FieldEventFillsTheFieldItReturns()
        {
            var b = Abre();
            // Posting the NOME textbox as the event target runs the field's events.
            b.Post(new Dictionary<string, string> { { M + "txt" + T + "NOME", "José da Silva" } }, M + "txt" + T + "NOME");
            Assert.Equal("JOSÉ DA SILVA", Valor(b, "txt" + T + "APELIDO"));

            // Later events of NOME: one naming a field of no screen, then one joining NOME, the date and the empty city.
            object nome = Sql("SELECT COD FROM ZCAMPOS WHERE COD_TABELA = @m AND NOME_CAMPO = 'NOME'", "@m", tela.Mestre);
            const string evento = "INSERT INTO ZEVENTOS_CAMPO (COD_CAMPO, NOME_TABELA, NOMEVIEW, PARAM_CONSULTA, TIPO_RETORNO, VAR_RETORNO) VALUES (@c, @t, @v, @p, 'VARCHAR', @r)";
            // This event reads @SEMCAMPO, which no field supplies, and has no return row. The post
            // must still succeed and fill APELIDO from the other event.
            int outro = Insere(evento, "@c", nome, "@t", T, "@v", "SELECT UPPER", "@p", "(@SEMCAMPO)", "@r", "@X");
            // Concatenates NOME, NASCIMENTO and CIDADE with "|" separators into @JUNTO, mapped
            // onto APELIDO.
            int junta = Insere(evento, "@c", nome, "@t", T, "@v", "SELECT CONCAT", "@p", "(@NOME, '|', @NASCIMENTO, '|', @CIDADE, '|')", "@r", "@JUNTO");
            Sql("INSERT INTO ZEVENTOS_CAMPO_RETORNO (COD_EVENTO, NOME_CAMPO, NOME_TABELA, VARIAVEL_RETORNO) VALUES (@e, 'APELIDO', @t, 'JUNTO')", "@e", junta, "@t", T);
            try
            {
                b.Post(new Dictionary<string, string> { { M + "txt" + T + "NOME", "Ana" }, { M + "txt" + T + "NASCIMENTO", "01/02/2020" } }, M + "txt" + T + "NOME");
                // The date arrives as typed (01/02/2020) and the empty city adds nothing, giving
                // "Ana|01/02/2020||". The upper-cased name from the first event is not what
                // APELIDO ends with.
                Assert.Equal("Ana|01/02/2020||", Valor(b, "txt" + T + "APELIDO"));
            }
            finally
            {
                // Removes only the two added events and their return row, leaving the original
                // NOME event in place.
                Sql("DELETE FROM ZEVENTOS_CAMPO_RETORNO WHERE COD_EVENTO = @j; DELETE FROM ZEVENTOS_CAMPO WHERE COD IN (@o, @j)", "@o", outro, "@j", junta);
            }
        }

        [Fact]
        public void ScreenOptionRunsItsProcedureUpdatesItsFieldAndShowsItsMessage()
        {
            var b = Abre();
            Assert.Contains(">Tratamento</a>", b.Html);
            // The option button is named btnOpc followed by the option key. The posted NOME is
            // passed to the procedure.
            b.Post(new Dictionary<string, string> { { M + "txt" + T + "NOME", "Ana O'Brien" } }, M + "btnOpc" + tela.Opcao);
            Assert.Equal("Sr. Ana O'Brien", Valor(b, "txt" + T + "APELIDO"));
            Assert.Contains("alert('Tratamento aplicado')", b.Html);
            // @N in the redirect URL becomes "Ana+O%27Brien": a space turns into "+" and the
            // apostrophe into %27.
            Assert.Contains("window.open('Default.aspx?nome=Ana+O%27Brien',", b.Html);
        }

        [Fact]
        public void ExportGivesTheSearchedRowsAsAnXlsDownload()
        {
            Registro("Exporta Um", cidade: tela.Recife);
            Registro("Exporta Dois", cidade: tela.Olinda);
            var b = Abre();
            // Opens the filter panel, filters by Recife and "Exporta", then exports. The export
            // opens Export.aspx in a new window.
            b.Post(new Dictionary<string, string>(), button: M + "UcBarraFerramenta$btnFiltro");
            b.Post(new Dictionary<string, string> { { M + "ddlP" + T + "CIDADE", tela.Recife.ToString() }, { M + "txtP" + T + "NOME", "Exporta" } }, button: M + "btnPesquisa");
            b.Post(new Dictionary<string, string>(), button: M + "UcBarraFerramenta$btnExportar");
            Assert.Equal("Export.aspx", Aberto(b));
            // Every export holds the grid's table alone.
            for (int i = 0; i < 10; i++)
            {
                b.Get("Export.aspx");
                Assert.Equal("application/ms-excel", b.Response.Content.Headers.ContentType.MediaType);
                Assert.Contains("filename=" + T + ".xls", string.Join(";", b.Response.Content.Headers.GetValues("Content-Disposition")));
                Assert.Contains("<th scope=\"col\">Nome</th>", b.Html);
                // Only Recife's row is exported; the city appears by name, not by key.
                Assert.Contains("<td>Exporta Um</td><td>&nbsp;</td><td>&nbsp;</td><td>Recife</td>", b.Html);
                Assert.DoesNotContain("Exporta Dois", b.Html);
                Assert.Matches("(?s)^\\s*<div>\\s*<table[^>]*>.*</table>\\s*</div>\\s*$", b.Html);
            }
        }

        [Fact]
        public void PhotoIsUploadedShownSavedAndDownloadedWithTheSameBytes()
        {
            // A small fixed byte array decoded from base64, used both as the upload and as the
            // expected download.
            var foto = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
            Registro("Foto Um");
            var b = Abre();
            Busca(b, "Foto Um");
            Seleciona(b);
            // The upload button shows its modal through an Act.show script.
            b.Post(new Dictionary<string, string>(), button: M + "fup" + T + "FOTObtn");
            Assert.Contains(";Act.show('ctl00_MainContent_fup" + T + "FOTO_mpeUpload');", b.Html);
            b.Upload(M + "fup" + T + "FOTO$UpFile", "foto.png", foto);
            b.Post(new Dictionary<string, string>(), button: M + "fup" + T + "FOTO$btnConcluido");
            // The preview embeds the uploaded bytes unchanged as a data URI.
            Assert.Contains("src=\"data:image/jpeg;base64," + Convert.ToBase64String(foto) + "\"", b.Html);
            b.Post(new Dictionary<string, string>(), button: M + "btnSalvarMestre");
            // After saving, FOTO holds the name of the stored file, found under the Arquivos
            // folder.
            var salvo = (string)Coluna("FOTO", "Foto Um");
            Assert.True(File.Exists(Arquivo(salvo)));
            b.Post(new Dictionary<string, string>(), button: M + "dow" + T + "FOTO");
            // The download button's window.open path returns the very bytes uploaded.
            b.Get(Aberto(b));
            Assert.Equal(foto, b.Bytes);
            // Deleting the record deletes its stored photo.
            b.Get("CadastroMestreA.aspx?tela=" + tela.Cod);
            Busca(b, "Foto Um");
            Seleciona(b);
            b.Post(new Dictionary<string, string>(), button: M + "btnSim");
            Assert.False(File.Exists(Arquivo(salvo)));
        }

        static string Arquivo(string nome)
        {
            // Resolves a stored file two levels above the test's base directory, under
            // src/Arquivos.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "src", "Arquivos", nome);
        }

        [Fact]
        public void FileUploadFillsItsNameAndTheLocalDownloadReturnsIt()
        {
            // The apostrophe and the lowercased T make the name unique and exercise encoding, for
            // example "d'cad_xxxxxxxx.txt".
            string nome = "d'" + T.ToLower() + ".txt";
            var conteudo = System.Text.Encoding.UTF8.GetBytes("contrato " + T);
            Registro("Arquivo Um");
            var b = Abre();
            try
            {
                Busca(b, "Arquivo Um");
                Seleciona(b);
                b.Post(new Dictionary<string, string>(), button: M + "fup" + T + "ARQUIVObtn");
                b.Upload(M + "fup" + T + "ARQUIVO$UpFile", nome, conteudo);
                b.Post(new Dictionary<string, string>(), button: M + "fup" + T + "ARQUIVO$btnConcluido");
                // Concluding the upload fills the ARQUIVO textbox with the file's name, which
                // saving stores in the column.
                Assert.Equal(nome, Valor(b, "txt" + T + "ARQUIVO"));
                b.Post(new Dictionary<string, string>(), button: M + "btnSalvarMestre");
                Assert.Equal(nome, Coluna("ARQUIVO", "Arquivo Um"));
                b.Post(new Dictionary<string, string>(), button: M + "dow" + T + "ARQUIVO");
                // The local download URL carries the name url-encoded, so the apostrophe travels
                // as %27.
                Assert.Equal("Export.aspx?dow=1&tp=LOCAL&fl=" + HttpUtility.UrlEncode(nome), Aberto(b));
                b.Get(Aberto(b));
                Assert.Equal(conteudo, b.Bytes);
            }
            finally
            {
                // Deletes the stored file even when an assertion failed.
                File.Delete(Arquivo(nome));
            }
        }

        [Fact]
        public void DownloadOfAFileOutsideArquivosIsRefused()
        {
            var b = new Browser();
            b.Login("ADMIN", "admin");
            // The fl value climbs out of the files folder. The response must contain no
            // configuration content, only the not-found alert.
            b.Get("Export.aspx?dow=1&tp=LOCAL&fl=../Web.config");
            Assert.DoesNotContain("connectionStrings", b.Html);
            Assert.Contains("alert('Arquivo não encontrado.')", b.Html);
        }

        [Fact]
        public void LookupSearchesPagesSortsAndPicksIntoItsDropDown()
        {
            string lk = "lk" + T + "CLIENTE$gvLockup", grade = "lk" + T + "CLIENTE_gvLockup";
            var b = Abre();
            // The lookup shows ten rows a page, starting at Cliente 001.
            Assert.Equal(Enumerable.Range(1, 10).Select(i => "Cliente " + i.ToString("000")), Linhas(b, grade));
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Page$2" } }, M + lk);
            Assert.Equal("Cliente 011", Linhas(b, grade)[0]);
            // Sorting the same column twice gives descending order, so Cliente 120 comes first.
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Sort$NOME" } }, M + lk);
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Sort$NOME" } }, M + lk);
            Assert.Equal("Cliente 120", Linhas(b, grade)[0]);
            // "Cliente 05" matches 050 to 059, still in descending order.
            b.Post(new Dictionary<string, string> { { M + "lk" + T + "CLIENTE$txtPesquisa", "Cliente 05" } }, button: M + "lk" + T + "CLIENTE$btnPesquisar");
            Assert.Equal(Enumerable.Range(50, 10).Reverse().Select(i => "Cliente " + i.ToString("000")), Linhas(b, grade));
            // The second row of that page is Cliente 058. Picking it selects it in the form's
            // drop-down and hides the lookup modal.
            Seleciona(b, 1, lk);
            Assert.Equal("Cliente 058", Regex.Match(b.Html, "<option selected=\"selected\" value=\"\\d+\">([^<]*)</option>\\s*</select><input[^>]*btnLockupCLIENTE").Groups[1].Value);
            Assert.Matches(";Act.hide\\('ctl00_MainContent_modalLockupCLIENTE'\\);", b.Html);

            // The search panel's lookup fills the search panel's drop-down.
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$2" } }, M + "lkP" + T + "CLIENTE$gvLockup");
            Assert.Equal("Cliente 003", Regex.Match(b.Html, "<option selected=\"selected\" value=\"\\d+\">([^<]*)</option>\\s*</select><input[^>]*btnLockupPCLIENTE").Groups[1].Value);
            Assert.Equal("Cliente 058", Opcoes(b, "ddl" + T + "CLIENTE")[1]);
            Assert.Matches(";Act.hide\\('ctl00_MainContent_modalLockupPCLIENTE'\\);", b.Html);

            // A name with a quote is searched for like any other.
            b.Post(new Dictionary<string, string> { { M + "lk" + T + "CLIENTE$txtPesquisa", "O'Brien" } }, button: M + "lk" + T + "CLIENTE$btnPesquisar");
            Assert.Contains("Nenhum registro encontrado.", Regex.Match(b.Html, "id=\"ctl00_MainContent_" + grade + "\".*?</table>", RegexOptions.Singleline).Value);
            Assert.DoesNotContain("alert(", b.Html);

            // A search keeps to its rows, in their order, from page to page.
            b.Post(new Dictionary<string, string> { { M + "lk" + T + "CLIENTE$txtPesquisa", "Cliente 0" } }, button: M + "lk" + T + "CLIENTE$btnPesquisar");
            b.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Page$2" } }, M + lk);
            Assert.Equal("Cliente 089", Linhas(b, grade)[0]);
        }

        [Fact]
        public void SeededScreensOpenFromTheMenuAndSavedSettingsTakeEffect()
        {
            // The seeded screens come first: tests of other screens of these tables come later.
            Func<int, int> seed = t => Convert.ToInt32(Sql("SELECT MIN(COD) FROM ZTELA WHERE TABELA_MESTRE = @t", "@t", t));
            int avisos = seed(13), sistema = seed(15), usuarios = seed(16);
            var b = new Browser();
            b.Login("ADMIN", "admin");
            // Each menu link carries an extra "&t=" argument, HTML-encoded as "&amp;t=".
            foreach (var link in new[] { "CadastroMestreA.aspx?tela=" + avisos, "CadastroMestreA.aspx?tela=" + sistema, "CadastroMestreDetalheA.aspx?tela=" + usuarios })
                Assert.Contains("href=\"" + link + "&amp;t=", b.Html);
            b.Get("CadastroMestreA.aspx?tela=" + avisos);
            Assert.Contains(">Avisos</span>", b.Html);
            Assert.Contains("id=\"ctl00_MainContent_txtAVISOSDATA_EVENTO\"", b.Html);
            // Text areas come back with the indentation Mono writes into them: the row is put back as it was.
            object script = Sql("SELECT SCRIPT_CSS FROM ZSISTEMA"), home = Sql("SELECT TELA_HOME FROM ZSISTEMA"), principal = Sql("SELECT TELA_PRINCIPAL FROM ZSISTEMA");
            try
            {
                b.Get("CadastroMestreA.aspx?tela=" + sistema);
                Seleciona(b);
                Assert.Equal(Sql("SELECT NOME FROM ZSISTEMA"), Valor(b, "txtZSISTEMANOME"));
                // The saved script must then appear on the Default page, proving the setting takes
                // effect.
                b.Post(new Dictionary<string, string> { { M + "txtZSISTEMASCRIPT_CSS", "var cad11 = '" + T + "';" } }, button: M + "btnSalvarMestre");
                Assert.Contains("Informação salva com sucesso!", b.Html);
                b.Get("Default.aspx");
                Assert.Contains("var cad11 = '" + T + "';", b.Html);
            }
            finally
            {
                // Writes back all three saved values in one update, so other tests see the system
                // row unchanged.
                Sql("UPDATE ZSISTEMA SET SCRIPT_CSS = @s, TELA_HOME = @h, TELA_PRINCIPAL = @p", "@s", script, "@h", home, "@p", principal);
            }
        }
    }
}
