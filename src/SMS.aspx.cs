/*
 * Sends the Relatorio resource text to the browser as a downloaded HTML file.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Gestor.Properties;

namespace Gestor
{
public partial class SMS : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        relatorio();
    }

    private void relatorio() {
      var dados=  Resources.Relatorio;

      // The headers turn the whole rendered page, with the resource in lblteste, into a file named
      // relatorio teste.html; ClearContent drops anything written before rendering.
      string attachment = string.Format("attachment; filename={0}.html", "relatorio teste");
      Response.ClearContent();
      Response.AddHeader("content-disposition", attachment);
      Response.ContentType = "text/html";
      lblteste.Text = dados;

      this.Page.ClientScript.RegisterStartupScript(this.GetType(), "", "window.close();", true);

      
    }

}
}
