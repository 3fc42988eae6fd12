using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace Gestor.Classes
{
    /// <summary>
    /// Boleto de um título a receber (CONTAS_RECEBER) com cedente (CEDENTES), sacado (APARTAMENTOS)
    /// e instruções (INSTRUCOES_BOLETO). Nenhuma propriedade fica nula: BolCaixa chama ToString em
    /// todas para preencher o balancete.
    /// </summary>
    [Serializable]
    public class DadosBoleto
    {
        public int COD { get; set; }
        public int COD_BANCO { get; set; }
        public string CNPJ_CEDENTE { get; set; } = "";
        public string NOME_CEDENTE { get; set; } = "";
        public string AGENCIA { get; set; } = "";
        public string CONTA { get; set; } = "";
        public string DV { get; set; } = "";
        public string CARTEIRA { get; set; } = "";
        public DateTime VENCIMENTO { get; set; }
        public decimal VALOR { get; set; }
        public string NOSSO_NUM { get; set; } = "";
        public string NUM_TITULO { get; set; } = "";
        public string ESPECIE { get; set; } = "";
        public string OBSERVACAO { get; set; } = "";
        public SacadoBoleto SACADO { get; set; } = new SacadoBoleto();
        public List<InstrucaoBoleto> INSTRUCOES { get; set; } = new List<InstrucaoBoleto>();

        // Uma linha por título, com as colunas que DaTabela lê; as visões de Get_BoletosV2 devolvem
        // as mesmas colunas.
        private const string Selecao =
            "SELECT * FROM (SELECT CR.COD, CR.COD AS NUM_TITULO, CR.COD_AP, CR.COMPETENCIA, CR.VENCIMENTO, CR.VALOR, "
            + "CR.NOSSO_NUMERO, CR.OBSERVACAO, CR.ACORDO, CR.PAGO, "
            + "C.COD AS COD_CEDENTE, C.COD_BANCO, C.CNPJ_CEDENTE, C.NOME_CEDENTE, C.AGENCIA, C.CONTA, C.DV, C.CARTEIRA, C.ESPECIE, "
            + "A.NOME_SACADO, A.CPF_SACADO, A.ENDERECO, A.COMPLEMENTO, A.BAIRRO, A.CIDADE, A.CEP, A.UF "
            + "FROM CONTAS_RECEBER CR "
            + "INNER JOIN CEDENTES C ON C.COD = CR.COD_CEDENTE "
            + "INNER JOIN APARTAMENTOS A ON A.COD = CR.COD_AP) B WHERE 1=1";

        /// <summary>
        /// Boletos em aberto do mês (competência MM/yyyy) e apartamento; vazio = todos.
        /// filtroExtra é SQL acrescentado como veio (" AND COMPETENCIA = '..' ...").
        /// Com flag (não é segunda via) e valor informado, emite antes um título novo (taxa) para o apartamento,
        /// com o valor (texto com ponto decimal), a observação e o vencimento dados, e devolve só ele.
        /// O vencimento não filtra: a página muda a data com Get_BoletoAtiazado.
        /// </summary>
        public List<DadosBoleto> Get_Boletos(string competencia, string apartamento, string connectionString, string vencimento, string valor, string observacao, string filtroExtra, bool flag)
        {
            if (flag && !string.IsNullOrWhiteSpace(valor))
            {
                int cod = EmiteTaxa(competencia, apartamento, connectionString, vencimento, valor, observacao);
                return Carrega(connectionString, " AND COD = @cod", "@cod", cod);
            }

            string sql = " AND ISNULL(PAGO, 0) = 0";
            List<SqlParameter> ps = new List<SqlParameter>();
            if (!string.IsNullOrWhiteSpace(competencia))
            {
                sql += " AND COMPETENCIA = @competencia";
                ps.Add(new SqlParameter("@competencia", competencia.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(apartamento))
            {
                sql += " AND COD_AP = @ap";
                ps.Add(new SqlParameter("@ap", Convert.ToInt32(apartamento)));
            }
            return Carrega(connectionString, sql + " " + (filtroExtra ?? "") + " ORDER BY VENCIMENTO, COD", ps.ToArray());
        }

        /// <summary>Boletos devolvidos pela visão/procedimento do relatório com os valores dos parâmetros.</summary>
        public List<DadosBoleto> Get_BoletosV2(string nomeView, string valores, string connectionString)
        {
            return DaTabela(SqlMeta.Visao(connectionString, nomeView, valores), connectionString);
        }

        /// <summary>
        /// Recarrega o título cod neste objeto com o novo vencimento (dd/MM/yyyy). O valor não muda:
        /// multa e juros seguem nas instruções do boleto. O cadastro do título não é alterado.
        /// </summary>
        public void Get_BoletoAtiazado(int cod, string vencimento, string connectionString)
        {
            List<DadosBoleto> lista = Carrega(connectionString, " AND COD = @cod", "@cod", cod);
            if (lista.Count == 0)
            {
                throw new Exception(string.Format("Boleto {0} não encontrado.", cod));
            }
            DadosBoleto b = lista[0];
            COD = b.COD;
            COD_BANCO = b.COD_BANCO;
            CNPJ_CEDENTE = b.CNPJ_CEDENTE;
            NOME_CEDENTE = b.NOME_CEDENTE;
            AGENCIA = b.AGENCIA;
            CONTA = b.CONTA;
            DV = b.DV;
            CARTEIRA = b.CARTEIRA;
            VALOR = b.VALOR;
            NOSSO_NUM = b.NOSSO_NUM;
            NUM_TITULO = b.NUM_TITULO;
            ESPECIE = b.ESPECIE;
            OBSERVACAO = b.OBSERVACAO;
            SACADO = b.SACADO;
            INSTRUCOES = b.INSTRUCOES;
            VENCIMENTO = LeData(vencimento).Date;
        }

        private static int EmiteTaxa(string competencia, string apartamento, string connectionString, string vencimento, string valor, string observacao)
        {
            if (string.IsNullOrWhiteSpace(apartamento))
            {
                throw new Exception("Informe o apartamento para emitir a taxa.");
            }
            // A fee goes on the cedente of the apartment's latest title; the first cedente when it has none.
            object cedente = SqlMeta.Escalar(connectionString, "SELECT TOP 1 COD_CEDENTE FROM CONTAS_RECEBER WHERE COD_AP = @ap ORDER BY COD DESC",
                "@ap", Convert.ToInt32(apartamento)) ?? SqlMeta.Escalar(connectionString, "SELECT TOP 1 COD FROM CEDENTES ORDER BY COD");
            if (cedente == null || cedente is DBNull)
            {
                throw new Exception("Nenhum cedente cadastrado.");
            }
            DateTime venc = string.IsNullOrWhiteSpace(vencimento) ? DateTime.Today : LeData(vencimento).Date;

            int cod = Convert.ToInt32(SqlMeta.Escalar(connectionString,
                "INSERT INTO CONTAS_RECEBER (COD_AP, COD_CEDENTE, COMPETENCIA, VENCIMENTO, VALOR, OBSERVACAO, PAGO) "
                + "VALUES (@ap, @cedente, @competencia, @vencimento, @valor, @observacao, 0); SELECT SCOPE_IDENTITY()",
                "@ap", Convert.ToInt32(apartamento),
                "@cedente", Convert.ToInt32(cedente),
                "@competencia", (competencia ?? "").Trim(),
                "@vencimento", venc,
                "@valor", decimal.Parse(valor.Trim(), CultureInfo.InvariantCulture),
                "@observacao", observacao ?? ""));

            // Nosso número = "24" + código do registro (regra de BolCaixa para o número do título).
            SqlMeta.Executa(connectionString, "UPDATE CONTAS_RECEBER SET NOSSO_NUMERO = @nn WHERE COD = @cod",
                "@nn", "24" + cod.ToString().PadLeft(15, '0'), "@cod", cod);
            return cod;
        }

        private static List<DadosBoleto> Carrega(string connectionString, string condicao, params object[] ps)
        {
            return DaTabela(SqlMeta.Tabela(connectionString, Selecao + condicao, ps), connectionString);
        }

        private static List<DadosBoleto> DaTabela(DataTable dt, string connectionString)
        {
            List<DadosBoleto> lista = new List<DadosBoleto>();
            Dictionary<int, List<InstrucaoBoleto>> instrucoes = new Dictionary<int, List<InstrucaoBoleto>>();
            foreach (DataRow r in dt.Rows)
            {
                int cedente = SqlMeta.I(r, "COD_CEDENTE");
                if (!instrucoes.ContainsKey(cedente))
                {
                    instrucoes[cedente] = Instrucoes(cedente, connectionString);
                }
                lista.Add(new DadosBoleto
                {
                    COD = SqlMeta.I(r, "COD"),
                    COD_BANCO = SqlMeta.I(r, "COD_BANCO"),
                    CNPJ_CEDENTE = SqlMeta.S(r, "CNPJ_CEDENTE") ?? "",
                    NOME_CEDENTE = SqlMeta.S(r, "NOME_CEDENTE") ?? "",
                    AGENCIA = SqlMeta.S(r, "AGENCIA") ?? "",
                    CONTA = SqlMeta.S(r, "CONTA") ?? "",
                    DV = SqlMeta.S(r, "DV") ?? "",
                    CARTEIRA = SqlMeta.S(r, "CARTEIRA") ?? "",
                    VENCIMENTO = SqlMeta.Data(r, "VENCIMENTO"),
                    VALOR = SqlMeta.D(r, "VALOR"),
                    NOSSO_NUM = SqlMeta.S(r, "NOSSO_NUMERO") ?? "",
                    NUM_TITULO = SqlMeta.S(r, "NUM_TITULO") ?? "",
                    ESPECIE = SqlMeta.S(r, "ESPECIE") ?? "",
                    OBSERVACAO = SqlMeta.S(r, "OBSERVACAO") ?? "",
                    SACADO = new SacadoBoleto
                    {
                        NOME = SqlMeta.S(r, "NOME_SACADO") ?? "",
                        CPF = SqlMeta.S(r, "CPF_SACADO") ?? "",
                        ENDERECO = SqlMeta.S(r, "ENDERECO") ?? "",
                        COMPLEMENTO = SqlMeta.S(r, "COMPLEMENTO") ?? "",
                        BAIRRO = SqlMeta.S(r, "BAIRRO") ?? "",
                        CIDADE = SqlMeta.S(r, "CIDADE") ?? "",
                        CEP = SqlMeta.S(r, "CEP") ?? "",
                        UF = SqlMeta.S(r, "UF") ?? ""
                    },
                    INSTRUCOES = new List<InstrucaoBoleto>(instrucoes[cedente])
                });
            }
            return lista;
        }

        private static List<InstrucaoBoleto> Instrucoes(int codCedente, string connectionString)
        {
            List<InstrucaoBoleto> lista = new List<InstrucaoBoleto>();
            foreach (DataRow r in SqlMeta.Tabela(connectionString,
                "SELECT INSTRUCAO, VALOR, VALOR_DIA FROM INSTRUCOES_BOLETO WHERE COD_CEDENTE = @cedente ORDER BY COD",
                "@cedente", codCedente).Rows)
            {
                lista.Add(new InstrucaoBoleto
                {
                    INSTRUCAO = SqlMeta.S(r, "INSTRUCAO") ?? "",
                    VALOR = SqlMeta.D(r, "VALOR"),
                    VALOR_DIA = SqlMeta.B(r, "VALOR_DIA")
                });
            }
            return lista;
        }

        /// <summary>Data digitada na tela (dd/MM/yyyy); aceita também o formato invariante.</summary>
        private static DateTime LeData(string texto)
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

    /// <summary>Pagador do boleto (dados do apartamento).</summary>
    [Serializable]
    public class SacadoBoleto
    {
        public string CPF { get; set; } = "";
        public string NOME { get; set; } = "";
        public string ENDERECO { get; set; } = "";
        public string BAIRRO { get; set; } = "";
        public string CIDADE { get; set; } = "";
        public string CEP { get; set; } = "";
        public string UF { get; set; } = "";
        public string COMPLEMENTO { get; set; } = "";
    }

    /// <summary>Instrução impressa nos boletos de um cedente (INSTRUCOES_BOLETO).</summary>
    [Serializable]
    public class InstrucaoBoleto
    {
        /// <summary>"código-descrição".</summary>
        public string INSTRUCAO { get; set; } = "";
        public decimal VALOR { get; set; }
        /// <summary>Valor por dia (juros): o boleto usa o valor truncado.</summary>
        public bool VALOR_DIA { get; set; }
    }
}
