using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>A group (tab) of a table's fields (ZFICHAS_CAMPOS), with its fields.</summary>
    [Serializable]
    public class ficha_tab_campos
    {
        public string NOME { get; set; }
        public List<campo_tela> CAMPOS { get; set; } = new List<campo_tela>();

        /// <summary>
        /// The groups of the table codTabela in order, each with its fields. filtro is appended to
        /// the fields' WHERE with its own leading AND and names the field table C. Fields of no
        /// group come last in a group "Geral".
        /// </summary>
        public List<ficha_tab_campos> Get_allfichas(int codTabela, string connectionString, string filtro = "")
        {
            var fichas = new List<ficha_tab_campos>();
            var porCod = new Dictionary<int, ficha_tab_campos>();
            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT COD, NOME FROM ZFICHAS_CAMPOS WHERE COD_TABELA = @TABELA ORDER BY ORDEM, COD", "@TABELA", codTabela).Rows)
            {
                var f = new ficha_tab_campos { NOME = SqlMeta.S(r, "NOME") ?? "" };
                porCod[SqlMeta.I(r, "COD")] = f;
                fichas.Add(f);
            }

            ficha_tab_campos geral = null;
            foreach (campo_tela c in campo_tela.Lista(connectionString,
                campo_tela.Select + " WHERE C.COD_TABELA = @TABELA " + filtro + campo_tela.Ordem, "@TABELA", codTabela))
            {
                ficha_tab_campos f;
                if (!porCod.TryGetValue(c.COD_FICHA, out f))
                {
                    if (geral == null) geral = new ficha_tab_campos { NOME = "Geral" };
                    f = geral;
                }
                f.CAMPOS.Add(c);
            }
            if (geral != null) fichas.Add(geral);
            return fichas;
        }
    }
}
