using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using Gestor.Classes;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    public class WebUtilTests
    {
        class Recipiente : Panel, INamingContainer { }

        [Fact]
        public void FindCtrSearchesDepthFirstThroughNamingContainers()
        {
            var raiz = new Panel();
            var recipiente = new Recipiente { ID = "uc" };
            var interno = new Label { ID = "alvo" };
            recipiente.Controls.Add(new Panel());
            ((Panel)recipiente.Controls[0]).Controls.Add(interno);
            raiz.Controls.Add(recipiente);
            raiz.Controls.Add(new TextBox { ID = "alvo" });

            Assert.Same(interno, new WebUtil().FindCtr(raiz.Controls, "alvo", null, false));
        }

        [Fact]
        public void FindCtrReturnsTheDefaultWhenNoControlHasTheId()
        {
            var raiz = new Panel();
            raiz.Controls.Add(new TextBox { ID = "txtA" });
            var padrao = new Button();

            Assert.Same(padrao, new WebUtil().FindCtr(raiz.Controls, "btnNada", padrao, false));
        }

        [Fact]
        public void TrocaCaracterLeavesAValidIdUnchanged()
        {
            Assert.Equal("modalLockupCOD_CLIENTE2", new WebUtil().TrocaCaracter("modalLockupCOD_CLIENTE2"));
        }

        [Fact]
        public void TrocaCaracterMakesAStableValidIdFromFreeText()
        {
            var web = new WebUtil();
            string id = web.TrocaCaracter("2ª Via: Relatório de Ação");

            Assert.Equal("_2a_Via__Relatorio_de_Acao", id);
            Assert.Equal(id, web.TrocaCaracter(id));
        }

        static UpdatePanel PainelPesquisa(params Control[] controles)
        {
            var up = new UpdatePanel { ID = "upPesquisa" };
            var painel = new Panel();
            foreach (var c in controles)
                painel.Controls.Add(c);
            up.ContentTemplateContainer.Controls.Add(painel);
            return up;
        }

        static ListControl Lista(ListControl lista, string id, params string[] selecionados)
        {
            lista.ID = id;
            foreach (var v in new[] { "", "0", "1", "2", "3", "5" })
                lista.Items.Add(new ListItem("item " + v, v));
            foreach (var v in selecionados)
                lista.Items.FindByValue(v).Selected = true;
            return lista;
        }

        [Fact]
        public void MontaPesquisaBuildsTheWhereOfTheFilledSearchFields()
        {
            var up = PainelPesquisa(
                new TextBox { ID = "txtPCLIENTESNOME", Text = "O'Brien" },
                new TextBox { ID = "txtPCLIENTESEMAIL", Text = "" },
                Lista(new DropDownList(), "ddlPCLIENTESCIDADE", "5"),
                Lista(new RadioButtonList(), "chkPCLIENTESATIVO", "0"),
                Lista(new RadioButtonList(), "chkPCLIENTESVIP", "2"),
                Lista(new CheckBoxList(), "chklPCLIENTESTIPO", "1", "3"),
                new TextBox { ID = "txtPICLIENTESNASCIMENTO", Text = "01/02/2020" },
                new TextBox { ID = "txtPFCLIENTESNASCIMENTO", Text = "31/12/2020" },
                new TextBox { ID = "txtPIOUTRAIDADE", Text = "7" });

            string where = new WebUtil().MontaPesquisa(ref up, "CLIENTES", Stack.ConnectionString);

            Assert.Equal("[NOME] LIKE '%O''Brien%' AND [CIDADE] = 5 AND ([ATIVO] = 0 OR [ATIVO] IS NULL)"
                + " AND [TIPO] IN (1, 3) AND [NASCIMENTO] >= '2020-02-01' AND [NASCIMENTO] < '2021-01-01' ", where);
        }

        [Fact]
        public void MontaPesquisaIsEmptyWhenNothingIsFilled()
        {
            var up = PainelPesquisa(
                new TextBox { ID = "txtPCLIENTESCPF", Text = "___.___.___-__" },
                Lista(new DropDownList(), "ddlPCLIENTESCIDADE"),
                Lista(new RadioButtonList(), "chkPCLIENTESATIVO", "2"),
                new TextBox { ID = "txtPICLIENTESNASCIMENTO", Text = "__/__/____" });

            Assert.Equal("", new WebUtil().MontaPesquisa(ref up, "CLIENTES", Stack.ConnectionString));
        }

        [Fact]
        public void MessageBoxNeverThrows()
        {
            ComumWeb.HandlerMessager.MessageBox(null, "x");
            ComumWeb.HandlerMessager.MessageBox(new Page(), "it's \"quoted\"\r\n</script>");
        }
    }

    /// <summary>The grid SELECT of a screen, against the stand-in: tables and metadata made here and dropped after.</summary>
    public class WebUtilGradeTests : IDisposable
    {
        readonly int cidades, clientes, sp, rj;

        static int Campo(int tabela, string nome, int tipo, int ordem, bool visivel = true, int tabelaRel = 0, int campoRel = 0)
        {
            return Insere("INSERT INTO ZCAMPOS (COD_TABELA, NOME_CAMPO, NOME_CAPTION, TIPO_CAMPO, VISIVEL, TABELA_REL, CAMPO_REL, ORDEM) VALUES (@T, @N, @C, @K, @V, @TR, @CR, @O)",
                "@T", tabela, "@N", nome, "@C", "Legenda " + nome, "@K", tipo, "@V", visivel, "@TR", tabelaRel, "@CR", campoRel, "@O", ordem);
        }

        public WebUtilGradeTests()
        {
            Dispose();
            Sql("CREATE TABLE WU_CIDADES (COD INT IDENTITY(1,1) PRIMARY KEY, DESCRICAO NVARCHAR(100) NULL)");
            Sql("CREATE TABLE WU_CLIENTES (COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NULL, SENHA NVARCHAR(50) NULL, OCULTO NVARCHAR(50) NULL, CIDADE INT NULL)");
            cidades = Insere("INSERT INTO ZTABELAS (NOME) VALUES ('WU_CIDADES')");
            clientes = Insere("INSERT INTO ZTABELAS (NOME) VALUES ('WU_CLIENTES')");
            Campo(cidades, "COD", 1, 1);
            int descricao = Campo(cidades, "DESCRICAO", 1, 2);
            Campo(clientes, "COD", 1, 1);
            Campo(clientes, "ROTULO", 0, 2);
            Campo(clientes, "NOME", 1, 3);
            Campo(clientes, "SENHA", 12, 4);
            Campo(clientes, "OCULTO", 1, 5, false);
            Campo(clientes, "CIDADE", 2, 6, true, cidades, descricao);
            Sql("INSERT INTO ZRELACIONAMENTOS (TABELA_MESTRE, TABELA_DETALHE, COLUNA) VALUES (@M, @D, 'CIDADE')", "@M", cidades, "@D", clientes);
            sp = Insere("INSERT INTO WU_CIDADES (DESCRICAO) VALUES (N'São Paulo')");
            rj = Insere("INSERT INTO WU_CIDADES (DESCRICAO) VALUES (N'Niterói')");
            Sql("INSERT INTO WU_CLIENTES (NOME, SENHA, CIDADE) VALUES ('Ana', 'x', @C)", "@C", sp);
            Sql("INSERT INTO WU_CLIENTES (NOME, SENHA, CIDADE) VALUES ('Bia', 'y', @C)", "@C", rj);
        }

        public void Dispose()
        {
            Sql("DELETE FROM ZRELACIONAMENTOS WHERE COLUNA = 'CIDADE' AND TABELA_DETALHE IN (SELECT COD FROM ZTABELAS WHERE NOME = 'WU_CLIENTES')");
            Sql("DELETE FROM ZCAMPOS WHERE COD_TABELA IN (SELECT COD FROM ZTABELAS WHERE NOME IN ('WU_CIDADES', 'WU_CLIENTES'))");
            Sql("DELETE FROM ZTABELAS WHERE NOME IN ('WU_CIDADES', 'WU_CLIENTES')");
            Sql("DROP TABLE IF EXISTS WU_CLIENTES");
            Sql("DROP TABLE IF EXISTS WU_CIDADES");
        }

        static DataTable Consulta(string sql)
        {
            var dt = new DataTable();
            new SqlDataAdapter(sql, Stack.ConnectionString).Fill(dt);
            return dt;
        }

        [Fact]
        public void MontaSelectGridSelectsTheVisibleColumnsAndRelatedText()
        {
            string select = new WebUtil().MontaSelectGrid(0, tipo_cadastro.Mestre, Stack.ConnectionString, "WU_CLIENTES", "", false);

            Assert.Equal("SELECT [WU_CLIENTES].[COD], [WU_CLIENTES].[NOME] AS [NOME], (SELECT R.[DESCRICAO] FROM [WU_CIDADES] R"
                + " WHERE R.[COD] = [WU_CLIENTES].[CIDADE]) AS [CIDADE] FROM [WU_CLIENTES] ", select);
            Assert.Equal(0, Consulta(select + " WHERE 1=0").Rows.Count);
            Assert.Equal("Niterói", Consulta(select + "WHERE NOME = 'Bia'").Rows[0]["CIDADE"]);
        }

        [Fact]
        public void MontaSelectGridOfADetailSelectsTheRowsOfItsMaster()
        {
            string select = new WebUtil().MontaSelectGrid(sp, tipo_cadastro.detalhe, Stack.ConnectionString, "WU_CIDADES", "WU_CLIENTES", false);

            Assert.EndsWith(" FROM [WU_CLIENTES] WHERE [CIDADE] = " + sp + " ", select);
            var linhas = Consulta(select);
            Assert.Equal(1, linhas.Rows.Count);
            Assert.Equal("Ana", linhas.Rows[0]["NOME"]);
        }

        [Fact]
        public void MontaPesquisaWhereRunsAfterTheGridSelect()
        {
            var up = new UpdatePanel();
            var cidade = new DropDownList { ID = "ddlPWU_CLIENTESCIDADE" };
            cidade.Items.Add("");
            cidade.Items.Add(new ListItem("Niterói", rj.ToString()) { Selected = true });
            up.ContentTemplateContainer.Controls.Add(new TextBox { ID = "txtPWU_CLIENTESNOME", Text = "a" });
            up.ContentTemplateContainer.Controls.Add(cidade);
            var web = new WebUtil();

            // As the pages join them: SELECT + " WHERE " + search + "AND " + screen filter.
            string sql = web.MontaSelectGrid(0, tipo_cadastro.pesquisa, Stack.ConnectionString, "WU_CLIENTES", "", false)
                + " WHERE " + web.MontaPesquisa(ref up, "WU_CLIENTES", Stack.ConnectionString) + "AND COD > 0";

            var linhas = Consulta(sql);
            Assert.Equal(1, linhas.Rows.Count);
            Assert.Equal("Bia", linhas.Rows[0]["NOME"]);
        }
    }
}
