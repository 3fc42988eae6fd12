using System;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using Gestor.Classes;

namespace Gestor.Account
{
    /// <summary>
    /// The signed-in user sets a new password; login sends here the users whose
    /// ALTERAR_SENHA_LOGIN is set, and saving clears that flag.
    /// </summary>
    public class ChangePassword : Page
    {
        protected TextBox txtSenha;
        protected TextBox txtConfirma;

        protected void btnSalvar_Click(object sender, EventArgs e)
        {
            if (!IsValid)
            {
                return;
            }
            string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
            Usuario user = new Usuario().Get_Usuario(User.Identity.Name, connectionString);
            user.AlterarSenha(txtSenha.Text, connectionString);
            Session["UsuarioInfo"] = user;
            Response.Redirect("~/Default.aspx");
        }
    }
}
