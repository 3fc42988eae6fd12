/*
 * Lists the menus of ZMENU in COD order, narrowed by an optional filter.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>Menu do site (tabela ZMENU; os de topo têm MENU_PAI nulo).</summary>
    [Serializable]
    public class menu
    {
        public int COD { get; set; }
        public string NOME { get; set; }

        public List<menu> Get_allMenus(string connectionString, string filtro)
        {
            List<menu> lista = new List<menu>();
            // WHERE 1=1 lets the text from SqlMeta.E(filtro) be appended as it is, whether or not
            // it adds a condition; a null NOME becomes "".
            foreach (DataRow r in SqlMeta.Tabela(connectionString, "SELECT COD, NOME FROM ZMENU WHERE 1=1" + SqlMeta.E(filtro) + " ORDER BY COD").Rows)
            {
                lista.Add(new menu() { COD = SqlMeta.I(r, "COD"), NOME = SqlMeta.S(r, "NOME") ?? "" });
            }
            return lista;
        }
    }
}
