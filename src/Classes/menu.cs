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
            foreach (DataRow r in SqlMeta.Tabela(connectionString, "SELECT COD, NOME FROM ZMENU" + DadosL2.Where(filtro) + " ORDER BY COD").Rows)
            {
                lista.Add(new menu() { COD = DadosL2.Inteiro(r, "COD"), NOME = DadosL2.Texto(r, "NOME") });
            }
            return lista;
        }
    }
}
