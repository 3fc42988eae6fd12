/*
 * Runs the login page. Init loads the system settings from the database on each request and wires
 * the wait notice and the custom CSS script. Load shows the logo and sets up the forgot-password
 * and sign-up controls. Authenticate checks the user against the database and stores it in
 * Session["UsuarioInfo"] for the other pages. It then optionally logs the access and redirects.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Gestor.Classes;
using ComumWeb;

namespace Gestor
{
public partial class Login : System.Web.UI.Page
{
    private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

    private Classes.Sistema ConfSistema;

    protected override void OnInit(EventArgs e)
	{
        try
        {
           // A fresh Sistema on every request, not the session copy that Home keeps.
           ConfSistema = new Classes.Sistema();
           ConfSistema.GetConfiguracao(connectionString);


        	if (this.Page.IsPostBack) {
                ClientScript.RegisterStartupScript(typeof(Page), "TiraDivAguarde", "HideAviso();", true);
                ScriptManager.RegisterStartupScript(this, typeof(Page), "TiraDivAguarde", "HideAviso();", true);
            }

            ClientScript.RegisterOnSubmitStatement(this.GetType(), "zerarfiltro", "HideAviso();");
            ClientScript.RegisterOnSubmitStatement(this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");

            ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "zerarfiltro", "HideAviso();");
            ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");

            if (!string.IsNullOrEmpty(ConfSistema.SCRIPT_CSS))
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "Estilo", ConfSistema.SCRIPT_CSS, true);
            }
        
        }
        catch (Exception ex)
        {
            HandlerMessage(ex.Message); 
        }


        // Outside the try, so base initialization runs even when loading the settings fails.
        base.OnInit(e);
	}


    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {

            if (!string.IsNullOrEmpty(ConfSistema.LOGO) && ConfSistema.EXIBE_LOGO_LOGIN)
            {
                imgLogo.Src = string.Format("Arquivos/{0}" , ConfSistema.LOGO);
            }

            ucLembrarSenha.CODMAIL = ConfSistema.MAIL_LEMBRAR_SENHA;
            // A positive TELA_NOVO_USUARIO gives the sign-up screen code; zero or less leaves the
            // sign-up button as the markup declares it.
            if (ConfSistema.TELA_NOVO_USUARIO > 0)
            {
                CadastroUser.CODTELA = ConfSistema.TELA_NOVO_USUARIO;

                WebUtil _web = new WebUtil();

                var btn = (Button)_web.FindCtr(LoginUser.Controls, "btnCadastro", new Button(), false);

                // A null ID is taken as not found; the Button handed to FindCtr starts with no ID.
                if (btn.ID != null)
                {
                    btn.Visible = true;
                }

            }
        }
        catch (Exception ex)
        {
            this.HandlerMessage(ex.Message);
        }
    }

    protected void LoginUser_Authenticate(object sender, AuthenticateEventArgs e)
    {
        try
        {

            CriptografiaBll cript = new CriptografiaBll();
            var senha = cript.EncryptLogin(LoginUser.Password);
            var dc = cript.DecryptLogin(senha);
          
            Usuario user =  new Usuario().Get_Usuario(LoginUser.UserName, connectionString);
            
            // All three must hold: a known user, SENHA equal to dc, and ATIVO. Otherwise the
            // session user is cleared and the login fails.
            if (user != null && user.SENHA.Equals(dc) && user.ATIVO)
            {
               
                // Other pages, such as Default, read the signed-in user from this key.
                Session["UsuarioInfo"] = user;
                e.Authenticated = true;
                Culture = "pt-BR";


                //controla log de acesso de cada usuario, auditoria
                if (user.LOG) {
                    logAcesso log = new logAcesso() { USUARIO = user.COD, DATA = this.HrBrasilia() };

                    TimeSpan t;
                    // HORA keeps whole seconds of the local time: 14:05:09.873 formats as 14:05:09
                    // and parses back without the fraction.
                    TimeSpan.TryParse(log.DATA.TimeOfDay.ToString(@"hh\:mm\:ss"), out t);
                    log.HORA = t;
                    log.SalvaLog(connectionString);
                }

                // Issues a forms ticket for the user name that does not persist across browser
                // sessions, then redirects to the requested page.
                FormsAuthentication.RedirectFromLoginPage(LoginUser.UserName, false);
                if (user.ALTERAR_SENHA_LOGIN) {
                    // Response.Redirect ends the request with a ThreadAbortException; the catch
                    // below rethrows it so a successful login is not undone.
                    Response.Redirect("~/Account/ChangePassword.aspx");
                }
            }
            else
            {
                Session["UsuarioInfo"] = null;
                e.Authenticated = false;
            }
        }
        catch (System.Threading.ThreadAbortException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Session["UsuarioInfo"] = null;
            e.Authenticated = false;
            this.HandlerMessage(ex.Message);
        }
    }

    /// <summary>
    /// Returns the current time in the Windows time zone named here. If that zone is not found,
    /// FindSystemTimeZoneById throws and Authenticate treats it as a failed login.
    /// </summary>
    public DateTime HrBrasilia (){
        DateTime utcDateTime = DateTime.UtcNow;
        TimeZoneInfo eastZone = TimeZoneInfo.FindSystemTimeZoneById("E. South America Standard Time");
        return TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, eastZone);
    }

    public void HandlerMessage(string message)
    {
        HandlerMessager.MessageBox(this.Page, message);

    }

	/// <summary>
	/// Clears the forgot-password fields before showing them in the modal popup.
	/// </summary>
	protected void lnkLembrarSenha_Click(object sender, EventArgs e)
    {
        ucLembrarSenha.Visible = true;
        ucLembrarSenha.LimparCampos();
        mpeLembrar.Show();
    }

    protected void lnkCriarConta_Click(object sender, EventArgs e)
    {
        CadastroUser.Visible = true;
        CadastroUser.limparCampos();
        CadastroUser.Show();
    }

}
}
