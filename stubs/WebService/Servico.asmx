<%@ WebService Language="C#" Class="GestorWs.Servico" %>
// STAND-IN: this service stands in for the customers' own SOAP services that Gestor screens call
// (ZWEBSERVICE / ZWS_TELA rows; WsTela, WebServiceUtil, Teste_WS_2). It is not part of the product.
// Served by the same host as a second ASP.NET application at /ws (Servico.asmx, SOAP 1.1,
// document/literal); Mono compiles this file at its first request, no build step.
// Every answer is computed from the request. Namespace "http://gestor.local/ws/" ends in '/', so the
// SOAPAction RumWs sends (namespace + method) is the action each method expects.
using System;
using System.Globalization;
using System.Linq;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace GestorWs
{
    [WebService(Namespace = Servico.NS, Description = "Serviço de teste do Gestor (substitui os serviços dos clientes)")]
    [WebServiceBinding(ConformsTo = WsiProfiles.None)]
    public class Servico : WebService
    {
        public const string NS = "http://gestor.local/ws/";
        static readonly CultureInfo Br = new CultureInfo("pt-BR");

        /// <summary>Teste_WS_2 (serviço 1, método 1) sends &lt;ns:CTESTE&gt;?&lt;/ns:CTESTE&gt;.</summary>
        [WebMethod(Description = "Eco do texto recebido, com tamanho, maiúsculas e texto invertido")]
        public string Testar(string CTESTE)
        {
            string t = CTESTE ?? "";
            return string.Format("Teste recebido: '{0}' | {1} caractere(s) | maiúsculas '{2}' | invertido '{3}'",
                t, t.Length, t.ToUpper(Br), new string(t.Reverse().ToArray()));
        }

        /// <summary>Fields of a screen in, values for other fields, a message and a flag out.</summary>
        [WebMethod(Description = "Nome em maiúsculas, soma de VALOR1 e VALOR2, mensagem, indicador e bloco separado por ';'")]
        public Resultado Calcular(string NOME, string VALOR1, string VALOR2)
        {
            string nome = (NOME ?? "").Trim();
            decimal v1 = Numero(VALOR1), v2 = Numero(VALOR2), total = v1 + v2;
            var r = new Resultado();
            r.MAIUSCULO = nome.ToUpper(Br);
            r.TOTAL = total.ToString("0.00", Br);
            r.MENSAGEM = string.Format("Calculado para {0}: {1} + {2} = {3}",
                nome.Length > 0 ? r.MAIUSCULO : "(sem nome)", v1.ToString("0.00", Br), v2.ToString("0.00", Br), r.TOTAL);
            r.BLOQUEADO = total > 100m;
            // Initials of the words that start with a letter or digit (never the separator ';').
            string iniciais = string.Concat(nome.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                              .Where(p => char.IsLetterOrDigit(p[0])).Select(p => char.ToUpper(p[0], Br)));
            r.BLOCO = string.Join(";", iniciais, nome.Length.ToString(Br), r.TOTAL);
            return r;
        }

        /// <summary>Rows for a lookup: QTD rows (default 3, at most 100) derived from FILTRO.</summary>
        [WebMethod(Description = "Lista QTD linhas (padrão 3) COD, NOME, DESCRICAO derivadas de FILTRO")]
        [return: XmlArrayItem("ITEM")]
        public Item[] Listar(string FILTRO, string QTD)
        {
            string filtro = (FILTRO ?? "").Trim();
            int n;
            if (!int.TryParse((QTD ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) n = 3;
            n = Math.Max(0, Math.Min(100, n));
            string nome = filtro.Length > 0 ? filtro.ToUpper(Br) : "ITEM";
            var itens = new Item[n];
            for (int i = 0; i < n; i++)
            {
                itens[i] = new Item
                {
                    COD = (i + 1).ToString(CultureInfo.InvariantCulture),
                    NOME = string.Format("{0} {1}", nome, i + 1),
                    DESCRICAO = string.Format("Linha {0} de {1} para o filtro '{2}'", i + 1, n, filtro)
                };
            }
            return itens;
        }

        /// <summary>Always answers with a SOAP fault (HTTP 500) whose faultstring names MOTIVO.</summary>
        [WebMethod(Description = "Responde sempre com uma falha SOAP (soap:Server) com o MOTIVO informado")]
        public string Falhar(string MOTIVO)
        {
            string motivo = string.IsNullOrEmpty(MOTIVO) ? "sem motivo" : MOTIVO.Trim();
            throw new SoapException("Falha pedida ao serviço de teste: " + motivo, SoapException.ServerFaultCode);
        }

        /// <summary>Reads "1.234,56" (screen, pt-BR), "1234.56" or "" (0).</summary>
        static decimal Numero(string s)
        {
            s = (s ?? "").Trim();
            if (s.Length == 0) return 0m;
            if (s.Contains(",")) s = s.Replace(".", "").Replace(",", ".");
            decimal d;
            if (!decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                throw new SoapException("Valor numérico inválido: '" + s + "'", SoapException.ClientFaultCode);
            return d;
        }
    }

    /// <summary>Calcular's answer; the callers read the children by position, so keep this order.</summary>
    public class Resultado
    {
        public string MAIUSCULO = "";
        public string TOTAL = "";
        public string MENSAGEM = "";
        public bool BLOQUEADO;
        public string BLOCO = "";
    }

    /// <summary>One lookup row; the first child is the key the lookup puts in the drop-down.</summary>
    public class Item
    {
        public string COD = "";
        public string NOME = "";
        public string DESCRICAO = "";
    }
}
