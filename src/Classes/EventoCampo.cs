using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>A screen field that a field's event fills (ZEVENTOS_CAMPO_RETORNO) from the result column VARIAVEL_RETORNO.</summary>
    public class EventoCampoRetorno
    {
        public string NOME_CAMPO { get; set; }
        public string NOME_TABELA { get; set; }
        public string VARIAVEL_RETORNO { get; set; }
        public bool ATUALIZAR_LISTA { get; set; }
    }

    /// <summary>
    /// A server event of a field (ZEVENTOS_CAMPO): the screen runs NOMEVIEW + PARAM_CONSULTA (the
    /// @fields of table NOME_TABELA replaced by their values) and copies the result into the
    /// fields of ITENSRETORNO.
    /// </summary>
    public class EventoCampo
    {
        public string NOME_TABELA { get; set; }
        public string NOMEVIEW { get; set; }
        public string PARAM_CONSULTA { get; set; }
        public string TIPO_RETORNO { get; set; }
        public string VAR_RETORNO { get; set; }
        public List<campos_dados> DADOSRETORNO { get; set; } = new List<campos_dados>();
        public List<EventoCampoRetorno> ITENSRETORNO { get; set; } = new List<EventoCampoRetorno>();

        /// <summary>The events of the field codCampo (ZCAMPOS.COD as text), each with its return fields.</summary>
        public List<EventoCampo> Get_allEventos(string codCampo, string connectionString)
        {
            var lista = new List<EventoCampo>();
            int campo;
            if (!int.TryParse(codCampo, out campo)) return lista;

            var porCod = new Dictionary<int, EventoCampo>();
            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT * FROM ZEVENTOS_CAMPO WHERE COD_CAMPO = @CAMPO ORDER BY COD", "@CAMPO", campo).Rows)
            {
                var e = new EventoCampo
                {
                    NOME_TABELA = SqlMeta.S(r, "NOME_TABELA") ?? "",
                    NOMEVIEW = SqlMeta.S(r, "NOMEVIEW") ?? "",
                    PARAM_CONSULTA = SqlMeta.S(r, "PARAM_CONSULTA") ?? "",
                    TIPO_RETORNO = SqlMeta.S(r, "TIPO_RETORNO") ?? "",
                    VAR_RETORNO = SqlMeta.S(r, "VAR_RETORNO")
                };
                porCod[SqlMeta.I(r, "COD")] = e;
                lista.Add(e);
            }
            if (lista.Count == 0) return lista;

            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT R.* FROM ZEVENTOS_CAMPO_RETORNO R INNER JOIN ZEVENTOS_CAMPO E ON E.COD = R.COD_EVENTO " +
                "WHERE E.COD_CAMPO = @CAMPO ORDER BY R.COD", "@CAMPO", campo).Rows)
            {
                porCod[SqlMeta.I(r, "COD_EVENTO")].ITENSRETORNO.Add(new EventoCampoRetorno
                {
                    NOME_CAMPO = SqlMeta.S(r, "NOME_CAMPO") ?? "",
                    NOME_TABELA = SqlMeta.S(r, "NOME_TABELA") ?? "",
                    VARIAVEL_RETORNO = SqlMeta.S(r, "VARIAVEL_RETORNO"),
                    ATUALIZAR_LISTA = SqlMeta.B(r, "ATUALIZAR_LISTA")
                });
            }
            return lista;
        }

        /// <summary>Runs the event's SQL; DADOSRETORNO gets the columns of its first row (decimals with '.').</summary>
        public void ExecutaEvento(string sql, string connectionString)
        {
            DADOSRETORNO = SqlMeta.PrimeiraLinha(connectionString, sql);
        }
    }
}
