using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// Relatório RDLC (ZRELATORIO_RPT) com seus parâmetros (ZRELATORIO_RPT_PARAMETRO).
    /// </summary>
    [Serializable]
    public class RelatorioRPT
    {
        public int COD { get; set; }
        public string DESCRICAO { get; set; } = "";
        /// <summary>Arquivo .rdlc em ~/Arquivos/.</summary>
        public string ARQUIVORPT { get; set; } = "";
        /// <summary>SQL do relatório; contém os PARAMETRO dos parâmetros, trocados pela página (fora de aspas, por parâmetros do SQL).</summary>
        public string VISAOBD { get; set; } = "";
        public List<ParametroRPT> PARAMETROS { get; set; } = new List<ParametroRPT>();

        /// <summary>Relatórios que atendem ao filtro (predicado SQL sem WHERE, ex.: "MENU=3").</summary>
        public List<RelatorioRPT> Get_RelatorioRPT(string connectionString, string filtro)
        {
            List<RelatorioRPT> lista = new List<RelatorioRPT>();
            DataTable dt = SqlMeta.Tabela(connectionString,
                "SELECT COD, DESCRICAO, ARQUIVORPT, VISAOBD FROM ZRELATORIO_RPT WHERE 1=1" + SqlMeta.E(filtro) + " ORDER BY DESCRICAO");
            foreach (DataRow r in dt.Rows)
            {
                RelatorioRPT rel = new RelatorioRPT
                {
                    COD = SqlMeta.I(r, "COD"),
                    DESCRICAO = SqlMeta.S(r, "DESCRICAO") ?? "",
                    ARQUIVORPT = SqlMeta.S(r, "ARQUIVORPT") ?? "",
                    VISAOBD = SqlMeta.S(r, "VISAOBD") ?? ""
                };
                foreach (DataRow p in SqlMeta.Tabela(connectionString,
                    "SELECT * FROM ZRELATORIO_RPT_PARAMETRO WHERE RELATORIO = @rel ORDER BY COD", "@rel", rel.COD).Rows)
                {
                    rel.PARAMETROS.Add(new ParametroRPT
                    {
                        NOMEPARAMETRO = SqlMeta.S(p, "NOMEPARAMETRO") ?? "",
                        PARAMETRO = SqlMeta.S(p, "PARAMETRO") ?? "",
                        TIPOTELA = SqlMeta.I(p, "TIPOTELA"),
                        MASCARA = SqlMeta.I(p, "MASCARA"),
                        TAMANHO = SqlMeta.I(p, "TAMANHO"),
                        TABELA_REL = SqlMeta.I(p, "TABELA_REL"),
                        CAMPO_REL = SqlMeta.I(p, "CAMPO_REL"),
                        FILTRO_RELACAO = SqlMeta.S(p, "FILTRO_RELACAO") ?? ""
                    });
                }
                lista.Add(rel);
            }
            return lista;
        }

        /// <summary>
        /// Troca em VISAOBD a marca do parâmetro item pelo valor: fora de aspas pelo parâmetro do SQL @P e a
        /// posição do item, cujo par nome, valor vai para valores; dentro de um texto entre aspas pelo valor com
        /// as aspas dobradas.
        /// </summary>
        public void TrocaParametro(ParametroRPT item, string valor, List<object> valores)
        {
            string nome = "@P" + PARAMETROS.IndexOf(item);
            string[] trechos = VISAOBD.Split('\'');
            for (int i = 0; i < trechos.Length; i += 2) trechos[i] = trechos[i].Replace(item.PARAMETRO, nome);
            valores.AddRange(new object[] { nome, valor });
            VISAOBD = string.Join("'", trechos).Replace(item.PARAMETRO, valor.Replace("'", "''"));
        }

        /// <summary>Roda o SQL do relatório (marcas já trocadas pela página) com os parâmetros dados em pares nome, valor.</summary>
        public DataSet GetDados(string connectionString, string sql, params object[] parametros)
        {
            DataSet ds = new DataSet("DataSet1");
            ds.Tables.Add(SqlMeta.Tabela(connectionString, sql, parametros));
            return ds;
        }
    }

    /// <summary>Parâmetro de um relatório RDLC.</summary>
    [Serializable]
    public class ParametroRPT
    {
        public string NOMEPARAMETRO { get; set; } = "";
        /// <summary>Marca trocada pelo valor digitado dentro de VISAOBD.</summary>
        public string PARAMETRO { get; set; } = "";
        /// <summary>Util_Relatorio.Tipo_Campo.</summary>
        public int TIPOTELA { get; set; }
        /// <summary>Util_Relatorio.Tipo_Mascara; 0 = sem máscara.</summary>
        public int MASCARA { get; set; }
        public int TAMANHO { get; set; }
        public int TABELA_REL { get; set; }
        public int CAMPO_REL { get; set; }
        public string FILTRO_RELACAO { get; set; } = "";
    }
}
