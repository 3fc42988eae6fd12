using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace Gestor.Classes
{
    /// <summary>
    /// A column of a record of any table (keyed by COD) as text, with its field kind from ZCAMPOS
    /// (TIPO_CAMPO null when the column has no field).
    /// </summary>
    [Serializable]
    public class campos_dados
    {
        public string NOME_CAMPO { get; set; }
        public string VALOR { get; set; }
        public int? TIPO_CAMPO { get; set; }

        /// <summary>
        /// One entry per column of the row cod of tabela (none when there is no such row). Dates
        /// come as "yyyy-MM-dd HH:mm:ss", bits as "True"/"False" (a NULL bit as "False"), numbers
        /// in the current culture, NULL as "".
        /// </summary>
        public List<campos_dados> Get_Dados(string tabela, int cod, string connectionString)
        {
            var lista = new List<campos_dados>();
            DataTable dt = SqlMeta.Tabela(connectionString, "SELECT * FROM " + SqlMeta.Nome(tabela) + " WHERE COD = @COD", "@COD", cod);
            if (dt.Rows.Count == 0) return lista;
            Dictionary<string, int> tipos = Tipos(tabela, connectionString);
            foreach (DataColumn c in dt.Columns)
            {
                object v = dt.Rows[0][c];
                lista.Add(new campos_dados
                {
                    NOME_CAMPO = c.ColumnName,
                    TIPO_CAMPO = Tipo(tipos, c.ColumnName),
                    VALOR = v is DBNull && c.DataType == typeof(bool) ? bool.FalseString : SqlMeta.Texto(v, true)
                });
            }
            return lista;
        }

        /// <summary>The columns of tabela, without values.</summary>
        public List<campos_dados> Get_Campos(string tabela, string connectionString)
        {
            var lista = new List<campos_dados>();
            Dictionary<string, int> tipos = Tipos(tabela, connectionString);
            foreach (DataColumn c in Colunas(tabela, connectionString))
                lista.Add(new campos_dados { NOME_CAMPO = c.ColumnName, TIPO_CAMPO = Tipo(tipos, c.ColumnName) });
            return lista;
        }

        /// <summary>
        /// Writes the entries into tabela: an INSERT when the COD entry is missing, empty or 0, else
        /// an UPDATE of that row; returns the record's COD. Entries whose VALOR is null, or that name
        /// no column, are left out; "" is stored as NULL; the text is converted to the column's
        /// type (dates "yyyy-MM-dd", decimals with '.', bits "True"/"False").
        /// </summary>
        public int SalvarDados(List<campos_dados> campos, string tabela, int idUsuario, string connectionString, bool azure)
        {
            var colunas = Colunas(tabela, connectionString);
            int cod = 0;
            var nomes = new List<string>();
            var pars = new List<object>();
            foreach (campos_dados cp in campos)
            {
                if (cp.NOME_CAMPO == null || !colunas.Contains(cp.NOME_CAMPO)) continue;
                DataColumn col = colunas[cp.NOME_CAMPO];
                if (col.ColumnName.Equals("COD", StringComparison.OrdinalIgnoreCase))
                {
                    int.TryParse(cp.VALOR, out cod);
                    continue;
                }
                if (cp.VALOR == null || nomes.Contains(col.ColumnName)) continue;
                nomes.Add(col.ColumnName);
                pars.Add("@P" + pars.Count / 2);
                pars.Add(Valor(cp.VALOR, col.DataType));
            }

            var sql = new StringBuilder();
            if (cod > 0)
            {
                if (nomes.Count == 0) return cod;
                sql.Append("UPDATE ").Append(SqlMeta.Nome(tabela)).Append(" SET ");
                for (int i = 0; i < nomes.Count; i++)
                    sql.Append(i > 0 ? ", " : "").Append(SqlMeta.Nome(nomes[i])).Append(" = @P").Append(i);
                sql.Append(" WHERE COD = @COD");
                pars.Add("@COD");
                pars.Add(cod);
                SqlMeta.Executa(connectionString, sql.ToString(), pars.ToArray());
                return cod;
            }

            sql.Append("INSERT INTO ").Append(SqlMeta.Nome(tabela));
            if (nomes.Count == 0)
                sql.Append(" DEFAULT VALUES");
            else
            {
                sql.Append(" (");
                for (int i = 0; i < nomes.Count; i++) sql.Append(i > 0 ? ", " : "").Append(SqlMeta.Nome(nomes[i]));
                sql.Append(") VALUES (");
                for (int i = 0; i < nomes.Count; i++) sql.Append(i > 0 ? ", " : "").Append("@P").Append(i);
                sql.Append(")");
            }
            sql.Append("; SELECT SCOPE_IDENTITY()");
            return Convert.ToInt32(SqlMeta.Escalar(connectionString, sql.ToString(), pars.ToArray()));
        }

        /// <summary>Deletes the row cod of tabela (the database refuses it while related rows exist).</summary>
        public void ExcluirDados(string connectionString, int cod, string tabela)
        {
            SqlMeta.Executa(connectionString, "DELETE FROM " + SqlMeta.Nome(tabela) + " WHERE COD = @COD", "@COD", cod);
        }

        static DataColumnCollection Colunas(string tabela, string connectionString)
        {
            return SqlMeta.Tabela(connectionString, "SELECT * FROM " + SqlMeta.Nome(tabela) + " WHERE 1 = 0").Columns;
        }

        /// <summary>The field kinds of tabela's columns, from ZCAMPOS.</summary>
        static Dictionary<string, int> Tipos(string tabela, string connectionString)
        {
            var tipos = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT C.NOME_CAMPO, C.TIPO_CAMPO FROM ZCAMPOS C INNER JOIN ZTABELAS T ON T.COD = C.COD_TABELA " +
                "WHERE T.NOME = @TABELA ORDER BY C.COD", "@TABELA", tabela).Rows)
            {
                string nome = SqlMeta.S(r, "NOME_CAMPO");
                if (nome != null && !tipos.ContainsKey(nome)) tipos[nome] = SqlMeta.I(r, "TIPO_CAMPO");
            }
            return tipos;
        }

        static int? Tipo(Dictionary<string, int> tipos, string coluna)
        {
            int t;
            return tipos.TryGetValue(coluna, out t) ? t : (int?)null;
        }

        /// <summary>Text from the screens as a value of the column's type ("" is NULL).</summary>
        static object Valor(string texto, Type tipo)
        {
            if (texto.Trim().Length == 0) return DBNull.Value;
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (tipo == typeof(bool))
                return texto.Trim() == "1" || (texto.Trim() != "0" && bool.Parse(texto.Trim()));
            if (tipo == typeof(DateTime))
            {
                DateTime d;
                return DateTime.TryParse(texto, inv, DateTimeStyles.None, out d) ? d : DateTime.Parse(texto);
            }
            if (tipo == typeof(decimal) || tipo == typeof(double) || tipo == typeof(float))
                return Convert.ChangeType(decimal.Parse(texto, NumberStyles.Number, inv), tipo, inv);
            if (tipo == typeof(byte[]))
                return Convert.FromBase64String(texto);
            if (tipo == typeof(string) || tipo == typeof(Guid))
                return texto;
            return Convert.ChangeType(texto.Trim(), tipo, inv);
        }
    }
}
