using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// Item de menu (tabela ZMENU_ITEM, MENU_PAI = COD do ZMENU). O usuário só vê os itens liberados a ele
    /// em ZMENU_ITEM_ACESSO; o código 0 e o login ADMIN veem todos.
    /// </summary>
    [Serializable]
    public class menuItem
    {
        public int COD { get; set; }
        public string NOME { get; set; }
        public string CONTROLE { get; set; }
        public string URL_CUSTOM { get; set; }
        /// <summary>Códigos de usuário separados por vírgula.</summary>
        public string ACESSO_EXCLUSIVO { get; set; }

        public List<menuItem> Get_allMenuItens(int codUsuario, string connectionString, string filtro)
        {
            string sql = "SELECT COD, NOME, CONTROLE, URL_CUSTOM, ACESSO_EXCLUSIVO FROM ZMENU_ITEM WHERE (@usuario = 0" +
                " OR COD IN (SELECT COD_MENU_ITEM FROM ZMENU_ITEM_ACESSO WHERE COD_USUARIO = @usuario)" +
                " OR @usuario IN (SELECT COD FROM ZUSUARIO WHERE USUARIO = 'ADMIN'))" +
                (string.IsNullOrWhiteSpace(filtro) ? "" : " AND (" + filtro + ")") + " ORDER BY COD";
            List<menuItem> lista = new List<menuItem>();
            foreach (DataRow r in SqlMeta.Tabela(connectionString, sql, "@usuario", codUsuario).Rows)
            {
                lista.Add(new menuItem()
                {
                    COD = SqlMeta.I(r, "COD"),
                    NOME = SqlMeta.S(r, "NOME") ?? "",
                    CONTROLE = SqlMeta.S(r, "CONTROLE") ?? "",
                    URL_CUSTOM = SqlMeta.S(r, "URL_CUSTOM") ?? "",
                    ACESSO_EXCLUSIVO = SqlMeta.S(r, "ACESSO_EXCLUSIVO") ?? ""
                });
            }
            return lista;
        }

        /// <summary>
        /// Item liberado ao usuário cujo URL_CUSTOM é a página pedida (ex.: "GeraBoleto.aspx" casa com
        /// "~/GeraBoleto.aspx"; a query string não conta). Sem item, um menuItem com COD 0.
        /// </summary>
        public menuItem GetMenuItem(int codUsuario, string url, string connectionString)
        {
            string pagina = Caminho(url);
            foreach (menuItem item in Get_allMenuItens(codUsuario, connectionString, "URL_CUSTOM IS NOT NULL"))
            {
                string caminho = Caminho(item.URL_CUSTOM);
                if (caminho.Length > 0 && (pagina.Equals(caminho, StringComparison.OrdinalIgnoreCase)
                    || pagina.EndsWith("/" + caminho, StringComparison.OrdinalIgnoreCase)))
                {
                    return item;
                }
            }
            return new menuItem();
        }

        public bool PermiteAcesso(int codUsuario, string url, string connectionString)
        {
            return GetMenuItem(codUsuario, url, connectionString).COD > 0;
        }

        private static string Caminho(string url)
        {
            return (url ?? "").Split('?')[0].Trim().TrimStart('~', '/');
        }
    }
}
