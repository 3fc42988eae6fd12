using System;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>A table known to the screens (ZTABELAS).</summary>
    [Serializable]
    public class tabela
    {
        public int COD { get; set; }
        public string NOME { get; set; }

        /// <summary>The table named nome; an empty tabela (COD 0) when it is not registered.</summary>
        public tabela Get_tabelaByName(string nome, string connectionString)
        {
            return Busca(connectionString, "SELECT TOP 1 COD, NOME FROM ZTABELAS WHERE NOME = @NOME ORDER BY COD", "@NOME", nome);
        }

        /// <summary>The table of code cod; an empty tabela (COD 0) when there is none.</summary>
        public tabela Get_tabelaByCod(int cod, string connectionString)
        {
            return Busca(connectionString, "SELECT COD, NOME FROM ZTABELAS WHERE COD = @COD", "@COD", cod);
        }

        static tabela Busca(string connectionString, string sql, params object[] pars)
        {
            DataTable dt = SqlMeta.Tabela(connectionString, sql, pars);
            if (dt.Rows.Count == 0) return new tabela();
            return new tabela { COD = SqlMeta.I(dt.Rows[0], "COD"), NOME = SqlMeta.S(dt.Rows[0], "NOME") };
        }
    }
}
