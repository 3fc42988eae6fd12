/*
 * Base page class that other pages can share. It exposes public wrappers over its private fields
 * and loads a per-client connection string. On init, every page except the login page registers
 * client scripts that show a waiting indicator on submit and hide it after a postback. Each script
 * is registered with both ClientScript and ScriptManager, so it runs on full postbacks and on
 * asynchronous partial postbacks.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Gestor;
using Gestor.Classes;
using System.Configuration;

namespace Gestor
{
    public partial class Base : System.Web.UI.Page
    {
        #region propriedades

        /// <summary>
        /// The properties only read and write their backing fields; nothing is computed or
        /// validated.
        /// </summary>
        public SiteMaster PRINCIPAL
        {
            get { return principal; }
            set { principal = value; }
        }

        public Tela TELA
        {
            get { return Tela; }
            set { Tela = value; }
        }

        public string CONNECTIONSTRING
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public Usuario USUARIOINFO
        {
            get { return UsuarioInfo; }
            set { UsuarioInfo = value; }
        }

        public string FiltroDados
        {
            get { return filtroDados; }
            set { filtroDados = value; }
        }

        public string NomeTela
        {
            get { return nomeTela; }
            set { nomeTela = value; }
        }

        #endregion

        #region variaveis privadas

        private string nomeTela;
        private string filtroDados;
        private Tela Tela;
        private SiteMaster principal;
        private Usuario UsuarioInfo;

        #endregion


        protected override void OnInit(EventArgs e)
        {
            
            // ASP.NET names generated page classes like "login_aspx", and ToUpper makes this match
            // ignore case.
            if (this.GetType().Name.ToUpper().IndexOf("LOGIN_ASPX") == -1)
            {
                //tira a janela de aguarde
                if (this.Page.IsPostBack)
                {
                    // The same key is used in both registries, so each registry emits the script
                    // at most once.
                    this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "TiraDivAguarde", "HideAviso();", true);
                    
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), "TiraDivAguarde", "HideAviso();", true);
                }

                //zerar divs
                this.Page.ClientScript.RegisterOnSubmitStatement(this.GetType(), "zerarfiltro", "HideAviso();");

                //coloca janela de aguarde
                this.Page.ClientScript.RegisterOnSubmitStatement(this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");


                //zerar janela
                System.Web.UI.ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "zerarfiltro", "HideAviso();");

                //coloca janela de aguarde
                System.Web.UI.ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");

            }
            // The base call runs for every page, including the login page.
            base.OnInit(e);
            
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string cliente = (string)Session["CLIENTE"];
            // With no CLIENTE in the session, connectionString keeps its previous value.
            if (!String.IsNullOrEmpty(cliente))
            {
                // The session value must match a connection string name in the configuration file.
                connectionString = ConfigurationManager.ConnectionStrings[cliente].ToString();
            }

        }


    }
}
