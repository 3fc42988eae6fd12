/*
 * Exercises screen bindings to web-service methods end to end. Each test builds a throwaway screen
 * over a new table through Tela and registers ZWS_TELA bindings with their parameter and return
 * mappings. It then opens the screen as ADMIN, posts the form and reads field values and alert
 * texts from the returned HTML. Tela's Dispose removes its metadata rows and drops the table, so
 * every test holds it in a using block. Rows a test adds outside Tela are removed in its own
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>Teste_WS_2 and the screens' web-service processes, against the SOAP stand-in under /ws (service 1 of the seed).</summary>
    public class WebServiceTests
    {
        const string M = "ctl00$MainContent$";
        /// <summary>
        /// Method numbers of service 1, written into a binding's SERVICO column by Ws.
        /// </summary>
        const int Testar = 1, Calcular = 2, Listar = 3, Falhar = 4;

        static List<string> Alertas(string html)
        {
            return Regex.Matches(html, @"alert\('(.*?)'\);").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }

        /// <summary>A CadastroMestreA screen over a new table; fields are "NAME" (text) or "NAME:type" (3 check box, 19 drop-down fed by a lookup).</summary>
        sealed class Tela : IDisposable
        {
            /// <summary>
            /// Eight uppercased hex characters of a fresh GUID keep runs from colliding. T also
            /// prefixes every control ID, as in "txt" + T + "NOME".
            /// </summary>
            public readonly string T = "WS_" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            public readonly int Tabela, Cod;
            public readonly Browser B = new Browser();

            public Tela(params string[] campos)
            {
                // A field without ":" is type 1 (text), and "ITEM:19" gives 19. A non-numeric
                // suffix makes int.Parse throw.
                var tipos = campos.Select(c => c.Contains(":") ? int.Parse(c.Split(':')[1]) : 1).ToArray();
                var nomes = campos.Select(c => c.Split(':')[0]).ToArray();
                // Type 3 becomes BIT, 19 becomes INT and anything else NVARCHAR(100). Field names
                // are concatenated unquoted, so they must be valid column names.
                Sql("CREATE TABLE [" + T + "] (COD INT IDENTITY(1,1) PRIMARY KEY" + string.Concat(nomes.Select((n, i) =>
                    ", " + n + (tipos[i] == 3 ? " BIT NULL" : tipos[i] == 19 ? " INT NULL" : " NVARCHAR(100) NULL"))) + ")");
                Tabela = Insere("INSERT INTO ZTABELAS (NOME) VALUES (@n)", "@n", T);
                // Dispose later deletes ZTELA and ZTABELAS by COD using Cod and Tabela, so these
                // must be the keys of the rows inserted here.
                Cod = Insere("INSERT INTO ZTELA (NOME, TIPO_TELA, TABELA_MESTRE, TITULO_MESTRE, EXIBE_PESQUISA, EXIBE_CADASTRO) VALUES (@n, 1, @t, @n, 1, 1)", "@n", T, "@t", Tabela);
                int ficha = Insere("INSERT INTO ZFICHAS_CAMPOS (COD_TABELA, NOME, ORDEM) VALUES (@t, 'Dados', 1)", "@t", Tabela);
                // For Tela("NOME") this inserts COD at ORDEM -1 and NOME at ORDEM 0, both editable
                // and not searchable.
                for (int i = -1; i < nomes.Length; i++)   // -1: COD, which names the record to delete
                    Sql("INSERT INTO ZCAMPOS (COD_TABELA, COD_FICHA, NOME_CAMPO, NOME_CAPTION, TIPO_CAMPO, VISIVEL, EDITAVEL, PESQUISAVEL, ORDEM) VALUES (@t, @f, @n, @n, @k, 1, 1, 0, @o)",
                        "@t", Tabela, "@f", ficha, "@n", i < 0 ? "COD" : nomes[i], "@k", i < 0 ? 1 : tipos[i], "@o", i);
            }

            /// <summary>A binding of the screen to a method, run when the ZWS_TELA flag quando is set (PROCESSO: a button).</summary>
            public int Ws(string quando, int metodo, int ws = 1)
            {
                // quando is concatenated as a column name and only that flag is set to 1. The
                // binding is named after it, for example "PROCESSO2" for Calcular.
                return Insere("INSERT INTO ZWS_TELA (NOME, TELA, TABELA, WS, SERVICO, " + quando + ") VALUES (@n, @c, @t, @w, @s, 1)",
                    "@n", quando + metodo, "@c", Cod, "@t", Tabela, "@w", ws, "@s", metodo);
            }

            public void Param(int ws, string parametro, string campo, bool daTela)
            {
                // When daTela is false, CAMPO is sent as text. The tests rely on a bracketed name
                // such as "[NOME]" inside that text being replaced by the named value.
                Sql("INSERT INTO ZWS_TELA_PARAMETRO (WS_TELA, PARAMETRO, CAMPO, PARAMETRO_TELA) VALUES (@w, @p, @c, @d)", "@w", ws, "@p", parametro, "@c", campo, "@d", daTela);
            }

            public void Ret(int ws, string retorno, bool msg, string campo = null, bool lista = false, string camposLista = null, string bloco = null, string separador = null)
            {
                // msg shows the returned value as an alert and campo names the control that
                // receives it. With lista, camposLista names each item's columns, bloco maps
                // columns onto fields and separador splits the items.
                Sql("INSERT INTO ZWS_TELA_RETORNO (WS_TELA, PARAM_RETORNO, EXIBIR_MSG_RET, ISLISTA, ATU_PARAM_TELA, CAMPOS_LISTA, ATU_BLOCK_TELA, SEPARADOR_LISTA) VALUES (@w, @r, @m, @l, @c, @cl, @b, @s)",
                    "@w", ws, "@r", retorno, "@m", msg, "@l", lista, "@c", campo, "@cl", camposLista, "@b", bloco, "@s", separador);
            }

            public string Abre()
            {
                // Logs in again on the same browser before each open, then returns the screen's
                // HTML.
                B.Login("ADMIN", "admin");
                return B.Get("CadastroMestreA.aspx?tela=" + Cod);
            }

            public void Dispose()
            {
                // Children go first: parameters and returns are deleted through their bindings,
                // fields and tabs before the screen and table rows. The physical table is dropped
                // last.
                Sql("DELETE FROM ZWS_TELA_PARAMETRO WHERE WS_TELA IN (SELECT COD FROM ZWS_TELA WHERE TELA = @c); " +
                    "DELETE FROM ZWS_TELA_RETORNO WHERE WS_TELA IN (SELECT COD FROM ZWS_TELA WHERE TELA = @c); DELETE FROM ZWS_TELA WHERE TELA = @c; " +
                    "DELETE FROM ZCAMPOS WHERE COD_TABELA = @t; DELETE FROM ZFICHAS_CAMPOS WHERE COD_TABELA = @t; DELETE FROM ZTELA WHERE COD = @c; " +
                    "DELETE FROM ZTABELAS WHERE COD = @t", "@c", Cod, "@t", Tabela);
                Sql("DROP TABLE [" + T + "]");
            }
        }

        [Fact]
        public void TesteWsInvokesMethodOneOfServiceOne()
        {
            var b = new Browser();
            b.Login("ADMIN", "admin");
            b.Get("Teste_WS_2.aspx");
            // No fields are posted, so the call uses whatever the page pre-fills. The expected
            // answer quotes a one-character argument.
            b.Post(new Dictionary<string, string>(), button: M + "btnInvocar");
            Assert.Contains("<TestarResult>Teste recebido: '?' | 1 caractere(s)", b.Form()[M + "txtResult"]);
        }

        [Fact]
        public void SavingSendsTheNamedFieldsAndWritesTheAnswerIntoFieldsBlocksAndOneMessage()
        {
            using (var t = new Tela("NOME", "VALOR1", "VALOR2", "MAIUSCULO", "TOTAL", "BLOQUEADO:3", "INICIAIS", "TAMANHO"))
            {
                int ws = t.Ws("EXEC_SALVAR_REGISTRO", Calcular);
                foreach (var p in new[] { "NOME", "VALOR1", "VALOR2" }) t.Param(ws, p, p, true);
                t.Ret(ws, "MAIUSCULO", false, "txt" + t.T + "MAIUSCULO");
                t.Ret(ws, "TOTAL", false, "txt" + t.T + "TOTAL");
                t.Ret(ws, "MENSAGEM", true);
                t.Ret(ws, "BLOQUEADO", false, "chk" + t.T + "BLOQUEADO");
                // Items are split on ";" and each has columns INI, TAM and TOT. INICIAIS takes INI
                // and TAMANHO takes TAM.
                t.Ret(ws, "BLOCO", false, null, true, "(INI,TAM,TOT)", "INICIAIS=INI, TAMANHO=TAM", ";");
                t.Abre();
                string txt = M + "txt" + t.T;
                // Values use decimal commas, so "60,50" plus "45" is expected back as "105,50" in
                // TOTAL. The seven-character name gives TAMANHO "7" and initials "AB".
                var html = t.B.Post(new Dictionary<string, string> { { txt + "NOME", "Ana bia" }, { txt + "VALOR1", "60,50" }, { txt + "VALOR2", "45" } }, button: M + "btnSalvarMestre");

                var f = t.B.Form();
                Assert.Equal("ANA BIA", f[txt + "MAIUSCULO"]);
                Assert.Equal("105,50", f[txt + "TOTAL"]);
                // The check box's name appearing among the form values is taken as it being
                // checked.
                Assert.True(f.ContainsKey(M + "chk" + t.T + "BLOQUEADO"));
                Assert.Equal("AB", f[txt + "INICIAIS"]);
                Assert.Equal("7", f[txt + "TAMANHO"]);
                // Only MENSAGEM was mapped with msg true, so exactly one alert is expected.
                Assert.Single(Alertas(html), a => a.Contains("Calculado para ANA"));
            }
        }

        [Fact]
        public void BindingsRunOnOpeningInsertingEditingAndDeleting()
        {
            using (var t = new Tela("NOME"))
            {
                // Each entry is "flag column:literal NOME value". The edit binding's "[NOME]"
                // pulls the selected record's name into the message.
                foreach (var quando in new[] { "ABRIR_TELA:abrir", "INSERIR_REGISTRO:inserir", "EDITAR_REGISTRO:editar [NOME]", "EXCLUIR_REGISTRO:excluir" })
                {
                    int ws = t.Ws("EXEC_" + quando.Split(':')[0], Calcular);
                    t.Param(ws, "NOME", quando.Split(':')[1], false);
                    t.Ret(ws, "MENSAGEM", true);
                }
                // The row is inserted directly so the search has a record to select.
                Sql("INSERT INTO [" + t.T + "] (NOME) VALUES ('Rita')");
                var vazio = new Dictionary<string, string>();

                // VALOR1 and VALOR2 are never sent, so every message ends "0,00 + 0,00 = 0,00".
                // The order matters: open, search, select row 0 to edit, confirm delete, then
                // start a new record.
                Assert.Contains(" Calculado para ABRIR: 0,00 + 0,00 = 0,00", Alertas(t.Abre()));
                t.B.Post(vazio, button: M + "UcBarraFerramenta$btnPesquisar");
                Assert.Contains(" Calculado para EDITAR RITA: 0,00 + 0,00 = 0,00", Alertas(t.B.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$0" } }, target: M + "gvDados")));
                Assert.Contains(" Calculado para EXCLUIR: 0,00 + 0,00 = 0,00", Alertas(t.B.Post(vazio, button: M + "btnSim")));
                Assert.Contains(" Calculado para INSERIR: 0,00 + 0,00 = 0,00", Alertas(t.B.Post(vazio, button: M + "UcBarraFerramenta$btnNovoMestre")));
            }
        }

        [Fact]
        public void LookupFedByTheServiceListsItsRowsAndPickingOneSetsTheDropDown()
        {
            using (var t = new Tela("ITEM:19"))
            {
                // FILTRO and QTD are literals, so the service lists four rows for the filter text.
                int ws = t.Ws("EXEC_ABRIR_TELA", Listar);
                t.Param(ws, "FILTRO", "ana", false);
                t.Param(ws, "QTD", "4", false);
                t.Ret(ws, "ITEM", false, "ddl" + t.T + "ITEM", true, "(COD,NOME,DESCRICAO)");

                // The quote in the service's text comes back entity-encoded inside the lookup
                // grid.
                Assert.Contains("<td>Linha 4 de 4 para o filtro &#39;ana&#39;</td>", t.Abre());
                // Select$2 picks the third row, whose code 3 and text "ANA 3" must then appear in
                // the drop-down.
                t.B.Post(new Dictionary<string, string> { { "__EVENTARGUMENT", "Select$2" } }, target: M + "lk" + t.T + "ITEM$gvLockup");
                Assert.Contains(">ANA 3</option>", t.B.Html);
                Assert.Equal("3", t.B.Form()[M + "ddl" + t.T + "ITEM"]);
            }
        }

        [Fact]
        public void ProcessPassesTheTypedNameToItsViewAndToItsProcedureAfterTheCall()
        {
            using (var t = new Tela("NOME"))
            {
                // _V returns the upper-cased argument as NOMEV, and _R stores both of its
                // arguments joined by " / " in the screen's table.
                Sql("CREATE PROCEDURE [" + t.T + "_V] @N NVARCHAR(100) AS SELECT UPPER(@N) AS NOMEV");
                Sql("CREATE PROCEDURE [" + t.T + "_R] @N NVARCHAR(100), @M NVARCHAR(100) AS INSERT INTO [" + t.T + "] (NOME) VALUES (@N + ' / ' + @M)");
                try
                {
                    int ws = t.Ws("PROCESSO", Calcular);
                    // NOME_FUNCAO runs before the call with the screen's NOME. Its NOMEV column
                    // feeds the "[NOMEV]" parameter. NOME_FUNC_RET runs afterwards with the
                    // screen's NOME and the returned MAIUSCULO.
                    Sql("UPDATE ZWS_TELA SET NOME_FUNCAO = @v, PARAM_FUNCAO = '(NOME)', NOME_FUNCAO_RET = @r, PARAM_FUNC_RET = '([NOME],MAIUSCULO)' WHERE COD = @w",
                        "@v", "[" + t.T + "_V]", "@r", "[" + t.T + "_R]", "@w", ws);
                    t.Param(ws, "NOME", "[NOMEV]", false);
                    t.Ret(ws, "MENSAGEM", true);
                    t.Abre();
                    var html = t.B.Post(new Dictionary<string, string> { { M + "txt" + t.T + "NOME", "Ana O'Brien" } }, target: M + "btnOpcWs" + ws);

                    Assert.Equal(new[] { " Calculado para ANA O\\u0027BRIEN: 0,00 + 0,00 = 0,00" }, Alertas(html));
                    Assert.Equal("Ana O'Brien / ANA O'BRIEN", Sql("SELECT NOME FROM [" + t.T + "]"));
                }
                finally
                {
                    // The procedures are dropped even when an assertion fails, before Tela's
                    // Dispose drops the table.
                    Sql("DROP PROCEDURE [" + t.T + "_V]; DROP PROCEDURE [" + t.T + "_R]");
                }
            }
        }

        [Fact]
        public void ScreenOptionAndProcessWithTheSameCodeBothShowAndTheProcessRuns()
        {
            using (var t = new Tela("NOME"))
            {
                // The same explicit key goes into ZWS_TELA and ZOPCOES_TELA, taken from a high
                // random range to stay clear of identity values. IDENTITY_INSERT is switched per
                // table because SQL Server allows it on only one table at a time.
                int k = new Random().Next(700000, 800000);
                Sql("SET IDENTITY_INSERT ZWS_TELA ON; INSERT INTO ZWS_TELA (COD, NOME, TELA, TABELA, WS, SERVICO, PROCESSO) VALUES (@k, 'Calcular', @c, @t, 1, @s, 1); " +
                    "SET IDENTITY_INSERT ZWS_TELA OFF; SET IDENTITY_INSERT ZOPCOES_TELA ON; INSERT INTO ZOPCOES_TELA (COD, COD_TELA, NOME, SALVAR_ANTES, SALVAR_DEPOIS) " +
                    "VALUES (@k, @c, 'Opcao', 0, 0); SET IDENTITY_INSERT ZOPCOES_TELA OFF", "@k", k, "@c", t.Cod, "@t", t.Tabela, "@s", Calcular);
                try
                {
                    t.Param(k, "NOME", "NOME", true);
                    t.Ret(k, "MENSAGEM", true);
                    Assert.Contains(">Opcao</a>", t.Abre());
                    Assert.Contains(">Calcular</a>", t.B.Html);
                    var nome = new Dictionary<string, string> { { M + "txt" + t.T + "NOME", "Ana" } };
                    // Both links render, and posting btnOpcWs with the shared code must run the
                    // process.
                    Assert.Equal(new[] { " Calculado para ANA: 0,00 + 0,00 = 0,00" }, Alertas(t.B.Post(nome, target: M + "btnOpcWs" + k)));
                }
                finally { Sql("DELETE FROM ZOPCOES_TELA WHERE COD = @k", "@k", k); }
            }
        }

        [Fact]
        public void FaultOrUnreachableServiceLeavesTheScreenUsableAndSaysSo()
        {
            // A second service whose URL the test expects to be unreachable, with a Testar method
            // of its own.
            int fora = Insere("INSERT INTO ZWEBSERVICE (NOME, URL, NAMESPACE) VALUES ('WS fora', 'http://127.0.0.1:9/ws/Servico.asmx', 'http://gestor.local/ws/')");
            int metodo = Insere("INSERT INTO ZWEBSERVICE_METODO (WS, NOME) VALUES (@w, 'Testar')", "@w", fora);
            try
            {
                using (var t = new Tela("NOME"))
                {
                    // Four processes: the failing method fed the name as MOTIVO, the unreachable
                    // service, a normal calculation, and a calculation whose NOME comes only from
                    // "[NOME]".
                    int falha = t.Ws("PROCESSO", Falhar), semRede = t.Ws("PROCESSO", metodo, fora), calculo = t.Ws("PROCESSO", Calcular), semValor = t.Ws("PROCESSO", Calcular);
                    t.Param(falha, "MOTIVO", "NOME", true);
                    t.Param(semValor, "NOME", "[NOME]", false);
                    t.Ret(semValor, "MENSAGEM", true);
                    t.Param(semRede, "CTESTE", "x", false);
                    t.Param(calculo, "NOME", "NOME", true);
                    t.Ret(calculo, "MENSAGEM", true);
                    t.Abre();
                    var nome = new Dictionary<string, string> { { M + "txt" + t.T + "NOME", "sem estoque" } };

                    // A fault is expected to surface as one alert with the HTTP status, and a
                    // refused connection as one alert mentioning Connect. The normal call
                    // afterwards shows the screen still works.
                    Assert.Contains("(500)", Assert.Single(Alertas(t.B.Post(nome, target: M + "btnOpcWs" + falha))));
                    Assert.Contains("Connect", Assert.Single(Alertas(t.B.Post(nome, target: M + "btnOpcWs" + semRede))));
                    Assert.Equal(new[] { " Calculado para SEM ESTOQUE: 0,00 + 0,00 = 0,00" }, Alertas(t.B.Post(nome, target: M + "btnOpcWs" + calculo)));
                    var vazio = new Dictionary<string, string> { { M + "txt" + t.T + "NOME", "" } };
                    // An empty field leaves "[NOME]" without a value, so one alert reports the
                    // missing parameter in place of the calculation.
                    Assert.Equal(new[] { "Não foi encontrado valor no parâmetro \\u0027NOME\\u0027" }, Alertas(t.B.Post(vazio, target: M + "btnOpcWs" + semValor)));
                }
            }
            finally
            {
                // This runs after Tela's Dispose, so the bindings that point at this service are
                // already gone.
                Sql("DELETE FROM ZWEBSERVICE_METODO WHERE WS = @w; DELETE FROM ZWEBSERVICE WHERE COD = @w", "@w", fora);
            }
        }
    }
}
