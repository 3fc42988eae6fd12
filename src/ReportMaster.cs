/*
 * Master page for report screens. On init it registers client scripts, sets the thread culture to
 * pt-BR and wires a wait indicator into form submission. On load it resolves the signed-in user,
 * who is cached in Session["UsuarioInfo"]; when absent, the user is looked up by identity name in
 * the BDGESTOR database, and an unknown login is sent to login.aspx.
 */
using System;
using System.Configuration;
using AjaxControlToolkit;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Gestor.Classes;

namespace Gestor
{
    public class ReportMaster : BaseMaster
    {
        string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
        
        Usuario UsuarioInfo;

        protected ContentPlaceHolder HeadContent;
        protected ToolkitScriptManager tsm;
        protected ModalPopupExtender modalloding1;
        protected Panel pnlLoading;
        protected Image imgAguarde;
        protected System.Web.UI.UpdatePanel upContetPlaceHolder;
        protected ContentPlaceHolder MainContent;

        public Usuario USUARIOINFO
        {
            get { return UsuarioInfo; }
            set { UsuarioInfo = value; }
        }
        protected override void OnInit(EventArgs e)
        {
            this.Page.ClientScript.RegisterClientScriptInclude("ConfirmModalPopupExtender", "Scripts/ConfirmModalPopupExtender.js");
            this.Page.ClientScript.RegisterClientScriptInclude("customAlertBox", "Scripts/customAlertBox.js");
            // Parsing and formatting of numbers and dates on this thread follow pt-BR from here
            // on, e.g. a decimal is written 1.234,56.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-BR", false);
            // The wait-indicator wiring is skipped when the runtime type name contains LOGIN_ASPX.
            if (this.GetType().Name.ToUpper().IndexOf("LOGIN_ASPX") == -1)
            {
                // After a postback, HideAviso runs at page start-up to clear the indicator shown
                // by the submit; the ScriptManager call repeats this for partial UpdatePanel
                // postbacks.
                if (this.Page.IsPostBack)
                {
                    this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "TiraDivAguarde", "HideAviso();", true);
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), "TiraDivAguarde", "HideAviso();", true);
                }
                this.Page.ClientScript.RegisterOnSubmitStatement(this.GetType(), "zerarfiltro", "HideAviso();");
                // The submit is cancelled when the ASP.NET validators fail, so ShowAviso appears
                // only for submits that actually go ahead.
                this.Page.ClientScript.RegisterOnSubmitStatement(this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");
                System.Web.UI.ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "zerarfiltro", "HideAviso();");
                System.Web.UI.ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");
            }
            base.OnInit(e);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                WebUtil _utils = new WebUtil();
                this.USUARIOINFO = (Usuario)this.Session["UsuarioInfo"];
                modalloding1.Hide();
                if (this.USUARIOINFO == null)
                {
                    string login = System.Web.HttpContext.Current.User.Identity.Name.ToString();
                    this.USUARIOINFO = new Usuario().Get_Usuario(login, connectionString);
                    if (this.USUARIOINFO == null)
                    {
                        Response.Redirect("~/login.aspx");
                    }
                    else
                    {
                        this.Session["UsuarioInfo"] = this.USUARIOINFO;
                    }
                }
            }
            catch (Exception erro)
            {
                // Errors are reported through a new BaseMaster bound to this page instead of being
                // rethrown.
                BaseMaster bm = new BaseMaster() { Page = this.Page };
                bm.HandlerMessage(erro.Message);
            }
        }
        protected void TabMenu_ActiveTabChanged(object sender, EventArgs e)
        {

        }
    }
}
