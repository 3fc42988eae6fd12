using System;
using System.Linq;
using Gestor.Classes;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>Rules of the report, slip, balance-sheet and bank-return layer (issue 9).</summary>
    public class Layer3Tests
    {
        static readonly string Cs = Stack.ConnectionString;
        readonly string marca = "L3" + Guid.NewGuid().ToString("N").Substring(0, 12);
        readonly string competencia = "12/" + new Random().Next(2100, 2999);

        static int Cod(string tabela, string coluna, string valor)
        {
            return Convert.ToInt32(Sql("SELECT COD FROM " + tabela + " WHERE " + coluna + " = @v", "@v", valor));
        }

        // A cedente and an apartment of this test; returns (cedente, apartment).
        Tuple<int, int> Condominio(string sufixo = "")
        {
            Sql("INSERT INTO CEDENTES (NOME_CEDENTE, CNPJ_CEDENTE, COD_BANCO, AGENCIA, CONTA, DV, CARTEIRA, ESPECIE) VALUES (@n, '11222333000181', 104, '1234', '123456', '7', 'SR', 'DM')", "@n", marca);
            int cedente = Cod("CEDENTES", "NOME_CEDENTE", marca);
            Sql("INSERT INTO INSTRUCOES_BOLETO (COD_CEDENTE, INSTRUCAO, VALOR, VALOR_DIA) VALUES (@c, '1-Juros ao dia', 0.33, 1)", "@c", cedente);
            return Tuple.Create(cedente, Apartamento(sufixo));
        }

        int Apartamento(string sufixo)
        {
            Sql("INSERT INTO APARTAMENTOS (DESCRICAO, NOME_SACADO, CPF_SACADO, ENDERECO, CIDADE, UF) VALUES (@d, 'Ana Souza', '12345678909', 'Rua A, 10 - Ap 101', 'Recife', 'PE')", "@d", marca + sufixo);
            return Cod("APARTAMENTOS", "DESCRICAO", marca + sufixo);
        }

        static void Titulo(int cedente, int ap, string competencia, DateTime vencimento, decimal valor, string nossoNumero = null, bool pago = false)
        {
            Sql("INSERT INTO CONTAS_RECEBER (COD_AP, COD_CEDENTE, COMPETENCIA, VENCIMENTO, VALOR, NOSSO_NUMERO, PAGO) VALUES (@a, @c, @m, @v, @valor, @nn, @p)",
                "@a", ap, "@c", cedente, "@m", competencia, "@v", vencimento, "@valor", valor, "@nn", nossoNumero, "@p", pago);
        }

        void ApagaCondominio()
        {
            Sql("DELETE FROM CONTAS_RECEBER WHERE COD_AP IN (SELECT COD FROM APARTAMENTOS WHERE DESCRICAO LIKE @m)", "@m", marca + "%");
            Sql("DELETE FROM INSTRUCOES_BOLETO WHERE COD_CEDENTE IN (SELECT COD FROM CEDENTES WHERE NOME_CEDENTE = @m)", "@m", marca);
            Sql("DELETE FROM APARTAMENTOS WHERE DESCRICAO LIKE @m", "@m", marca + "%");
            Sql("DELETE FROM CEDENTES WHERE NOME_CEDENTE = @m", "@m", marca);
        }

        [Fact]
        public void SlipsAreThoseOfTheApartmentAndMonth()
        {
            try
            {
                var c = Condominio();
                int outro = Apartamento("B");
                Titulo(c.Item1, c.Item2, competencia, new DateTime(2091, 5, 10), 100m);
                Titulo(c.Item1, c.Item2, competencia, new DateTime(2091, 5, 20), 150m);
                Titulo(c.Item1, c.Item2, "01/2091", new DateTime(2091, 1, 10), 999m);
                Titulo(c.Item1, outro, competencia, new DateTime(2091, 5, 10), 888m);

                var boletos = new DadosBoleto().Get_Boletos(competencia, c.Item2.ToString(), Cs, "", "", "", "", false);

                Assert.Equal(new[] { 100m, 150m }, boletos.Select(b => b.VALOR).ToArray());
                Assert.All(boletos, b => Assert.Equal("Ana Souza", b.SACADO.NOME));
                Assert.All(boletos, b => Assert.Equal(104, b.COD_BANCO));
                Assert.All(boletos, b => Assert.Equal("1-Juros ao dia", b.INSTRUCOES.Single().INSTRUCAO));
            }
            finally { ApagaCondominio(); }
        }

        [Fact]
        public void PaidSlipIsNotListed()
        {
            try
            {
                var c = Condominio();
                Titulo(c.Item1, c.Item2, competencia, new DateTime(2091, 5, 10), 100m, null, true);

                Assert.Empty(new DadosBoleto().Get_Boletos(competencia, c.Item2.ToString(), Cs, "", "", "", "", false));
            }
            finally { ApagaCondominio(); }
        }

        [Fact]
        public void FeeIssuesANewSlipForTheApartment()
        {
            try
            {
                var c = Condominio();
                Titulo(c.Item1, c.Item2, competencia, new DateTime(2091, 5, 10), 100m);

                var taxa = new DadosBoleto().Get_Boletos(competencia, c.Item2.ToString(), Cs, "25/05/2091", "35.50", "Taxa de mudança", "", true).Single();

                Assert.Equal(35.50m, taxa.VALOR);
                Assert.Equal("Taxa de mudança", taxa.OBSERVACAO);
                Assert.Equal(new DateTime(2091, 5, 25), taxa.VENCIMENTO);
                Assert.Equal("24" + taxa.COD.ToString().PadLeft(15, '0'), taxa.NOSSO_NUM);
                Assert.Equal(2, new DadosBoleto().Get_Boletos(competencia, c.Item2.ToString(), Cs, "", "", "", "", false).Count);
            }
            finally { ApagaCondominio(); }
        }

        [Fact]
        public void RedatedSlipKeepsItsValueAndGetsTheNewDueDate()
        {
            try
            {
                var c = Condominio();
                Titulo(c.Item1, c.Item2, competencia, new DateTime(2091, 5, 10), 100m);
                var boleto = new DadosBoleto().Get_Boletos(competencia, c.Item2.ToString(), Cs, "", "", "", "", false).Single();

                boleto.Get_BoletoAtiazado(boleto.COD, "20/05/2091", Cs);

                Assert.Equal(new DateTime(2091, 5, 20), boleto.VENCIMENTO);
                Assert.Equal(100m, boleto.VALOR);
                Assert.Equal("Ana Souza", boleto.SACADO.NOME);
            }
            finally { ApagaCondominio(); }
        }

        [Fact]
        public void BalanceSheetHasTheLinesOfItsMonth()
        {
            try
            {
                Sql("INSERT INTO BALANCETE_RECEITAS (COMPETENCIA, DESCRICAO_RECEITA, COMP_RECEITA, VR_RECEITA) VALUES (@m, 'Condomínio', '11/2090', 5000.00)", "@m", competencia);
                Sql("INSERT INTO BALANCETE_RECEITAS (COMPETENCIA, DESCRICAO_RECEITA, COMP_RECEITA, VR_RECEITA) VALUES (@m, 'Multas', '11/2090', 120.50)", "@m", competencia);
                Sql("INSERT INTO BALANCETE_DESPESAS (COMPETENCIA, DESCRICAO_DESPESA, COMP_DESPESA, VR_DESPESA) VALUES (@m, 'Energia', '11/2090', 800.00)", "@m", competencia);
                Sql("INSERT INTO BALANCETE_DESPESAS (COMPETENCIA, DESCRICAO_DESPESA, COMP_DESPESA, VR_DESPESA) VALUES (@m, @d, '11/2090', 1.00)", "@m", "01/2091", "@d", marca);

                var balancete = new Balancete();
                balancete.Get_Balancete(competencia, Cs, "");

                Assert.Equal(new[] { "Condomínio", "Multas" }, balancete.LISTARECEITAS.Select(r => r.DESCRICAO_RECEITA).ToArray());
                Assert.Equal(5120.50m, balancete.LISTARECEITAS.Sum(r => r.VR_RECEITA));
                Assert.Equal("Energia", balancete.LISTADESPESAS.Single().DESCRICAO_DESPESA);
                Assert.Equal(800m, balancete.LISTADESPESAS.Single().VR_DESPESA);
            }
            finally
            {
                Sql("DELETE FROM BALANCETE_RECEITAS WHERE COMPETENCIA = @m", "@m", competencia);
                Sql("DELETE FROM BALANCETE_DESPESAS WHERE COMPETENCIA = @m OR DESCRICAO_DESPESA = @d", "@m", competencia, "@d", marca);
            }
        }

        [Fact]
        public void ReturnLineSettlesItsTitle()
        {
            string nn = "24" + new Random().Next(100000000, 999999999).ToString().PadLeft(15, '0');
            try
            {
                var c = Condominio();
                Titulo(c.Item1, c.Item2, competencia, new DateTime(2091, 5, 10), 100m, nn);

                var linha = new Retorno240 { NOSSONUMERO = nn, DATAPAGAMENTO = new DateTime(2091, 5, 9), VALORPAGO = 99.90m };

                Assert.True(linha.BaixaTituloRetorno(Cs));
                Assert.True(Convert.ToBoolean(Sql("SELECT PAGO FROM CONTAS_RECEBER WHERE NOSSO_NUMERO = @nn", "@nn", nn)));
                Assert.Equal(99.90m, Convert.ToDecimal(Sql("SELECT VALOR_PAGO FROM CONTAS_RECEBER WHERE NOSSO_NUMERO = @nn", "@nn", nn)));
                Assert.Equal(new DateTime(2091, 5, 9), Convert.ToDateTime(Sql("SELECT DATA_PAGAMENTO FROM CONTAS_RECEBER WHERE NOSSO_NUMERO = @nn", "@nn", nn)));
            }
            finally { ApagaCondominio(); }
        }

        [Fact]
        public void ReturnLineFindsATitleStoredWithoutModalityAndZeros()
        {
            string numero = new Random().Next(100000000, 999999999).ToString();
            try
            {
                var c = Condominio();
                Titulo(c.Item1, c.Item2, competencia, new DateTime(2091, 5, 10), 100m, numero);

                Assert.True(new Retorno240 { NOSSONUMERO = "24" + numero.PadLeft(15, '0'), DATAPAGAMENTO = DateTime.Today, VALORPAGO = 100m }.BaixaTituloRetorno(Cs));
                Assert.True(Convert.ToBoolean(Sql("SELECT PAGO FROM CONTAS_RECEBER WHERE NOSSO_NUMERO = @nn", "@nn", numero)));
            }
            finally { ApagaCondominio(); }
        }

        [Fact]
        public void UnknownNossoNumeroIsReportedAsNotFound()
        {
            string nn = "29" + (DateTime.Now.Ticks % 1000000000000000L).ToString().PadLeft(15, '0');
            var linha = new Retorno240 { NOSSONUMERO = nn, DATAPAGAMENTO = DateTime.Today, VALORPAGO = 1m };

            Assert.False(linha.BaixaTituloRetorno(Cs));
        }

        [Fact]
        public void HtmlReportTagsAreReplacedByTheViewValues()
        {
            string visao = "V_" + marca;
            try
            {
                Sql("CREATE VIEW " + visao + " AS SELECT 'Ana Souza' AS NOME, 101 AS APTO");
                Sql("INSERT INTO ZRELATORIO_HTML (NOME, HTML, VIEW_BD, NOME_VIEW, TIPO_REL) VALUES (@n, '<p>{NOME} - Ap {APTO}</p>', 0, @v, @t)",
                    "@n", marca, "@v", visao, "@t", (int)tipo_relatorio.HTML);
                int cod = Cod("ZRELATORIO_HTML", "NOME", marca);

                var rpt = new RelatorioHtml().GetRelatorios(Cs, "R.COD = " + cod).Single();
                string html = rpt.HTML;
                foreach (var tag in new TagValores().GetTagsValores(rpt.COD, rpt.NOME_VIEW, "", Cs))
                    html = html.Replace(tag.TAG, tag.VALOR);

                Assert.Equal(tipo_relatorio.HTML, rpt.TIPO_REL);
                Assert.Equal("<p>Ana Souza - Ap 101</p>", html);
            }
            finally
            {
                Sql("DELETE FROM ZRELATORIO_HTML WHERE NOME = @n", "@n", marca);
                Sql("DROP VIEW " + visao);
            }
        }

        [Fact]
        public void HtmlReportWithParametersCallsItsProcedureWithTheValues()
        {
            string proc = "P_" + marca;
            try
            {
                Sql("CREATE PROCEDURE " + proc + " @nome NVARCHAR(50), @apto INT AS SELECT @nome AS NOME, @apto + 1 AS PROXIMO");

                var tags = new TagValores().GetTagsValores(0, proc, "'Ana',101", Cs);

                Assert.Equal("Ana", tags.Single(t => t.TAG == "{NOME}").VALOR);
                Assert.Equal("102", tags.Single(t => t.TAG == "{PROXIMO}").VALOR);
            }
            finally { Sql("DROP PROCEDURE " + proc); }
        }

        [Fact]
        public void HtmlReportsOfAUserAreOnlyThoseHeMayOpen()
        {
            try
            {
                Sql("INSERT INTO ZRELATORIO_HTML (NOME, MENU) VALUES (@n, 900001)", "@n", marca + "A");
                Sql("INSERT INTO ZRELATORIO_HTML (NOME, MENU) VALUES (@n, 900001)", "@n", marca + "B");
                int a = Cod("ZRELATORIO_HTML", "NOME", marca + "A");
                Sql("INSERT INTO ZRELATORIO_HTML_ACESSO (COD_RELATORIO, COD_USUARIO) VALUES (@r, 900002)", "@r", a);
                string filtro = "R.NOME LIKE '" + marca + "%'";

                Assert.Equal(2, new RelatorioHtml().GetRelatorios(Cs, filtro).Count);
                Assert.Equal(marca + "A", new RelatorioHtml().GetRelatoriosUsuario(900002, Cs, filtro).Single().NOME);
                Assert.Empty(new RelatorioHtml().GetRelatoriosUsuario(900003, Cs, filtro));
            }
            finally
            {
                Sql("DELETE FROM ZRELATORIO_HTML_ACESSO WHERE COD_USUARIO = 900002");
                Sql("DELETE FROM ZRELATORIO_HTML WHERE NOME LIKE @n", "@n", marca + "%");
            }
        }

        [Fact]
        public void ReportDataIsReadWithItsParameterSubstituted()
        {
            try
            {
                Sql("INSERT INTO ZRELATORIO_RPT (DESCRICAO, ARQUIVORPT, VISAOBD) VALUES (@n, 'x.rdlc', @sql)",
                    "@n", marca, "@sql", "SELECT DESCRICAO, ARQUIVORPT FROM ZRELATORIO_RPT WHERE DESCRICAO = '[DESC]'");
                int cod = Cod("ZRELATORIO_RPT", "DESCRICAO", marca);
                Sql("INSERT INTO ZRELATORIO_RPT_PARAMETRO (RELATORIO, NOMEPARAMETRO, PARAMETRO, TIPOTELA) VALUES (@r, 'Descrição', '[DESC]', @t)",
                    "@r", cod, "@t", (int)Util_Relatorio.Tipo_Campo._texto);

                var rel = new RelatorioRPT().Get_RelatorioRPT(Cs, "COD = " + cod).Single();
                foreach (var p in rel.PARAMETROS)
                    rel.VISAOBD = rel.VISAOBD.Replace(p.PARAMETRO, marca);
                var dados = rel.GetDados(Cs, rel.VISAOBD).Tables[0];

                Assert.Equal((int)Util_Relatorio.Tipo_Campo._texto, rel.PARAMETROS.Single().TIPOTELA);
                Assert.Equal("x.rdlc", dados.Rows.Cast<System.Data.DataRow>().Single()["ARQUIVORPT"]);
            }
            finally
            {
                Sql("DELETE FROM ZRELATORIO_RPT_PARAMETRO WHERE RELATORIO IN (SELECT COD FROM ZRELATORIO_RPT WHERE DESCRICAO = @n)", "@n", marca);
                Sql("DELETE FROM ZRELATORIO_RPT WHERE DESCRICAO = @n", "@n", marca);
            }
        }
    }
}
