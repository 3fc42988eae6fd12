using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// Relatório HTML (ZRELATORIO_HTML, apelido R): modelo com marcas {COLUNA} preenchidas pela
    /// visão NOME_VIEW; acesso por usuário em ZRELATORIO_HTML_ACESSO.
    /// </summary>
    [Serializable]
    public class RelatorioHtml
    {
        public int COD { get; set; }
        public string NOME { get; set; } = "";
        public string HTML { get; set; } = "";
        /// <summary>Código que agrupa os parâmetros da visão (ZVISAO_PARAMETRO.VISAO).</summary>
        public string VIEW_BD { get; set; } = "0";
        public string NOME_VIEW { get; set; } = "";
        public tipo_relatorio TIPO_REL { get; set; }
        public List<ParametroView> PARAMETROS { get; set; } = new List<ParametroView>();
        public List<TagValores> TAGVALORES { get; set; } = new List<TagValores>();

        private const string Selecao = "SELECT R.COD, R.NOME, R.HTML, R.VIEW_BD, R.NOME_VIEW, R.TIPO_REL FROM ZRELATORIO_HTML R WHERE 1=1";

        /// <summary>Todos os relatórios que atendem ao filtro (ex.: "R.MENU=3").</summary>
        public List<RelatorioHtml> GetRelatorios(string connectionString, string filtro)
        {
            return Carrega(SqlParte3.Tabela(connectionString, Selecao + SqlParte3.E(filtro) + " ORDER BY R.NOME"));
        }

        /// <summary>Só os relatórios que o usuário pode abrir.</summary>
        public List<RelatorioHtml> GetRelatoriosUsuario(int codUsuario, string connectionString, string filtro)
        {
            return Carrega(SqlParte3.Tabela(connectionString,
                Selecao + " AND R.COD IN (SELECT A.COD_RELATORIO FROM ZRELATORIO_HTML_ACESSO A WHERE A.COD_USUARIO = @usuario)"
                + SqlParte3.E(filtro) + " ORDER BY R.NOME",
                SqlParte3.Param("@usuario", codUsuario)));
        }

        private static List<RelatorioHtml> Carrega(DataTable dt)
        {
            List<RelatorioHtml> lista = new List<RelatorioHtml>();
            foreach (DataRow r in dt.Rows)
            {
                lista.Add(new RelatorioHtml
                {
                    COD = SqlParte3.Inteiro(r, "COD"),
                    NOME = SqlParte3.Texto(r, "NOME"),
                    HTML = SqlParte3.Texto(r, "HTML"),
                    VIEW_BD = SqlParte3.Inteiro(r, "VIEW_BD").ToString(),
                    NOME_VIEW = SqlParte3.Texto(r, "NOME_VIEW"),
                    TIPO_REL = (tipo_relatorio)SqlParte3.Inteiro(r, "TIPO_REL")
                });
            }
            return lista;
        }
    }

    /// <summary>Parâmetro pedido na tela antes de rodar a visão (ZVISAO_PARAMETRO).</summary>
    [Serializable]
    public class ParametroView
    {
        public string PARAMETRO { get; set; } = "";
        public string NOME_TELA { get; set; } = "";
        /// <summary>ebTipoDado.</summary>
        public int TIPOEB { get; set; }
        public int TAMANHO { get; set; }
        public bool OBRIGATORIO { get; set; }
        public int TABELA_REL { get; set; }
        public int CAMPO_REL { get; set; }
        public string FILTRO_RELACAO { get; set; } = "";
        /// <summary>Opções fixas "1=OPCAO 1;2=OPCAO 2".</summary>
        public string VALORES { get; set; } = "";

        /// <summary>Parâmetros que atendem ao filtro (ex.: "VISAO=3"), na ordem de cadastro.</summary>
        public List<ParametroView> GetParametros(string connectionString, string filtro)
        {
            List<ParametroView> lista = new List<ParametroView>();
            foreach (DataRow r in SqlParte3.Tabela(connectionString,
                "SELECT * FROM ZVISAO_PARAMETRO WHERE 1=1" + SqlParte3.E(filtro) + " ORDER BY COD").Rows)
            {
                lista.Add(new ParametroView
                {
                    PARAMETRO = SqlParte3.Texto(r, "PARAMETRO"),
                    NOME_TELA = SqlParte3.Texto(r, "NOME_TELA"),
                    TIPOEB = SqlParte3.Inteiro(r, "TIPOEB"),
                    TAMANHO = SqlParte3.Inteiro(r, "TAMANHO"),
                    OBRIGATORIO = SqlParte3.Booleano(r, "OBRIGATORIO"),
                    TABELA_REL = SqlParte3.Inteiro(r, "TABELA_REL"),
                    CAMPO_REL = SqlParte3.Inteiro(r, "CAMPO_REL"),
                    FILTRO_RELACAO = SqlParte3.Texto(r, "FILTRO_RELACAO"),
                    VALORES = SqlParte3.Texto(r, "VALORES")
                });
            }
            return lista;
        }
    }

    /// <summary>Marca do modelo HTML e o valor que a substitui.</summary>
    [Serializable]
    public class TagValores
    {
        public string TAG { get; set; } = "";
        public string VALOR { get; set; } = "";

        /// <summary>
        /// Roda a visão do relatório (com a lista de valores dos parâmetros, se houver) e devolve,
        /// para cada coluna da primeira linha, a marca {COLUNA} e o seu valor.
        /// </summary>
        public List<TagValores> GetTagsValores(int codRelatorio, string nomeView, string valores, string connectionString)
        {
            List<TagValores> lista = new List<TagValores>();
            if (string.IsNullOrWhiteSpace(nomeView))
            {
                return lista;
            }
            DataTable dt = SqlParte3.Visao(connectionString, nomeView, valores);
            if (dt.Rows.Count > 0)
            {
                foreach (DataColumn col in dt.Columns)
                {
                    lista.Add(new TagValores { TAG = "{" + col.ColumnName + "}", VALOR = SqlParte3.Texto(dt.Rows[0][col]) });
                }
            }
            return lista;
        }
    }
}
