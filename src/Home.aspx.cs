/*
 * Shows the home screen text from the system settings. The settings are read from the database
 * once and kept in Session["CONFSISTEMA"], where the other pages read them. The title comes from
 * NOME, and with no home text configured the visitor is sent to the login page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Gestor.Classes;

namespace Gestor
{
public partial class Home : Gestor.Base
{

    private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

    private Classes.Sistema ConfSistema;

    public Classes.Sistema CONFSISTEMA
    {
        get { return ConfSistema; }
        set { ConfSistema = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
	{
		try
        {
            CONFSISTEMA = (Classes.Sistema)Session["CONFSISTEMA"];
           
            // Only the first request of a session reaches the database; later ones reuse the
            // object in session.
            if (CONFSISTEMA == null)
            {
                CONFSISTEMA = new Classes.Sistema();
                CONFSISTEMA.GetConfiguracao(connectionString);

                Session["CONFSISTEMA"] = this.CONFSISTEMA;
            }

            this.Title = this.CONFSISTEMA.NOME;
            
            if (!string.IsNullOrEmpty(CONFSISTEMA.TELA_HOME))
            {
                lblCustomHome.Text = CONFSISTEMA.TELA_HOME;
            }
            else
            {
                // false keeps the response from ending here, so no ThreadAbortException reaches
                // the catch below.
                Response.Redirect("~/login.aspx", false);
            }

		}
		catch (Exception ex)
		{
            new Gestor.BaseMaster()
            {
                Page = this.Page
            }.HandlerMessage(ex.Message);
		}

	}


}
}
