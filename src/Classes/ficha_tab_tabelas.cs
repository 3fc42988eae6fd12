using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>A detail (child) table shown as a tab of a master table's screen (ZFICHAS_TABELAS).</summary>
    [Serializable]
    public class ficha_tab_tabelas
    {
        public string NOME { get; set; }
        public string NOME_TB_RELACAO { get; set; }
        public int TAB_RELACAO { get; set; }

        /// <summary>The detail tables of the master table codTabela, in order.</summary>
        public List<ficha_tab_tabelas> Get_allfichas(int codTabela, string connectionString)
        {
            var lista = new List<ficha_tab_tabelas>();
            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT F.NOME, F.TAB_RELACAO, (SELECT Z.NOME FROM ZTABELAS Z WHERE Z.COD = F.TAB_RELACAO) AS NOME_TB_RELACAO " +
                "FROM ZFICHAS_TABELAS F WHERE F.COD_TABELA = @TABELA ORDER BY F.ORDEM, F.COD", "@TABELA", codTabela).Rows)
            {
                lista.Add(new ficha_tab_tabelas
                {
                    NOME = SqlMeta.S(r, "NOME") ?? "",
                    TAB_RELACAO = SqlMeta.I(r, "TAB_RELACAO"),
                    NOME_TB_RELACAO = SqlMeta.S(r, "NOME_TB_RELACAO") ?? ""
                });
            }
            return lista;
        }
    }
}
