using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// Serviço web SOAP cadastrado (ZWEBSERVICE) e seus métodos (ZWEBSERVICE_METODO).
    /// </summary>
    public class WebServiceUtil
    {
        public string URL { get; set; } = "";
        public string NAMESPACE { get; set; } = "";
        public List<WsMetodo> METODOS { get; set; } = new List<WsMetodo>();

        /// <summary>Carrega o serviço com todos os seus métodos.</summary>
        public void GetServico(int cod, string connectionString)
        {
            URL = "";
            NAMESPACE = "";
            METODOS = new List<WsMetodo>();

            DataTable dt = SqlMeta.Tabela(connectionString, "SELECT URL, NAMESPACE FROM ZWEBSERVICE WHERE COD = @cod", "@cod", cod);
            if (dt.Rows.Count == 0)
            {
                return;
            }
            URL = SqlMeta.S(dt.Rows[0], "URL") ?? "";
            NAMESPACE = SqlMeta.S(dt.Rows[0], "NAMESPACE") ?? "";

            foreach (DataRow r in SqlMeta.Tabela(connectionString, "SELECT COD, NOME FROM ZWEBSERVICE_METODO WHERE WS = @cod ORDER BY COD", "@cod", cod).Rows)
            {
                METODOS.Add(new WsMetodo { COD = SqlMeta.I(r, "COD"), NOME = SqlMeta.S(r, "NOME") ?? "" });
            }
        }

        /// <summary>Carrega o serviço deixando em METODOS só o método pedido.</summary>
        public void GetServicoByMetodo(int codWs, int codMetodo, string connectionString)
        {
            GetServico(codWs, connectionString);
            METODOS = METODOS.FindAll(m => m.COD == codMetodo);
        }
    }

    /// <summary>Operação de um serviço web.</summary>
    public class WsMetodo
    {
        public int COD { get; set; }
        public string NOME { get; set; } = "";
    }
}
