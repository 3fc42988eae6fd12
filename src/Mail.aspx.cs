/*
 * Sends one message typed into the form, using the first sender returned by Get_allEmails. It
 * reports success or the error text through a BaseMaster bound to this page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using Gestor.Classes;

namespace Gestor
{
public partial class Mail : Gestor.Base
{
    private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    protected void btnEnviar_Click(object sender, EventArgs e)
    {
        BaseMaster _basemaster = new BaseMaster() { Page = this.Page };

        try
        {
            // First throws when no sender is configured, and the catch shows that as the error
            // message.
            Email mail = new Email().Get_allEmails(connectionString, "").First();

            // Mono writes the message box's text after the markup's indentation tabs, which the browser posts back.
            mail.EnviarEmail(txtDestinatario.Text, "", this.txtAssunto.Text, this.txtMensagem.Text.TrimStart('\t'), this.txtCopia.Text);

            _basemaster.HandlerMessage("Email enviado com sucesso");
        }
        catch (Exception ex)
        {
            _basemaster.Page = this.Page;
            _basemaster.HandlerMessage(ex.Message);
        }

    }
}
}
