using System;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>
    /// Linha de um arquivo de retorno CNAB240: baixa o título de mesmo nosso número em CONTAS_RECEBER.
    /// </summary>
    public class Retorno240
    {
        public string NOSSONUMERO { get; set; } = "";
        public DateTime VENCIMENTO { get; set; }
        public DateTime DATAPAGAMENTO { get; set; }
        public decimal VALORPAGO { get; set; }
        public string STATUS { get; set; } = "";

        /// <summary>
        /// Marca o título como pago (data e valor do retorno); false se o nosso número não existe.
        /// Um nosso número de 17 dígitos (modalidade + emissão + 15) também acha o título
        /// cadastrado só com os 15 dígitos, com ou sem zeros à esquerda.
        /// </summary>
        public bool BaixaTituloRetorno(string connectionString)
        {
            string nn = (NOSSONUMERO ?? "").Trim();
            if (nn.Length == 0)
            {
                return false;
            }
            string nn15 = nn.Length == 17 ? nn.Substring(2) : nn;
            string nnCurto = nn15.TrimStart('0');

            DataTable dt = SqlMeta.Tabela(connectionString,
                "SELECT COD FROM CONTAS_RECEBER WHERE NOSSO_NUMERO = @nn OR NOSSO_NUMERO = @nn15 OR NOSSO_NUMERO = @nnCurto",
                "@nn", nn, "@nn15", nn15, "@nnCurto", nnCurto);
            foreach (DataRow r in dt.Rows)
            {
                SqlMeta.Executa(connectionString,
                    "UPDATE CONTAS_RECEBER SET PAGO = 1, DATA_PAGAMENTO = @data, VALOR_PAGO = @valor WHERE COD = @cod",
                    "@data", DATAPAGAMENTO == DateTime.MinValue ? (object)null : DATAPAGAMENTO,
                    "@valor", VALORPAGO,
                    "@cod", SqlMeta.I(r, "COD"));
            }
            return dt.Rows.Count > 0;
        }
    }
}
