using System.Data;

namespace Gestor.Classes
{
    /// <summary>The column of a detail table that holds its master's key (ZRELACIONAMENTOS).</summary>
    public class relacionamento
    {
        public string COLUNA { get; set; }

        /// <summary>The key column from tabelaDetalhe to tabelaMestre (table names), or null when none is registered.</summary>
        public relacionamento Get_ChaveEstrangeira(string tabelaDetalhe, string tabelaMestre, string connectionString)
        {
            DataTable dt = SqlMeta.Tabela(connectionString,
                "SELECT TOP 1 R.COLUNA FROM ZRELACIONAMENTOS R " +
                "INNER JOIN ZTABELAS D ON D.COD = R.TABELA_DETALHE INNER JOIN ZTABELAS M ON M.COD = R.TABELA_MESTRE " +
                "WHERE D.NOME = @DETALHE AND M.NOME = @MESTRE ORDER BY R.COD",
                "@DETALHE", tabelaDetalhe, "@MESTRE", tabelaMestre);
            if (dt.Rows.Count == 0) return null;
            return new relacionamento { COLUNA = SqlMeta.S(dt.Rows[0], "COLUNA") };
        }
    }
}
