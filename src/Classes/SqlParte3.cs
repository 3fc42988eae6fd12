using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace Gestor.Classes
{
    /// <summary>
    /// Acesso ao banco e conversões usados pelos relatórios, boletos e serviços web.
    /// </summary>
    internal static class SqlParte3
    {
        public static DataSet Consulta(string connectionString, string sql, params SqlParameter[] parametros)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                cmd.Parameters.AddRange(parametros);
                DataSet ds = new DataSet("DataSet1");
                new SqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        public static DataTable Tabela(string connectionString, string sql, params SqlParameter[] parametros)
        {
            DataSet ds = Consulta(connectionString, sql, parametros);
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        public static object Escalar(string connectionString, string sql, params SqlParameter[] parametros)
        {
            return SqlMeta.Escalar(connectionString, sql, parametros);
        }

        public static int Executa(string connectionString, string sql, params SqlParameter[] parametros)
        {
            return SqlMeta.Executa(connectionString, sql, parametros);
        }

        public static SqlParameter Param(string nome, object valor)
        {
            return new SqlParameter(nome, valor ?? DBNull.Value);
        }

        /// <summary>Predicado do chamador (SQL sem WHERE) acrescentado com AND; vazio = sem filtro.</summary>
        public static string E(string filtro)
        {
            return string.IsNullOrWhiteSpace(filtro) ? "" : " AND (" + filtro + ")";
        }

        /// <summary>
        /// Executa a visão ou procedimento nomeado: sem argumentos, SELECT * FROM nome; com
        /// argumentos (lista SQL já montada pela página, entre parênteses ou não), EXEC nome args.
        /// </summary>
        public static DataTable Visao(string connectionString, string nome, string argumentos)
        {
            return Tabela(connectionString, ComandoVisao(nome, argumentos));
        }

        public static string ComandoVisao(string nome, string argumentos)
        {
            string args = Argumentos(argumentos);
            return args.Length == 0 ? "SELECT * FROM " + nome : "EXEC " + nome + " " + args;
        }

        /// <summary>Lista de argumentos sem os parênteses externos: "('a',1)" -> "'a',1".</summary>
        public static string Argumentos(string argumentos)
        {
            string args = (argumentos ?? "").Trim();
            if (args.StartsWith("(") && args.EndsWith(")"))
            {
                args = args.Substring(1, args.Length - 2).Trim();
            }
            return args;
        }

        /// <summary>Valor da coluna, ou null se a coluna não existe ou é nula.</summary>
        public static object Valor(DataRow linha, string coluna)
        {
            if (!linha.Table.Columns.Contains(coluna) || linha.IsNull(coluna))
            {
                return null;
            }
            return linha[coluna];
        }

        public static string Texto(DataRow linha, string coluna)
        {
            return Texto(Valor(linha, coluna));
        }

        public static string Texto(object valor)
        {
            if (valor == null || valor is DBNull)
            {
                return "";
            }
            if (valor is DateTime)
            {
                DateTime d = (DateTime)valor;
                return d.TimeOfDay == TimeSpan.Zero ? d.ToString("dd/MM/yyyy") : d.ToString("dd/MM/yyyy HH:mm:ss");
            }
            return Convert.ToString(valor);
        }

        public static int Inteiro(DataRow linha, string coluna)
        {
            object v = Valor(linha, coluna);
            return v == null ? 0 : Convert.ToInt32(v);
        }

        public static decimal Decimal(DataRow linha, string coluna)
        {
            object v = Valor(linha, coluna);
            return v == null ? 0m : Convert.ToDecimal(v);
        }

        public static bool Booleano(DataRow linha, string coluna)
        {
            object v = Valor(linha, coluna);
            if (v == null)
            {
                return false;
            }
            if (v is bool)
            {
                return (bool)v;
            }
            if (v is byte[])
            {
                return Array.Exists((byte[])v, b => b != 0);
            }
            if (v is string)
            {
                string s = ((string)v).Trim();
                return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            return Convert.ToInt64(v) != 0;
        }

        public static DateTime Data(DataRow linha, string coluna)
        {
            object v = Valor(linha, coluna);
            return v == null ? DateTime.MinValue : Convert.ToDateTime(v);
        }

        /// <summary>Data digitada na tela (dd/MM/yyyy); aceita também o formato invariante.</summary>
        public static DateTime LeData(string texto)
        {
            DateTime d;
            if (DateTime.TryParse(texto, new CultureInfo("pt-BR"), DateTimeStyles.None, out d)
                || DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            {
                return d;
            }
            throw new FormatException(string.Format("Data inválida: '{0}'.", texto));
        }
    }
}
