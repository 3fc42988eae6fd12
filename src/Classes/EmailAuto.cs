using System;
using System.Collections.Generic;
using System.Data;

namespace Gestor.Classes
{
    /// <summary>Campo trocado no texto do e-mail: CAMPOTAG pelo VALOR do destinatário.</summary>
    [Serializable]
    public class CamposReplace
    {
        public string CAMPOTAG { get; set; }
        public string VALOR { get; set; }
    }

    [Serializable]
    public class Destinatario
    {
        public Destinatario()
        {
            CAMPOSR = new List<CamposReplace>();
        }

        public string NOME { get; set; }
        public string EMAIL { get; set; }
        public List<CamposReplace> CAMPOSR { get; set; }
    }

    /// <summary>
    /// E-mail automático (tabela ZEMAIL_AUTO). Os destinatários são as linhas de VISAO_DESTINATARIOS (tabela ou
    /// view com as colunas NOME e EMAIL); com CAMPO_CHAVE, só as linhas em que CAMPO_CHAVE IN (valores), sendo
    /// valores a lista SQL que o chamador monta (ex.: 12 ou 'a@b.com'). Cada linha de ZEMAIL_AUTO_CAMPO dá um
    /// campo do destinatário: CAMPOTAG recebe o valor da coluna CAMPO da linha dele.
    /// </summary>
    public class EmailAuto
    {
        public EmailAuto()
        {
            DESTINATARIOS = new List<Destinatario>();
        }

        public int REMETENTE { get; set; }
        public string ASSUNTO { get; set; }
        public string TEXTO { get; set; }
        public string COPIA_DESTINO { get; set; }
        public bool HTML { get; set; }
        public string EXEC_PROCEDURE { get; set; }
        public List<Destinatario> DESTINATARIOS { get; set; }

        public List<EmailAuto> Get_allMailAuto(string connectionString, string filtro, string valores)
        {
            List<EmailAuto> lista = new List<EmailAuto>();
            foreach (DataRow r in SqlMeta.Tabela(connectionString, "SELECT * FROM ZEMAIL_AUTO WHERE 1=1" + SqlMeta.E(filtro) + " ORDER BY COD").Rows)
            {
                EmailAuto mail = new EmailAuto();
                mail.Carrega(r, connectionString, valores);
                lista.Add(mail);
            }
            return lista;
        }

        /// <summary>Preenche este objeto com o primeiro e-mail do filtro; sem e-mail, fica sem destinatários.</summary>
        public void Get_MailAuto(string connectionString, string filtro, string valores)
        {
            DataTable dt = SqlMeta.Tabela(connectionString, "SELECT * FROM ZEMAIL_AUTO WHERE 1=1" + SqlMeta.E(filtro) + " ORDER BY COD");
            if (dt.Rows.Count > 0)
            {
                Carrega(dt.Rows[0], connectionString, valores);
            }
        }

        /// <summary>Executa EXEC_PROCEDURE com valores como argumentos (lista SQL do chamador).</summary>
        public void ExecProcedure(string connectionString, string valores)
        {
            if (!string.IsNullOrWhiteSpace(EXEC_PROCEDURE))
            {
                SqlMeta.Executa(connectionString, ("EXEC " + EXEC_PROCEDURE + " " + valores).Trim());
            }
        }

        private void Carrega(DataRow r, string connectionString, string valores)
        {
            REMETENTE = SqlMeta.I(r, "REMETENTE");
            ASSUNTO = SqlMeta.S(r, "ASSUNTO") ?? "";
            TEXTO = SqlMeta.S(r, "TEXTO") ?? "";
            COPIA_DESTINO = SqlMeta.S(r, "COPIA_DESTINO") ?? "";
            HTML = SqlMeta.B(r, "HTML");
            EXEC_PROCEDURE = SqlMeta.S(r, "EXEC_PROCEDURE") ?? "";
            DESTINATARIOS = new List<Destinatario>();

            string visao = (SqlMeta.S(r, "VISAO_DESTINATARIOS") ?? "").Trim();
            string chave = (SqlMeta.S(r, "CAMPO_CHAVE") ?? "").Trim();
            if (visao.Length == 0)
            {
                return;
            }
            DataTable campos = SqlMeta.Tabela(connectionString,
                "SELECT CAMPOTAG, CAMPO FROM ZEMAIL_AUTO_CAMPO WHERE EMAIL_AUTO = @cod ORDER BY COD", "@cod", SqlMeta.I(r, "COD"));
            string sql = "SELECT * FROM " + visao;
            if (chave.Length > 0)
            {
                // Um e-mail com chave vai só às chaves dadas (o lembrete de senha, chamado sem valores
                // por MailAuto, não vai a todos os usuários).
                if (string.IsNullOrWhiteSpace(valores))
                {
                    return;
                }
                sql += " WHERE " + chave + " IN (" + valores + ")";
            }
            foreach (DataRow linha in SqlMeta.Tabela(connectionString, sql).Rows)
            {
                Destinatario dest = new Destinatario() { NOME = SqlMeta.S(linha, "NOME") ?? "", EMAIL = (SqlMeta.S(linha, "EMAIL") ?? "").Trim() };
                if (dest.EMAIL.Length == 0)
                {
                    continue;
                }
                foreach (DataRow campo in campos.Rows)
                {
                    string tag = SqlMeta.S(campo, "CAMPOTAG") ?? "";
                    if (tag.Length > 0)
                    {
                        dest.CAMPOSR.Add(new CamposReplace() { CAMPOTAG = tag, VALOR = SqlMeta.S(linha, (SqlMeta.S(campo, "CAMPO") ?? "").Trim()) ?? "" });
                    }
                }
                DESTINATARIOS.Add(dest);
            }
        }
    }
}
