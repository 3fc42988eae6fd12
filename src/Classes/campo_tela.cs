/*
 * Reads field definitions from ZCAMPOS, each row extended by a subquery that adds the NOME of its
 * related table, and maps them through one shared Lista method. The public methods only build the
 * WHERE clause: by table code, by table name with an optional filter, or by table and field name.
 * All of them sort by ORDEM and then COD. Lista is internal and takes name/value parameter pairs,
 * so other classes can run their own queries with Select and Ordem.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>A field of a table's screens (ZCAMPOS), with the name of its related table.</summary>
    [Serializable]
    public class campo_tela
    {
        // Alias C: the filters callers hand in name the field table so (C.RESTRITO).
        internal const string Select = "SELECT C.*, (SELECT Z.NOME FROM ZTABELAS Z WHERE Z.COD = C.TABELA_REL) AS NOME_TABELA_REL FROM ZCAMPOS C";
        /// <summary>
        /// COD breaks ties between fields with the same ORDEM, so the order is the same on every
        /// call.
        /// </summary>
        internal const string Ordem = " ORDER BY C.ORDEM, C.COD";
        /// <summary>
        /// Uses IN rather than = because several ZTABELAS rows may share a NOME, in which case the
        /// fields of all of them are returned.
        /// </summary>
        const string PorNomeTabela = " WHERE C.COD_TABELA IN (SELECT T.COD FROM ZTABELAS T WHERE T.NOME = @TABELA)";

        public int COD { get; set; }
        /// <summary>
        /// Lista keeps whatever SqlMeta.S returns, with no ?? "" as in WsTela, so this and the
        /// other text properties may be null.
        /// </summary>
        public string NOME_CAMPO { get; set; }
        public string NOME_CAPTION { get; set; }
        public string HELP { get; set; }
        public int TIPO_CAMPO { get; set; }
        public int MASCARA { get; set; }
        public int ID_ENUM { get; set; }
        public string DBTAMANHO { get; set; }
        public int DBTIPO { get; set; }
        public int TAMANHO_CAMPO { get; set; }
        public bool VISIVEL { get; set; }
        public bool EDITAVEL { get; set; }
        public bool OBRIGATORIO { get; set; }
        public bool PESQUISAVEL { get; set; }
        public bool POSSUIEVENTO { get; set; }
        public int CAMPO_ATUALIZAR { get; set; }
        public int TABELA_REL { get; set; }
        public int CAMPO_REL { get; set; }
        /// <summary>
        /// Null when TABELA_REL matches no row of ZTABELAS, since the subquery then yields NULL.
        /// </summary>
        public string NOME_TABELA_REL { get; set; }
        public string FILTRO_RELACAO { get; set; }
        public string PARAMETRO_FILTRO { get; set; }
        // Group of the field (ZCAMPOS.COD_FICHA), for ficha_tab_campos.
        internal int COD_FICHA;

        /// <summary>Every field of the table codTabela, in screen order.</summary>
        public List<campo_tela> Get_allcampos(int codTabela, string connectionString)
        {
            return Lista(connectionString, Select + " WHERE C.COD_TABELA = @TABELA" + Ordem, "@TABELA", codTabela);
        }

        /// <summary>
        /// The fields of the table named nomeTabela; filtro "PESQUISA" keeps the searchable ones,
        /// any other filter is a predicate on ZCAMPOS C.
        /// </summary>
        public List<campo_tela> Get_allcamposFiltro(string nomeTabela, string filtro, string connectionString)
        {
            string where = PorNomeTabela;
            // The match is exact and case-sensitive, so "pesquisa" would be used as a predicate. A
            // null, empty or blank filter adds nothing.
            if (filtro == "PESQUISA")
                where += " AND C.PESQUISAVEL = 1";
            else if (!string.IsNullOrWhiteSpace(filtro))
                where += " AND (" + filtro + ")";
            return Lista(connectionString, Select + where + Ordem, "@TABELA", nomeTabela);
        }

        /// <summary>The field nomeCampo of the table nomeTabela; an empty campo_tela (COD 0, NOME_CAMPO null) when there is none.</summary>
        public campo_tela Get_campoByNome(string nomeCampo, string nomeTabela, string connectionString)
        {
            List<campo_tela> l = Lista(connectionString, Select + PorNomeTabela + " AND C.NOME_CAMPO = @CAMPO" + Ordem,
                "@TABELA", nomeTabela, "@CAMPO", nomeCampo);
            // When several fields match, the first in ORDEM, COD order wins.
            return l.Count > 0 ? l[0] : new campo_tela();
        }

        internal static List<campo_tela> Lista(string connectionString, string sql, params object[] pars)
        {
            var lista = new List<campo_tela>();
            // pars alternate parameter name and value, as in "@TABELA", codTabela.
            foreach (DataRow r in SqlMeta.Tabela(connectionString, sql, pars).Rows)
            {
                lista.Add(new campo_tela
                {
                    COD = SqlMeta.I(r, "COD"),
                    NOME_CAMPO = SqlMeta.S(r, "NOME_CAMPO"),
                    NOME_CAPTION = SqlMeta.S(r, "NOME_CAPTION"),
                    HELP = SqlMeta.S(r, "HELP"),
                    TIPO_CAMPO = SqlMeta.I(r, "TIPO_CAMPO"),
                    MASCARA = SqlMeta.I(r, "MASCARA"),
                    ID_ENUM = SqlMeta.I(r, "ID_ENUM"),
                    DBTAMANHO = SqlMeta.S(r, "DBTAMANHO"),
                    DBTIPO = SqlMeta.I(r, "DBTIPO"),
                    TAMANHO_CAMPO = SqlMeta.I(r, "TAMANHO_CAMPO"),
                    VISIVEL = SqlMeta.B(r, "VISIVEL"),
                    EDITAVEL = SqlMeta.B(r, "EDITAVEL"),
                    OBRIGATORIO = SqlMeta.B(r, "OBRIGATORIO"),
                    PESQUISAVEL = SqlMeta.B(r, "PESQUISAVEL"),
                    POSSUIEVENTO = SqlMeta.B(r, "POSSUIEVENTO"),
                    CAMPO_ATUALIZAR = SqlMeta.I(r, "CAMPO_ATUALIZAR"),
                    TABELA_REL = SqlMeta.I(r, "TABELA_REL"),
                    CAMPO_REL = SqlMeta.I(r, "CAMPO_REL"),
                    NOME_TABELA_REL = SqlMeta.S(r, "NOME_TABELA_REL"),
                    FILTRO_RELACAO = SqlMeta.S(r, "FILTRO_RELACAO"),
                    PARAMETRO_FILTRO = SqlMeta.S(r, "PARAMETRO_FILTRO"),
                    COD_FICHA = SqlMeta.I(r, "COD_FICHA")
                });
            }
            return lista;
        }
    }
}
