using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// An event a screen runs after saving (ZEVENTOS_TELA): the page method named first in
    /// NOME_EVENTO ("[SendMail]") called with PARAMETROS ("[a],[b]"), plus the record's COD when
    /// USAREG; ACAO is its acao_evento code.
    /// </summary>
    public class EventoTela
    {
        public string NOME_EVENTO { get; set; }
        public string PARAMETROS { get; set; }
        public bool USAREG { get; set; }
        public string MENSAGEM { get; set; }

        public List<EventoTela> Get_allEventos(int codTela, string connectionString)
        {
            return Lista(connectionString, "SELECT * FROM ZEVENTOS_TELA WHERE COD_TELA = @TELA ORDER BY COD", "@TELA", codTela);
        }

        public List<EventoTela> Get_EventosByAcao(int codTela, int acao, string connectionString)
        {
            return Lista(connectionString, "SELECT * FROM ZEVENTOS_TELA WHERE COD_TELA = @TELA AND ACAO = @ACAO ORDER BY COD",
                "@TELA", codTela, "@ACAO", acao);
        }

        static List<EventoTela> Lista(string connectionString, string sql, params object[] pars)
        {
            var lista = new List<EventoTela>();
            foreach (DataRow r in SqlMeta.Tabela(connectionString, sql, pars).Rows)
            {
                lista.Add(new EventoTela
                {
                    NOME_EVENTO = SqlMeta.S(r, "NOME_EVENTO") ?? "",
                    PARAMETROS = SqlMeta.S(r, "PARAMETROS") ?? "",
                    USAREG = SqlMeta.B(r, "USAREG"),
                    MENSAGEM = SqlMeta.S(r, "MENSAGEM")
                });
            }
            return lista;
        }
    }
}
