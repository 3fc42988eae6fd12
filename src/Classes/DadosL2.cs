using System;
using System.Data;
using System.Data.SqlClient;

namespace Gestor.Classes
{
    /// <summary>
    /// Acesso ao banco dos tipos de usuário, sistema, menu, e-mail e feriados.
    /// Parâmetros em pares nome, valor: ("@cod", 1, "@nome", "x").
    /// </summary>
    internal static class DadosL2
    {
        public static DataTable Consulta(string connectionString, string sql, params object[] parametros)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlCommand cmd = Comando(con, sql, parametros))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                DataTable dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        public static void Executa(string connectionString, string sql, params object[] parametros)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlCommand cmd = Comando(con, sql, parametros))
            {
                con.Open();
                cmd.ExecuteNonQuery();
            }
        }

        static SqlCommand Comando(SqlConnection con, string sql, object[] parametros)
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            for (int i = 0; i + 1 < parametros.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)parametros[i], parametros[i + 1] ?? DBNull.Value);
            }
            return cmd;
        }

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
