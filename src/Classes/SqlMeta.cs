using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Gestor.Classes
{
    /// <summary>
    /// SqlClient helpers of the data layer: values always go as @parameters, given as name/value
    /// pairs ("@COD", 5, "@NOME", "X") or as SqlParameters.
    /// </summary>
    internal static class SqlMeta
    {
        static SqlCommand Comando(SqlConnection con, string sql, object[] pars)
        {
            var cmd = new SqlCommand(sql, con);
            for (int i = 0; i < pars.Length; i++)
                if (pars[i] is SqlParameter) cmd.Parameters.Add((SqlParameter)pars[i]);
                else cmd.Parameters.AddWithValue((string)pars[i], pars[++i] ?? DBNull.Value);
            return cmd;
        }

        public static DataTable Tabela(string conn, string sql, params object[] pars)
        {
            using (var con = new SqlConnection(conn))
            using (var da = new SqlDataAdapter(Comando(con, sql, pars)))
            {
                var dt = new DataTable();
                da.Fill(dt);
                return dt;
            }
        }

        public static object Escalar(string conn, string sql, params object[] pars)
        {
            using (var con = new SqlConnection(conn))
            {
                con.Open();
                return Comando(con, sql, pars).ExecuteScalar();
            }
        }

        public static int Executa(string conn, string sql, params object[] pars)
        {
            using (var con = new SqlConnection(conn))
            {
                con.Open();
                return Comando(con, sql, pars).ExecuteNonQuery();
            }
        }

        /// <summary>Columns of the first row of the first result set as name/text pairs; empty when no row comes back.</summary>
        public static List<campos_dados> PrimeiraLinha(string conn, string sql)
        {
            var lista = new List<campos_dados>();
            using (var con = new SqlConnection(conn))
            {
                con.Open();
                using (var dr = Comando(con, sql, new object[0]).ExecuteReader())
                {
                    if (dr.FieldCount > 0 && dr.Read())
                        for (int i = 0; i < dr.FieldCount; i++)
                            lista.Add(new campos_dados { NOME_CAMPO = dr.GetName(i), VALOR = Texto(dr.GetValue(i), false) });
                }
            }
            return lista;
        }

        /// <summary>A table or column name from the metadata, bracketed for the SQL text.</summary>
        public static string Nome(string nome)
        {
            return "[" + nome.Trim().Trim('[', ']').Replace("]", "]]") + "]";
        }

        /// <summary>
        /// A value as text: empty for NULL, bits "True"/"False", dates "yyyy-MM-dd HH:mm:ss",
        /// binaries in base64, numbers in the current culture when cultura is set (so that the
        /// screens, which parse what they show in the current culture, read them back), else with '.'.
        /// </summary>
        public static string Texto(object v, bool cultura)
        {
            if (v == null || v is DBNull) return "";
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (v is byte[]) return Convert.ToBase64String((byte[])v);
            if (v is bool) return v.ToString();
            return Convert.ToString(v, cultura ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when a filter still holds an @parameter or $token that the screen has not replaced
        /// yet (quoted literals aside): its rows cannot be known until then.
        /// </summary>
        public static bool TemParametro(string filtro)
        {
            return !string.IsNullOrEmpty(filtro) && Regex.IsMatch(Regex.Replace(filtro, "'[^']*'", ""), @"[@$]\w");
        }

        /// <summary>
        /// A value as the pages show it: empty for NULL, dates dd/MM/yyyy (with the time when it has
        /// one), the rest in the current culture.
        /// </summary>
        public static string Exibe(object v)
        {
            if (v == null || v is DBNull) return "";
            if (v is DateTime) return ((DateTime)v).ToString(((DateTime)v).TimeOfDay == TimeSpan.Zero ? "dd/MM/yyyy" : "dd/MM/yyyy HH:mm:ss");
            return Convert.ToString(v);
        }

        /// <summary>The caller's filter (an SQL predicate without WHERE) joined with AND; empty for none.</summary>
        public static string E(string filtro)
        {
            return string.IsNullOrWhiteSpace(filtro) ? "" : " AND (" + filtro + ")";
        }

        /// <summary>
        /// Runs the named view or procedure: without arguments SELECT * FROM nome; with arguments (an SQL
        /// list the page built, in parentheses or not, its values as @parameters in pars) EXEC nome args.
        /// </summary>
        public static DataTable Visao(string conn, string nome, string argumentos, params object[] pars)
        {
            string args = Argumentos(argumentos);
            return Tabela(conn, args.Length == 0 ? "SELECT * FROM " + nome : "EXEC " + nome + " " + args, pars);
        }

        /// <summary>An argument list without its outer parentheses: "('a',1)" -> "'a',1".</summary>
        public static string Argumentos(string argumentos)
        {
            string args = (argumentos ?? "").Trim();
            return args.StartsWith("(") && args.EndsWith(")") ? args.Substring(1, args.Length - 2).Trim() : args;
        }

        public static string S(DataRow r, string col)
        {
            return r.Table.Columns.Contains(col) && !(r[col] is DBNull) ? Convert.ToString(r[col], CultureInfo.InvariantCulture) : null;
        }

        public static int I(DataRow r, string col)
        {
            return r.Table.Columns.Contains(col) && !(r[col] is DBNull) ? Convert.ToInt32(r[col], CultureInfo.InvariantCulture) : 0;
        }

        public static bool B(DataRow r, string col)
        {
            return r.Table.Columns.Contains(col) && !(r[col] is DBNull) && Convert.ToBoolean(r[col], CultureInfo.InvariantCulture);
        }

        public static decimal D(DataRow r, string col)
        {
            return r.Table.Columns.Contains(col) && !(r[col] is DBNull) ? Convert.ToDecimal(r[col], CultureInfo.InvariantCulture) : 0m;
        }

        public static DateTime Data(DataRow r, string col)
        {
            return r.Table.Columns.Contains(col) && !(r[col] is DBNull) ? Convert.ToDateTime(r[col], CultureInfo.InvariantCulture) : DateTime.MinValue;
        }
    }
}
