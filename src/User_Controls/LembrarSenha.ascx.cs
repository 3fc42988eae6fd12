/*
 * Password reminder pop-up. The typed email is passed as a quoted value to the automatic email
 * template chosen by CODMAIL, which yields the recipients. Each recipient gets the template text
 * with its tags replaced and is mailed from the template's sender, and then the template's
 * procedure, if any, runs. No recipients means no matching user, and every outcome or error is
 * shown through HandlerMessage.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Gestor.User_Controls
{
    public partial class LembrarSenha : System.Web.UI.UserControl
    {
        #region Variaveis Locais
        /// <summary>
        /// Selects the template row as COD=&lt;value&gt;. The host must set it on each request,
        /// since it is a plain field.
        /// </summary>
        private int codMail;

        public int CODMAIL
        {
            get { return codMail; }
            set { codMail = value; }
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btnEnviar_Click(object sender, EventArgs e)
        {
            BaseMaster objBase = new BaseMaster()
            {
                Page = this.Page
            };
            try
            {
                #region Montar Dados
                Base objBaseHelper = new Base( )
                {
                    Page = this.Page
                };
                // Quotes in the address are doubled and the whole value is wrapped in quotes, so
                // ab'c becomes 'ab''c'.
                string pValores = String.Format("'{0}'", txtEmail.Text.Replace("'", "''"));
                Classes.EmailAuto email = new Classes.EmailAuto();
                email.Get_MailAuto(objBaseHelper.CONNECTIONSTRING, String.Format("COD={0}",codMail), pValores);
                Classes.Email remetente = new Classes.Email().Get_EmailByCod(email.REMETENTE, objBaseHelper.CONNECTIONSTRING);
                string msg = String.Format("{0}: ", email.ASSUNTO);
                if (email.DESTINATARIOS.Count > 0)
                {
                    foreach (Classes.Destinatario destinatario in email.DESTINATARIOS)
                    {
                        // Each recipient starts from the untouched template text, so one
                        // recipient's replacements never carry into the next.
                        string msg2 = email.TEXTO;
                        foreach (Classes.CamposReplace replace in destinatario.CAMPOSR)
                        {
                            msg2 = msg2.Replace(replace.CAMPOTAG, replace.VALOR);
                        }
                        msg += destinatario.NOME;
                        remetente.EnviarEmail(destinatario.EMAIL,
                                              destinatario.NOME,
                                              email.ASSUNTO,
                                              msg2, email.COPIA_DESTINO, email.HTML);
                    }
                    // COMANDO A SER EXECUTADO
                    if (!string.IsNullOrEmpty(email.EXEC_PROCEDURE))
                        email.ExecProcedure(objBaseHelper.CONNECTIONSTRING, "");
                    // The success message is shown once, after all sends. A send that throws skips
                    // both this message and the procedure, and the error is shown instead.
                    objBase.HandlerMessage("Sua senha foi enviada por email com sucesso.");
                }
                else
                    objBase.HandlerMessage("Usuário não encontrado, verifique os dados informados");
                #endregion
            }
            catch (Exception ex)
            {
                objBase.HandlerMessage(ex.Message);
            }
        }

        public void LimparCampos()
        {
            txtEmail.Text = "";
        }
    }
}
