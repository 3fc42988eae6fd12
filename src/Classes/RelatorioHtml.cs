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
            return Carrega(SqlMeta.Tabela(connectionString, Selecao + SqlMeta.E(filtro) + " ORDER BY R.NOME"));
        }

        /// <summary>Só os relatórios que o usuário pode abrir.</summary>
        public List<RelatorioHtml> GetRelatoriosUsuario(int codUsuario, string connectionString, string filtro)
        {
            return Carrega(SqlMeta.Tabela(connectionString,
                Selecao + " AND R.COD IN (SELECT A.COD_RELATORIO FROM ZRELATORIO_HTML_ACESSO A WHERE A.COD_USUARIO = @usuario)"
                + SqlMeta.E(filtro) + " ORDER BY R.NOME",
                "@usuario", codUsuario));
        }

        private static List<RelatorioHtml> Carrega(DataTable dt)
        {
            List<RelatorioHtml> lista = new List<RelatorioHtml>();
            foreach (DataRow r in dt.Rows)
            {
                lista.Add(new RelatorioHtml
                {
                    COD = SqlMeta.I(r, "COD"),
                    NOME = SqlMeta.S(r, "NOME") ?? "",
                    HTML = SqlMeta.S(r, "HTML") ?? "",
                    VIEW_BD = SqlMeta.I(r, "VIEW_BD").ToString(),
                    NOME_VIEW = SqlMeta.S(r, "NOME_VIEW") ?? "",
                    TIPO_REL = (tipo_relatorio)SqlMeta.I(r, "TIPO_REL")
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
            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT * FROM ZVISAO_PARAMETRO WHERE 1=1" + SqlMeta.E(filtro) + " ORDER BY COD").Rows)
            {
                lista.Add(new ParametroView
                {
                    PARAMETRO = SqlMeta.S(r, "PARAMETRO") ?? "",
                    NOME_TELA = SqlMeta.S(r, "NOME_TELA") ?? "",
                    TIPOEB = SqlMeta.I(r, "TIPOEB"),
                    TAMANHO = SqlMeta.I(r, "TAMANHO"),
                    OBRIGATORIO = SqlMeta.B(r, "OBRIGATORIO"),
                    TABELA_REL = SqlMeta.I(r, "TABELA_REL"),
                    CAMPO_REL = SqlMeta.I(r, "CAMPO_REL"),
                    FILTRO_RELACAO = SqlMeta.S(r, "FILTRO_RELACAO") ?? "",
                    VALORES = SqlMeta.S(r, "VALORES") ?? ""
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
            DataTable dt = SqlMeta.Visao(connectionString, nomeView, valores);
            if (dt.Rows.Count > 0)
            {
                foreach (DataColumn col in dt.Columns)
                {
                    lista.Add(new TagValores { TAG = "{" + col.ColumnName + "}", VALOR = SqlMeta.Exibe(dt.Rows[0][col]) });
                }
            }
            return lista;
        }
    }
}
