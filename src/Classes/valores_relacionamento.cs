using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>A row of a related table as a list item: its COD and the text of one of its columns.</summary>
    [Serializable]
    public class valores_relacionamento
    {
        public int VALOR { get; set; }
        public string TEXTO { get; set; }

        /// <summary>
        /// The rows of the table tabelaRel (ZTABELAS.COD) as COD and the column campoRel
        /// (ZCAMPOS.COD) of that table, by text, restricted by filtro (a predicate, used as given,
        /// that may name the table itself, e.g. "APARTAMENTOS.COD_USER = 5"). A filter still holding
        /// an @parameter or $token the screen has not filled yet selects nothing, unless parametros
        /// (name, value pairs) gives the @parameters' values.
        /// </summary>
        public List<valores_relacionamento> Get_Relacionamentos(int tabelaRel, int campoRel, string filtro, string connectionString, params object[] parametros)
        {
            var lista = new List<valores_relacionamento>();
            DataTable meta = SqlMeta.Tabela(connectionString,
                "SELECT T.NOME, C.NOME_CAMPO FROM ZTABELAS T, ZCAMPOS C WHERE T.COD = @TABELA AND C.COD = @CAMPO",
                "@TABELA", tabelaRel, "@CAMPO", campoRel);
            if (meta.Rows.Count == 0 || (parametros.Length == 0 && SqlMeta.TemParametro(filtro))) return lista;

            string coluna = SqlMeta.Nome(SqlMeta.S(meta.Rows[0], "NOME_CAMPO"));
            string sql = "SELECT COD AS VALOR, " + coluna + " AS TEXTO FROM " + SqlMeta.Nome(SqlMeta.S(meta.Rows[0], "NOME"))
                + (string.IsNullOrWhiteSpace(filtro) ? "" : " WHERE " + filtro) + " ORDER BY " + coluna;
            foreach (DataRow r in SqlMeta.Tabela(connectionString, sql, parametros).Rows)
                lista.Add(new valores_relacionamento { VALOR = SqlMeta.I(r, "VALOR"), TEXTO = SqlMeta.Texto(r["TEXTO"], true) });
            return lista;
        }
    }
}
