/*
 * Shows the request's erro value on the page, HTML-encoded so any markup in it appears as text.
 */
using System;
using System.Web;

namespace Gestor
{
    public class Erro : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label lblerro;

        protected void Page_Load(object sender, EventArgs e)
        {
            string mensagem = Request["erro"];
            this.lblerro.Text = HttpUtility.HtmlEncode(mensagem);
        }
    }
}
