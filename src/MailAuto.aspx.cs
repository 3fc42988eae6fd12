/*
 * Sends the automatic e-mails stored in the database: all of them, or only the one whose COD is
 * given as ?mail=. For each rule it loads the sender, fills the text per recipient by replacing
 * each field tag with its value, and sends it. Afterwards it runs the rule's procedure if one is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using Gestor.Classes;

namespace Gestor
{
public partial class MailAuto : Page
{

    private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

    private SiteMaster principal;

    protected void Page_Load(object sender, EventArgs e)
    {
        principal = new SiteMaster { Page = this };
        try
        {
            // A non-numeric mail value makes int.Parse throw; zero or a negative number sends
            // every rule.
            int cod = string.IsNullOrEmpty(Request["mail"]) ? 0 : int.Parse(Request["mail"]);
            List<EmailAuto> mailsAuto;

            if (cod > 0)
            {
                mailsAuto = new EmailAuto().Get_allMailAuto(connectionString,string.Format( "COD={0}", cod), "");
            }
            else
            {
                mailsAuto = new EmailAuto().Get_allMailAuto(connectionString, "", "");
            }
            //1 select nos emails automaticos e manda para a classe
            foreach (EmailAuto row in mailsAuto)
            {
                Email mail = new Email().Get_EmailByCod(row.REMETENTE, connectionString);
                string envElog = string.Format("{0}: ", row.ASSUNTO);

                foreach (Destinatario dest in row.DESTINATARIOS)
                {
                    // The text starts over from TEXTO for each recipient, so one recipient's
                    // values never reach the next message. Example: tag [VALOR] with value 10
                    // turns "Total [VALOR]" into "Total 10".
                    string msg = row.TEXTO;
                    //4 para cada destinatario os seus campos
                    foreach (var campo in dest.CAMPOSR)
                    {
                        msg = msg.Replace(campo.CAMPOTAG, campo.VALOR);
                    }
                    envElog += dest.NOME;
                    // An exception from any send stops the run at that point; later recipients and
                    // rules are skipped and the error is shown.
                    mail.EnviarEmail(dest.EMAIL, dest.NOME, row.ASSUNTO, msg, row.COPIA_DESTINO, row.HTML);
                }

                // Runs only after every recipient of the rule has been sent.
                if (!string.IsNullOrEmpty(row.EXEC_PROCEDURE))
                {
                    row.ExecProcedure(connectionString, "");
                }


            }
        }
        catch (Exception ex)
        {
            principal.HandlerMessage(ex.Message);
        }
    }
}
}
