using System;
using System.Collections.Generic;
using System.Linq;
using Gestor.Classes;
using Xunit;
using static Gestor.Tests.Stack;

namespace Gestor.Tests
{
    /// <summary>Rules of the layer-1 types (screen metadata, records, relations) against the stand-in database.</summary>
    public class Layer1Tests
    {
        static readonly string Cs = Stack.ConnectionString;

        static int Tabela(string nome)
        {
            return Insere("INSERT INTO ZTABELAS (NOME) VALUES (@n)", "@n", nome);
        }

        static int Campo(int tabela, int ficha, string nome, int tipo, int ordem, bool restrito = false)
        {
            return Insere("INSERT INTO ZCAMPOS (COD_TABELA, COD_FICHA, NOME_CAMPO, NOME_CAPTION, TIPO_CAMPO, VISIVEL, EDITAVEL, PESQUISAVEL, RESTRITO, ORDEM) " +
                "VALUES (@t, @f, @n, @c, @k, 1, 1, 1, @r, @o)", "@t", tabela, "@f", ficha, "@n", nome, "@c", "Cap " + nome, "@k", tipo, "@r", restrito, "@o", ordem);
        }

        static void Limpa(int tabela, string fisica)
        {
            Sql("DELETE FROM ZCAMPOS WHERE COD_TABELA = @t", "@t", tabela);
            Sql("DELETE FROM ZFICHAS_CAMPOS WHERE COD_TABELA = @t", "@t", tabela);
            Sql("DELETE FROM ZTABELAS WHERE COD = @t", "@t", tabela);
            if (fisica != null) Sql("DROP TABLE [" + fisica + "]");
        }

        static campos_dados Entrada(string nome, string valor)
        {
            return new campos_dados { NOME_CAMPO = nome, VALOR = valor };
        }

        static string Valor(List<campos_dados> l, string nome)
        {
            return l.Single(c => c.NOME_CAMPO.Equals(nome, StringComparison.OrdinalIgnoreCase)).VALOR;
        }

        const string Colunas = "(COD INT IDENTITY(1,1) PRIMARY KEY, NOME NVARCHAR(100) NULL, CIDADE INT NULL, ATIVO BIT NULL, " +
            "PESSOA INT NULL, NASCIMENTO DATETIME NULL, SALARIO DECIMAL(12,2) NULL, OBS NVARCHAR(MAX) NULL, SENHA NVARCHAR(50) NULL)";

        [Fact]
        public void RecordOfEveryFieldKindIsSavedReadBackAndDeleted()
        {
            string nome = "T1_" + Unico();
            Sql("CREATE TABLE [" + nome + "] " + Colunas);
            int tab = Tabela(nome);
            try
            {
                Campo(tab, 0, "COD", (int)tipo_campo.TEXTO, 0);
                Campo(tab, 0, "NOME", (int)tipo_campo.TEXTO, 1);
                Campo(tab, 0, "CIDADE", (int)tipo_campo.LISTA, 2);
                Campo(tab, 0, "ATIVO", (int)tipo_campo.BIT, 3);
                Campo(tab, 0, "PESSOA", (int)tipo_campo.ENUM_E_REL, 4);
                Campo(tab, 0, "NASCIMENTO", (int)tipo_campo.DATA, 5);
                Campo(tab, 0, "SALARIO", (int)TpCampos.valor, 6);
                Campo(tab, 0, "OBS", (int)TpCampos.rico, 7);
                Campo(tab, 0, "SENHA", (int)TpCampos.senha, 8);

                var dados = new campos_dados();
                var entradas = new List<campos_dados> {
                    Entrada("COD", ""), Entrada("NOME", "Maria d'Ávila"), Entrada("CIDADE", "7"), Entrada("ATIVO", "True"),
                    Entrada("PESSOA", "2"), Entrada("NASCIMENTO", "2024-03-15"), Entrada("SALARIO", "1234.50"),
                    Entrada("OBS", "linha 1\nlinha 2"), Entrada("SENHA", "s3nh@") };
                int cod = dados.SalvarDados(entradas, nome, 1, Cs, false);
                Assert.True(cod > 0);

                List<campos_dados> lidos = dados.Get_Dados(nome, cod, Cs);
                Assert.Equal(cod.ToString(), Valor(lidos, "COD"));
                Assert.Equal("Maria d'Ávila", Valor(lidos, "NOME"));
                Assert.Equal("7", Valor(lidos, "CIDADE"));
                Assert.Equal("True", Valor(lidos, "ATIVO"));
                Assert.Equal("2", Valor(lidos, "PESSOA"));
                Assert.Equal("2024-03-15", Valor(lidos, "NASCIMENTO").Substring(0, 10));
                Assert.Equal(1234.5m, decimal.Parse(Valor(lidos, "SALARIO")));
                Assert.Equal("linha 1\nlinha 2", Valor(lidos, "OBS"));
                Assert.Equal("s3nh@", Valor(lidos, "SENHA"));
                Assert.Equal((int)tipo_campo.DATA, lidos.Single(c => c.NOME_CAMPO == "NASCIMENTO").TIPO_CAMPO);
                Assert.Equal((int)TpCampos.valor, lidos.Single(c => c.NOME_CAMPO == "SALARIO").TIPO_CAMPO);

                List<campos_dados> colunas = dados.Get_Campos(nome, Cs);
                Assert.Equal(9, colunas.Count);
                Assert.All(colunas, c => Assert.Null(c.VALOR));
                Assert.Equal((int)tipo_campo.BIT, colunas.Single(c => c.NOME_CAMPO == "ATIVO").TIPO_CAMPO);

                dados.ExcluirDados(Cs, cod, nome);
                Assert.Empty(dados.Get_Dados(nome, cod, Cs));
            }
            finally
            {
                Limpa(tab, nome);
            }
        }

        [Fact]
        public void SavingWithCodUpdatesGivenValuesKeepsTheOthersAndStoresEmptyAsNull()
        {
            string nome = "T1_" + Unico();
            Sql("CREATE TABLE [" + nome + "] " + Colunas);
            try
            {
                int cod = Insere("INSERT INTO [" + nome + "] (NOME, ATIVO, SALARIO, SENHA) VALUES ('Antes', 1, 10.25, 'guardada')");
                var dados = new campos_dados();
                // The screens leave VALOR null for what they do not show (here SENHA): it is kept.
                int salvo = dados.SalvarDados(new List<campos_dados> {
                    Entrada("COD", cod.ToString()), Entrada("NOME", "Depois"), Entrada("ATIVO", "False"),
                    Entrada("SALARIO", ""), Entrada("SENHA", null), Entrada("NAO_EXISTE", "x") }, nome, 1, Cs, false);
                Assert.Equal(cod, salvo);

                List<campos_dados> lidos = dados.Get_Dados(nome, cod, Cs);
                Assert.Equal("Depois", Valor(lidos, "NOME"));
                Assert.Equal("False", Valor(lidos, "ATIVO"));
                Assert.Equal("", Valor(lidos, "SALARIO"));
                Assert.Equal("guardada", Valor(lidos, "SENHA"));
                Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM [" + nome + "]")));
            }
            finally
            {
                Sql("DROP TABLE [" + nome + "]");
            }
        }

        [Fact]
        public void RelationValuesComeWithAndWithoutFilter()
        {
            string nome = "T1_" + Unico();
            Sql("CREATE TABLE [" + nome + "] (COD INT IDENTITY(1,1) PRIMARY KEY, DESCRICAO NVARCHAR(50) NULL, GRUPO INT NULL)");
            int tab = Tabela(nome);
            try
            {
                int campo = Campo(tab, 0, "DESCRICAO", (int)tipo_campo.TEXTO, 1);
                int c = Insere("INSERT INTO [" + nome + "] (DESCRICAO, GRUPO) VALUES ('Charlie', 1)");
                int a = Insere("INSERT INTO [" + nome + "] (DESCRICAO, GRUPO) VALUES ('Alfa', 2)");
                int b = Insere("INSERT INTO [" + nome + "] (DESCRICAO, GRUPO) VALUES ('Bravo', 1)");
                var rel = new valores_relacionamento();

                List<valores_relacionamento> todos = rel.Get_Relacionamentos(tab, campo, "", Cs);
                Assert.Equal(new[] { "Alfa", "Bravo", "Charlie" }, todos.Select(v => v.TEXTO).ToArray());
                Assert.Equal(new[] { a, b, c }, todos.Select(v => v.VALOR).ToArray());
                Assert.Equal(3, rel.Get_Relacionamentos(tab, campo, null, Cs).Count);

                List<valores_relacionamento> grupo1 = rel.Get_Relacionamentos(tab, campo, "[" + nome + "].GRUPO = 1", Cs);
                Assert.Equal(new[] { b, c }, grupo1.Select(v => v.VALOR).ToArray());
                Assert.Equal(new[] { "Bravo" }, rel.Get_Relacionamentos(tab, campo, string.Format("COD = {0}", b), Cs).Select(v => v.TEXTO).ToArray());

                // A filter whose @parameter the screen has not filled yet gives no rows.
                Assert.Empty(rel.Get_Relacionamentos(tab, campo, "GRUPO = @GRUPO", Cs));
            }
            finally
            {
                Limpa(tab, nome);
            }
        }

        [Fact]
        public void ScreenOfATableComesWithItsGroupsAndFields()
        {
            string nome = "T1_" + Unico();
            int tab = Tabela(nome);
            int tela = 0;
            try
            {
                tela = Insere("INSERT INTO ZTELA (NOME, TIPO_TELA, MENU, TABELA_MESTRE, TITULO_MESTRE, FILTRO, EXIBE_PESQUISA, EXIBE_CADASTRO) " +
                    "VALUES (@n, 1, 99, @t, 'Clientes', 'COD_USER = USUARIOINFO.COD', 1, 0)", "@n", "Tela " + nome, "@t", tab);
                int dados = Insere("INSERT INTO ZFICHAS_CAMPOS (COD_TABELA, NOME, ORDEM) VALUES (@t, 'Dados', 2)", "@t", tab);
                int geral = Insere("INSERT INTO ZFICHAS_CAMPOS (COD_TABELA, NOME, ORDEM) VALUES (@t, 'Principal', 1)", "@t", tab);
                Campo(tab, dados, "OBS", (int)TpCampos.rico, 2);
                Campo(tab, dados, "SALARIO", (int)TpCampos.valor, 1, true);
                Campo(tab, geral, "NOME", (int)tipo_campo.TEXTO, 1);

                Tela t = new Tela().Get_tela(tela, Cs);
                Assert.Equal("Tela " + nome, t.NOME);
                Assert.Equal(1, t.TIPO_TELA);
                Assert.Equal(tab, t.TABELA_MESTRE);
                Assert.Equal(nome, t.NOME_TB_MESTRE);
                Assert.Equal("Clientes", t.TITULO_MESTRE);
                Assert.Equal("COD_USER = USUARIOINFO.COD", t.FILTRO);
                Assert.True(t.EXIBE_PESQUISA);
                Assert.False(t.EXIBE_CADASTRO);
                Assert.Contains(new Tela().Get_alltelas(Cs, "MENU = 99"), x => x.COD == tela);

                List<ficha_tab_campos> fichas = new ficha_tab_campos().Get_allfichas(t.TABELA_MESTRE, Cs);
                Assert.Equal(new[] { "Principal", "Dados" }, fichas.Select(f => f.NOME).ToArray());
                Assert.Equal(new[] { "NOME" }, fichas[0].CAMPOS.Select(c => c.NOME_CAMPO).ToArray());
                Assert.Equal(new[] { "SALARIO", "OBS" }, fichas[1].CAMPOS.Select(c => c.NOME_CAMPO).ToArray());
                Assert.Equal((int)TpCampos.valor, fichas[1].CAMPOS[0].TIPO_CAMPO);
                Assert.True(fichas[1].CAMPOS[0].VISIVEL);

                List<ficha_tab_campos> livres = new ficha_tab_campos().Get_allfichas(tab, Cs, "AND (C.RESTRITO <>1 OR C.RESTRITO IS NULL)");
                Assert.Equal(new[] { "OBS" }, livres[1].CAMPOS.Select(c => c.NOME_CAMPO).ToArray());

                Assert.Equal(3, new campo_tela().Get_allcampos(tab, Cs).Count);
                Assert.Equal((int)TpCampos.rico, new campo_tela().Get_campoByNome("OBS", nome, Cs).TIPO_CAMPO);
                Assert.Null(new campo_tela().Get_campoByNome("NAO_EXISTE", nome, Cs).NOME_CAMPO);
            }
            finally
            {
                Sql("DELETE FROM ZTELA WHERE COD = @c", "@c", tela);
                Limpa(tab, null);
            }
        }

        [Fact]
        public void ScreenForAUserCarriesItsGrantOrIsNull()
        {
            string nome = "T1_" + Unico();
            int tela = Insere("INSERT INTO ZTELA (NOME, TIPO_TELA) VALUES (@n, 2)", "@n", nome);
            try
            {
                Assert.Null(new Tela().Get_TelaByUser(tela, 424242, Cs));
                Insere("INSERT INTO ZCONTROLE_ACESSO (COD_TELA, COD_USUARIO, PERMITE_INCLUIR, PERMITE_ALTERAR, PERMITE_EXCLUIR) VALUES (@t, 424242, 1, 0, 1)", "@t", tela);
                Tela t = new Tela().Get_TelaByUser(tela, 424242, Cs);
                Assert.Equal(tela, t.COD);
                Assert.True(t.PERMITE_INCLUIR);
                Assert.False(t.PERMITE_ALTERAR);
                Assert.True(t.PERMITE_EXCLUIR);
                Assert.Contains(new Tela().Get_alltelas(Cs, "COD IN(SELECT COD_TELA FROM ZCONTROLE_ACESSO WHERE COD_USUARIO = 424242)"), x => x.COD == tela);
            }
            finally
            {
                Sql("DELETE FROM ZCONTROLE_ACESSO WHERE COD_TELA = @t", "@t", tela);
                Sql("DELETE FROM ZTELA WHERE COD = @t", "@t", tela);
            }
        }
    }
}
