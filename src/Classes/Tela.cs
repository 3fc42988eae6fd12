using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>A screen (ZTELA), with the name of its master table from ZTABELAS and, per user, its rights (ZCONTROLE_ACESSO).</summary>
    [Serializable]
    public class Tela
    {
        // Filters handed in refer to ZTELA's columns unqualified (COD, MENU, TELA_DEFAULT), so the
        // table names are read by sub-selects rather than by a join.
        const string Select = "SELECT T.*, (SELECT Z.NOME FROM ZTABELAS Z WHERE Z.COD = T.TABELA_MESTRE) AS NOME_TB_MESTRE FROM ZTELA T";

        public int COD { get; set; }
        public string NOME { get; set; }
        public int TIPO_TELA { get; set; }
        public int TABELA_MESTRE { get; set; }
        public string NOME_TB_MESTRE { get; set; }
        public int TABELA_DETALHE { get; set; }
        public string TITULO_MESTRE { get; set; }
        public string TITULO_DETALHE { get; set; }
        public string HELP { get; set; }
        public string FILTRO { get; set; }
        public bool CARREGA_FILTRO { get; set; }
        public bool CARREGA_DADOS_FILTRO { get; set; }
        public bool EXIBE_PESQUISA { get; set; }
        public bool EXIBE_CADASTRO { get; set; }
        public bool FECHAR_CADASTRO { get; set; }
        public bool PERMITE_INCLUIR { get; set; }
        public bool PERMITE_ALTERAR { get; set; }
        public bool PERMITE_EXCLUIR { get; set; }
        public List<ficha_tab_campos> FICHASCAMPOSMESTRE { get; set; } = new List<ficha_tab_campos>();
        public List<ficha_tab_tabelas> FICHASTABELASMESTRE { get; set; } = new List<ficha_tab_tabelas>();
        public List<ficha_tab_tabelas> FICHASTABELASDETALHE { get; set; } = new List<ficha_tab_tabelas>();

        /// <summary>
        /// The screen cod (and the filter, if any), with every right: null when there is none.
        /// With cod 0 the filter alone picks the first matching screen, and an empty Tela (COD 0)
        /// comes back when none matches.
        /// </summary>
        public Tela Get_tela(int cod, string connectionString, string filtro = "")
        {
            string where = cod > 0 ? "T.COD = @COD" : "";
            if (!string.IsNullOrWhiteSpace(filtro))
                where += (where.Length > 0 ? " AND " : "") + "(" + filtro + ")";
            DataTable dt = SqlMeta.Tabela(connectionString, Select + (where.Length > 0 ? " WHERE " + where : "") + " ORDER BY T.COD", "@COD", cod);
            if (dt.Rows.Count == 0)
                return cod > 0 ? null : new Tela();
            Tela t = Carrega(dt.Rows[0]);
            t.PERMITE_INCLUIR = t.PERMITE_ALTERAR = t.PERMITE_EXCLUIR = true;
            return t;
        }

        /// <summary>The screen cod with the rights granted to the user, or null when the user has no grant for it.</summary>
        public Tela Get_TelaByUser(int cod, int codUsuario, string connectionString)
        {
            Tela t = Get_tela(cod, connectionString);
            if (t == null) return null;
            DataTable dt = SqlMeta.Tabela(connectionString,
                "SELECT TOP 1 PERMITE_INCLUIR, PERMITE_ALTERAR, PERMITE_EXCLUIR FROM ZCONTROLE_ACESSO WHERE COD_TELA = @COD AND COD_USUARIO = @USUARIO ORDER BY COD",
                "@COD", cod, "@USUARIO", codUsuario);
            if (dt.Rows.Count == 0) return null;
            t.PERMITE_INCLUIR = SqlMeta.B(dt.Rows[0], "PERMITE_INCLUIR");
            t.PERMITE_ALTERAR = SqlMeta.B(dt.Rows[0], "PERMITE_ALTERAR");
            t.PERMITE_EXCLUIR = SqlMeta.B(dt.Rows[0], "PERMITE_EXCLUIR");
            return t;
        }

        /// <summary>The screens the filter (a predicate on ZTELA) selects, by name.</summary>
        public List<Tela> Get_alltelas(string connectionString, string filtro)
        {
            var lista = new List<Tela>();
            string sql = Select + (string.IsNullOrWhiteSpace(filtro) ? "" : " WHERE " + filtro) + " ORDER BY T.NOME";
            foreach (DataRow r in SqlMeta.Tabela(connectionString, sql).Rows)
                lista.Add(Carrega(r));
            return lista;
        }

        static Tela Carrega(DataRow r)
        {
            return new Tela
            {
                COD = SqlMeta.I(r, "COD"),
                NOME = SqlMeta.S(r, "NOME") ?? "",
                TIPO_TELA = SqlMeta.I(r, "TIPO_TELA"),
                TABELA_MESTRE = SqlMeta.I(r, "TABELA_MESTRE"),
                NOME_TB_MESTRE = SqlMeta.S(r, "NOME_TB_MESTRE"),
                TABELA_DETALHE = SqlMeta.I(r, "TABELA_DETALHE"),
                TITULO_MESTRE = SqlMeta.S(r, "TITULO_MESTRE"),
                TITULO_DETALHE = SqlMeta.S(r, "TITULO_DETALHE"),
                HELP = SqlMeta.S(r, "HELP"),
                FILTRO = SqlMeta.S(r, "FILTRO"),
                CARREGA_FILTRO = SqlMeta.B(r, "CARREGA_FILTRO"),
                CARREGA_DADOS_FILTRO = SqlMeta.B(r, "CARREGA_DADOS_FILTRO"),
                EXIBE_PESQUISA = SqlMeta.B(r, "EXIBE_PESQUISA"),
                EXIBE_CADASTRO = SqlMeta.B(r, "EXIBE_CADASTRO"),
                FECHAR_CADASTRO = SqlMeta.B(r, "FECHAR_CADASTRO")
            };
        }
    }
}
