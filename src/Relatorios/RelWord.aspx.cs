/*
 * Code-behind for a page whose load handler is empty, so it adds no server-side behavior.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Gestor.Classes;

namespace Gestor.Relatorios
{
    public partial class RelWord : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
