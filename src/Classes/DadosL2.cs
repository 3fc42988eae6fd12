using System;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// Filtros e leitura de colunas dos tipos de usuário, sistema, menu, e-mail e feriados
    /// (o acesso ao banco é o de SqlMeta).
    /// </summary>
    internal static class DadosL2
    {
        /// <summary>Filtro do chamador (predicado SQL sem WHERE), usado como veio.</summary>
        public static string Where(string filtro)
        {
            return string.IsNullOrWhiteSpace(filtro) ? "" : " WHERE (" + filtro + ")";
        }

        static object Valor(DataRow r, string coluna)
        {
            if (string.IsNullOrEmpty(coluna) || !r.Table.Columns.Contains(coluna) || r[coluna] == DBNull.Value)
            {
                return null;
            }
            return r[coluna];
        }

        public static string Texto(DataRow r, string coluna)
        {
            object v = Valor(r, coluna);
            return v == null ? "" : Convert.ToString(v);
        }

        public static int Inteiro(DataRow r, string coluna)
        {
            object v = Valor(r, coluna);
            int n;
            if (v is string)
            {
                return int.TryParse(((string)v).Trim(), out n) ? n : 0;
            }
            return v == null ? 0 : Convert.ToInt32(v);
        }

        public static bool Logico(DataRow r, string coluna)
        {
            object v = Valor(r, coluna);
            if (v is string)
            {
                string s = ((string)v).Trim().ToUpper();
                return s == "1" || s == "TRUE" || s == "S";
            }
            return v != null && Convert.ToDecimal(v) != 0;
        }
    }
}
