/*
 * Renders one fixed registration form for the CLIENTES_BARBEARIA table and saves what the user
 * types into it. Page_Load picks the connection string: the BDGESTOR default, or the one named by
 * the session's CLIENTE value. It then reads the table's field metadata and has Base.MontaPainel
 * build the input panel inside pnlContent. OnInit wires client scripts that show a wait notice on
 * submit and hide it after a postback. The save button hands the same pnlContent to
 * Base.SalvaValoresV2 and reports the outcome in a message box.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using Gestor.Classes;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI;
namespace Gestor
{
    public class CadPublic : System.Web.UI.Page
    {
        /// <summary>
        /// Default database. Page_Load replaces it when the session names a client connection, so
        /// the metadata lookups and the save then use that client's database.
        /// </summary>
        string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
        private string tabela;
        private string titulo;
        private int tela;

        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected System.Web.UI.WebControls.Panel pnlCadastro;
        protected System.Web.UI.WebControls.Label lbl_Titulo;
        protected System.Web.UI.UpdatePanel pnlContent;
        protected System.Web.UI.WebControls.Button btnSalvar;

        public string Titulo
        {
            get { return titulo; }
            set { titulo = value; }
        }
        public string Tabela
        {
            get { return tabela; }
            set { tabela = value; }
        }
        public int Tela
        {
            get { return tela; }
            set { tela = value; }
        }

        #region Metodos Herdados da Classe Base

        protected void Page_Init(object sender, EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            // After a postback the wait notice shown on submit must be hidden again. Registering
            // under the same key through both ClientScript and ScriptManager covers full page
            // postbacks and update panel postbacks.
            if( Page.IsPostBack ) {
                ClientScript.RegisterStartupScript(typeof(Page),"TiraDivAguarde", "HideAviso();", true);
                ScriptManager.RegisterStartupScript(this,typeof(Page),"TiraDivAguarde","HideAviso();",true);
            }
            ClientScript.RegisterOnSubmitStatement(this.GetType(), "zerarfiltro", "HideAviso();");
            // Submitting first runs the ASP.NET validators when they exist and cancels the submit
            // if they fail. The wait notice therefore appears only for submissions that actually
            // reach the server.
            ClientScript.RegisterOnSubmitStatement(this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");
            ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "zerarfiltro", "HideAviso();");
            ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string cliSession = (string)Session["CLIENTE"];
            if(!string.IsNullOrEmpty(cliSession))
            {
                this.connectionString = ConfigurationManager.ConnectionStrings[cliSession].ToString();
            }
            // Table and title are assigned on every load, so the check below always passes. The
            // form is rebuilt on each request, which dynamically added controls need in order to
            // receive their posted values.
            this.Tabela = "CLIENTES_BARBEARIA";
            this.Titulo = "CADASTRO";
            this.Tela = 112; 
            Base PgBase = new Base();
            if (!string.IsNullOrEmpty(this.tabela))
            {
                this.lbl_Titulo.Text = this.titulo;
                tabela tb = new tabela().Get_tabelaByName(this.tabela, connectionString);
                List<campo_tela> lscampos = new campo_tela().Get_allcampos(tb.COD, connectionString);
                Panel pnlCadastroMestra = PgBase.MontaPainel(lscampos, "upcontet", this.Tabela, "salvarMestre", this.connectionString, false, null, "Campos");
                pnlCadastroMestra.ID = "pnlMestre";
                pnlCadastroMestra.CssClass = "content";
                pnlCadastroMestra.EnableViewState = true;
                // The built panel is also kept in session under the key pnlMestre.
                Session["pnlMestre"] = pnlCadastroMestra;

                if (pnlCadastroMestra != null && pnlContent != null)
                {
                    pnlContent.ContentTemplateContainer.Controls.Add(pnlCadastroMestra);
                    pnlContent.Update();
                }
            }
        }

        #region botões
        protected void btnSalvar_Click(object sender, EventArgs e)
        {
            this.SalvarMetre();
        }
         #endregion

        #endregion

        #region Metodos da Classe

        private void SalvarMetre(bool ExibirMsg = true)
        {
            Base pgBase = new Base();
            try
            {
                // The success message appears only when the returned value is positive and
                // ExibirMsg is true. Any exception's message is shown instead.
                if (pgBase.SalvaValoresV2(ref pnlContent, this.Tabela, 0, this.connectionString, false, false) > 0 && ExibirMsg)
                {
                    this.HandlerMessage("Informação salva com sucesso!");
                }
            }
            catch (Exception ex)
            {
                this.HandlerMessage(ex.Message);
            }
        }

        public void HandlerMessage(string message)
        {
            // Traps the error, but keeps user on same page
            ComumWeb.HandlerMessager.MessageBox(this.Page, message);
        }
        #endregion
    }
}
