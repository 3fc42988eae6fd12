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
                return Carrega(connectionString, " AND COD = @cod", SqlParte3.Param("@cod", cod));
            }

            string sql = " AND ISNULL(PAGO, 0) = 0";
            List<SqlParameter> ps = new List<SqlParameter>();
            if (!string.IsNullOrWhiteSpace(competencia))
            {
                sql += " AND COMPETENCIA = @competencia";
                ps.Add(SqlParte3.Param("@competencia", competencia.Trim()));
            }
            if (!string.IsNullOrWhiteSpace(apartamento))
            {
                sql += " AND COD_AP = @ap";
                ps.Add(SqlParte3.Param("@ap", Convert.ToInt32(apartamento)));
            }
            return Carrega(connectionString, sql + " " + (filtroExtra ?? "") + " ORDER BY VENCIMENTO, COD", ps.ToArray());
        }

        /// <summary>Boletos devolvidos pela visão/procedimento do relatório com os valores dos parâmetros.</summary>
        public List<DadosBoleto> Get_BoletosV2(string nomeView, string valores, string connectionString)
        {
            return DaTabela(SqlParte3.Visao(connectionString, nomeView, valores), connectionString);
        }

        /// <summary>
        /// Recarrega o título cod neste objeto com o novo vencimento (dd/MM/yyyy). O valor não muda:
        /// multa e juros seguem nas instruções do boleto. O cadastro do título não é alterado.
        /// </summary>
        public void Get_BoletoAtiazado(int cod, string vencimento, string connectionString)
        {
            List<DadosBoleto> lista = Carrega(connectionString, " AND COD = @cod", SqlParte3.Param("@cod", cod));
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
            VENCIMENTO = SqlParte3.LeData(vencimento).Date;
        }

        private static int EmiteTaxa(string competencia, string apartamento, string connectionString, string vencimento, string valor, string observacao)
        {
            if (string.IsNullOrWhiteSpace(apartamento))
            {
                throw new Exception("Informe o apartamento para emitir a taxa.");
            }
            // A fee goes on the cedente of the apartment's latest title; the first cedente when it has none.
            object cedente = SqlParte3.Escalar(connectionString, "SELECT TOP 1 COD_CEDENTE FROM CONTAS_RECEBER WHERE COD_AP = @ap ORDER BY COD DESC",
                SqlParte3.Param("@ap", Convert.ToInt32(apartamento))) ?? SqlParte3.Escalar(connectionString, "SELECT TOP 1 COD FROM CEDENTES ORDER BY COD");
            if (cedente == null || cedente is DBNull)
            {
                throw new Exception("Nenhum cedente cadastrado.");
            }
            DateTime venc = string.IsNullOrWhiteSpace(vencimento) ? DateTime.Today : SqlParte3.LeData(vencimento).Date;

            int cod = Convert.ToInt32(SqlParte3.Escalar(connectionString,
                "INSERT INTO CONTAS_RECEBER (COD_AP, COD_CEDENTE, COMPETENCIA, VENCIMENTO, VALOR, OBSERVACAO, PAGO) "
                + "VALUES (@ap, @cedente, @competencia, @vencimento, @valor, @observacao, 0); SELECT SCOPE_IDENTITY()",
                SqlParte3.Param("@ap", Convert.ToInt32(apartamento)),
                SqlParte3.Param("@cedente", Convert.ToInt32(cedente)),
                SqlParte3.Param("@competencia", (competencia ?? "").Trim()),
                SqlParte3.Param("@vencimento", venc),
                SqlParte3.Param("@valor", decimal.Parse(valor.Trim(), CultureInfo.InvariantCulture)),
                SqlParte3.Param("@observacao", observacao ?? "")));

            // Nosso número = "24" + código do registro (regra de BolCaixa para o número do título).
            SqlParte3.Executa(connectionString, "UPDATE CONTAS_RECEBER SET NOSSO_NUMERO = @nn WHERE COD = @cod",
                SqlParte3.Param("@nn", "24" + cod.ToString().PadLeft(15, '0')), SqlParte3.Param("@cod", cod));
            return cod;
        }

        private static List<DadosBoleto> Carrega(string connectionString, string condicao, params SqlParameter[] ps)
        {
            return DaTabela(SqlParte3.Tabela(connectionString, Selecao + condicao, ps), connectionString);
        }

        private static List<DadosBoleto> DaTabela(DataTable dt, string connectionString)
        {
            List<DadosBoleto> lista = new List<DadosBoleto>();
            Dictionary<int, List<InstrucaoBoleto>> instrucoes = new Dictionary<int, List<InstrucaoBoleto>>();
            foreach (DataRow r in dt.Rows)
            {
                int cedente = SqlParte3.Inteiro(r, "COD_CEDENTE");
                if (!instrucoes.ContainsKey(cedente))
                {
                    instrucoes[cedente] = Instrucoes(cedente, connectionString);
                }
                lista.Add(new DadosBoleto
                {
                    COD = SqlParte3.Inteiro(r, "COD"),
                    COD_BANCO = SqlParte3.Inteiro(r, "COD_BANCO"),
                    CNPJ_CEDENTE = SqlParte3.Texto(r, "CNPJ_CEDENTE"),
                    NOME_CEDENTE = SqlParte3.Texto(r, "NOME_CEDENTE"),
                    AGENCIA = SqlParte3.Texto(r, "AGENCIA"),
                    CONTA = SqlParte3.Texto(r, "CONTA"),
                    DV = SqlParte3.Texto(r, "DV"),
                    CARTEIRA = SqlParte3.Texto(r, "CARTEIRA"),
                    VENCIMENTO = SqlParte3.Data(r, "VENCIMENTO"),
                    VALOR = SqlParte3.Decimal(r, "VALOR"),
                    NOSSO_NUM = SqlParte3.Texto(r, "NOSSO_NUMERO"),
                    NUM_TITULO = SqlParte3.Texto(r, "NUM_TITULO"),
                    ESPECIE = SqlParte3.Texto(r, "ESPECIE"),
                    OBSERVACAO = SqlParte3.Texto(r, "OBSERVACAO"),
                    SACADO = new SacadoBoleto
                    {
                        NOME = SqlParte3.Texto(r, "NOME_SACADO"),
                        CPF = SqlParte3.Texto(r, "CPF_SACADO"),
                        ENDERECO = SqlParte3.Texto(r, "ENDERECO"),
                        COMPLEMENTO = SqlParte3.Texto(r, "COMPLEMENTO"),
                        BAIRRO = SqlParte3.Texto(r, "BAIRRO"),
                        CIDADE = SqlParte3.Texto(r, "CIDADE"),
                        CEP = SqlParte3.Texto(r, "CEP"),
                        UF = SqlParte3.Texto(r, "UF")
                    },
                    INSTRUCOES = new List<InstrucaoBoleto>(instrucoes[cedente])
                });
            }
            return lista;
        }

        private static List<InstrucaoBoleto> Instrucoes(int codCedente, string connectionString)
        {
            List<InstrucaoBoleto> lista = new List<InstrucaoBoleto>();
            foreach (DataRow r in SqlParte3.Tabela(connectionString,
                "SELECT INSTRUCAO, VALOR, VALOR_DIA FROM INSTRUCOES_BOLETO WHERE COD_CEDENTE = @cedente ORDER BY COD",
                SqlParte3.Param("@cedente", codCedente)).Rows)
            {
                lista.Add(new InstrucaoBoleto
                {
                    INSTRUCAO = SqlParte3.Texto(r, "INSTRUCAO"),
                    VALOR = SqlParte3.Decimal(r, "VALOR"),
                    VALOR_DIA = SqlParte3.Booleano(r, "VALOR_DIA")
                });
            }
            return lista;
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
