/*
 * Reads sender mail accounts from ZEMAIL through SqlMeta and sends messages over SMTP with one
 * account's settings. Get_EmailByCod and Get_allEmails both build their objects through Lista,
 * which fills the private fields from each row. EnviarEmail relies on those fields, so an Email
 * created directly has an empty address and host.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace Gestor.Classes
{
    /// <summary>Conta remetente de e-mail (tabela ZEMAIL) e o envio por SMTP com os dados dela.</summary>
    public class Email
    {
        private string nome = "";
        private string email = "";
        private string host = "";
        private int porta;
        private string usuario = "";
        private string senha = "";
        private bool ssl;

        /// <summary>Conta pelo código; sem conta, uma vazia (o envio falha com a mensagem do SmtpClient).</summary>
        public Email Get_EmailByCod(int cod, string connectionString)
        {
            List<Email> lista = Lista(connectionString, " WHERE COD = @cod", "@cod", cod);
            // If several rows match, the first one in COD order is used.
            return lista.Count > 0 ? lista[0] : new Email();
        }

        public List<Email> Get_allEmails(string connectionString, string filtro)
        {
            // The fixed condition keeps the SQL valid when the filter adds nothing, because the
            // filter text always follows an existing WHERE.
            return Lista(connectionString, " WHERE 1=1" + SqlMeta.E(filtro));
        }

        private static List<Email> Lista(string connectionString, string where, params object[] parametros)
        {
            List<Email> lista = new List<Email>();
            // COD appears only in ORDER BY and not in the selected columns, so the objects never
            // hold their code.
            foreach (DataRow r in SqlMeta.Tabela(connectionString, "SELECT NOME, EMAIL, HOST, PORTA, USUARIO, SENHA, USA_SSL FROM ZEMAIL" + where + " ORDER BY COD", parametros).Rows)
            {
                // Null columns become empty strings. Only the address and host are trimmed; name,
                // user and password are kept exactly as stored.
                lista.Add(new Email()
                {
                    nome = SqlMeta.S(r, "NOME") ?? "",
                    email = (SqlMeta.S(r, "EMAIL") ?? "").Trim(),
                    host = (SqlMeta.S(r, "HOST") ?? "").Trim(),
                    porta = SqlMeta.I(r, "PORTA"),
                    usuario = SqlMeta.S(r, "USUARIO") ?? "",
                    senha = SqlMeta.S(r, "SENHA") ?? "",
                    ssl = SqlMeta.B(r, "USA_SSL")
                });
            }
            return lista;
        }

        /// <summary>Envia pela conta; copiaDestino são endereços separados por vírgula ou ponto e vírgula (em cópia).</summary>
        public void EnviarEmail(string emailDestino, string nomeDestino, string assunto, string mensagem, string copiaDestino, bool html = true)
        {
            using (MailMessage msg = new MailMessage())
            {
                msg.From = new MailAddress(email, nome);
                // A null recipient becomes an empty string, and MailAddress rejects an empty
                // string with an exception, so nothing is sent.
                msg.To.Add(new MailAddress((emailDestino ?? "").Trim(), nomeDestino ?? ""));
                foreach (string copia in (copiaDestino ?? "").Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (copia.Trim().Length > 0)
                    {
                        msg.CC.Add(copia.Trim());
                    }
                }
                msg.Subject = assunto ?? "";
                msg.Body = mensagem ?? "";
                msg.IsBodyHtml = html;
                msg.SubjectEncoding = Encoding.UTF8;
                msg.BodyEncoding = Encoding.UTF8;

                // A port of zero or less, such as a NULL PORTA read as 0, falls back to 25.
                using (SmtpClient smtp = new SmtpClient(host, porta > 0 ? porta : 25))
                {
                    smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                    smtp.EnableSsl = ssl;
                    // Servidor sem autenticação quando a conta não tem usuário.
                    if (!string.IsNullOrEmpty(usuario))
                    {
                        smtp.Credentials = new NetworkCredential(usuario, senha);
                    }
                    smtp.Send(msg);
                }
            }
        }
    }
}
