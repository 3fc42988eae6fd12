/*
 * Reads the client-side handlers of one field from ZEVENTOS_JS_CAMPO, in COD order.
 */
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>A client-side handler of a field (ZEVENTOS_JS_CAMPO): an HTML attribute and its script.</summary>
    public class eventoJsCampo
    {
        public string ATRIBUTO { get; set; }
        public string PARAMETROS { get; set; }

        public List<eventoJsCampo> GetEventosJs(int codCampo, string connectionString)
        {
            var lista = new List<eventoJsCampo>();
            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT ATRIBUTO, PARAMETROS FROM ZEVENTOS_JS_CAMPO WHERE COD_CAMPO = @CAMPO ORDER BY COD", "@CAMPO", codCampo).Rows)
                lista.Add(new eventoJsCampo { ATRIBUTO = SqlMeta.S(r, "ATRIBUTO"), PARAMETROS = SqlMeta.S(r, "PARAMETROS") ?? "" });
            return lista;
        }
    }
}
