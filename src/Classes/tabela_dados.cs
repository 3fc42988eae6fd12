using System.Data;

namespace Gestor.Classes
{
    /// <summary>Rows of any table.</summary>
    public class tabela_dados
    {
        /// <summary>SELECT * FROM tabela WHERE where (a predicate, used as given, that may end in ORDER BY).</summary>
        public DataTable Get_DadosTabela(string tabela, string connectionString, string where)
        {
            return SqlMeta.Tabela(connectionString, "SELECT * FROM " + SqlMeta.Nome(tabela)
                + (string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where));
        }
    }
}
