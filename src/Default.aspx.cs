/*
 * Builds the main page. During Init it takes the master page, the connection string, the signed-in
 * user and the system settings kept in Session["CONFSISTEMA"]. It can load a menu user control
 * named by the query string, and it wires the client scripts that show and hide a wait notice
 * around submits. On every load it fills the PainelAvisos accordion with one pane per current row
 * of AVISOS. A button compiles and runs a fixed class through a compiler loaded in a separate
 * AppDomain. Without settings in session, the null reference is caught and shown as a message.
 */
using System;
using System.Configuration;
using System.Data;
using System.Net.NetworkInformation;
using System.Net.Mail;

using System.Linq.Expressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Configuration;

using Gestor.Classes;
using AjaxControlToolkit;
using Gestor.Properties;


namespace Gestor
{
public partial class Default : Gestor.Base
{
    /// <summary>
    /// Init handler: ASP.NET raises the Init event from Control.OnInit, so this runs inside the
    /// base.OnInit call at the end of the override below and repeats its first assignments. If that
    /// override throws before reaching base.OnInit, this handler never runs.
    /// </summary>
    protected void Page_Init( Object sender, EventArgs e)
	{
        try
        {
            PRINCIPAL = (SiteMaster)Page.Master;
            CONNECTIONSTRING = ConfigurationManager.ConnectionStrings["BDGestor"].ToString();
            USUARIOINFO = (Usuario)Session["UsuarioInfo"];
            PRINCIPAL.CONFSISTEMA = (Classes.Sistema)Session["CONFSISTEMA"];

            // Menu item control (?item={CONTROLE}); its own string properties come from the query string of the same name
            if (!string.IsNullOrEmpty(Request["item"]))
            {
                // Loads ~/User_Controls/{item}.ascx; a name with no such file makes LoadControl
                // throw, which the catch reports as a message.
                Control item = LoadControl(string.Format("~/User_Controls/{0}.ascx", Request["item"]));
                item.ID = "ucItem";
                foreach (string k in Request.QueryString.AllKeys)
                {
                    // The compiled .ascx type derives from its code-behind class, so BaseType with
                    // DeclaredOnly reaches just the public instance properties that class
                    // declares. A query part without '=' has a null key and is passed over.
                    // Example: ?item=Abc&TITULO=X sets TITULO to "X" if that class declares a
                    // string property of that name.
                    var p = k == null ? null : item.GetType().BaseType.GetProperty(k, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
                    if (p != null && p.PropertyType == typeof(string)) p.SetValue(item, Request.QueryString[k], null);
                }
                // Added during Init, so on postback the control is back in the tree before view
                // state and posted data are loaded.
                phItem.Controls.Add(item);
            }

            if (!string.IsNullOrEmpty(PRINCIPAL.CONFSISTEMA.TELA_PRINCIPAL))
            {
                lblCustomDefault.Text = PRINCIPAL.CONFSISTEMA.TELA_PRINCIPAL;
            }
        }
        catch (Exception ex)
        {
            PRINCIPAL.HandlerMessage(ex.Message);
        }
	}

	protected override void OnInit(EventArgs e)
	{
		try
		{
            //Setar a página Mestre
			PRINCIPAL = (SiteMaster)Page.Master;            
            CONNECTIONSTRING = ConfigurationManager.ConnectionStrings["BDGestor"].ToString();
			USUARIOINFO = (Usuario)Session["UsuarioInfo"];
			PRINCIPAL.CONFSISTEMA = (Classes.Sistema)Session["CONFSISTEMA"];

           
            if (!string.IsNullOrEmpty(PRINCIPAL.CONFSISTEMA.TELA_PRINCIPAL)) {
                lblCustomDefault.Text = PRINCIPAL.CONFSISTEMA.TELA_PRINCIPAL; 
            }

            // HideAviso clears the wait notice shown on submit. It is registered with ClientScript
            // for full postbacks and with ScriptManager, which also emits it after partial
            // postbacks of an UpdatePanel.
            if (Page.IsPostBack) {
                ClientScript.RegisterStartupScript(typeof(Page), "TiraDivAguarde", "HideAviso();", true);
                ScriptManager.RegisterStartupScript(this, typeof(Page), "TiraDivAguarde", "HideAviso();", true);
            }

            ClientScript.RegisterOnSubmitStatement(this.GetType(), "zerarfiltro", "HideAviso();");
            // Runs the page validators first when they exist and cancels the submit if they fail,
            // so the wait notice only appears for a submit that goes ahead.
            ClientScript.RegisterOnSubmitStatement(this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");

            ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "zerarfiltro", "HideAviso();");
            ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");

            if (!string.IsNullOrEmpty(PRINCIPAL.CONFSISTEMA.SCRIPT_CSS))
            {
                // SCRIPT_CSS from the settings is emitted as a startup script, wrapped in script
                // tags because of the true argument.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "Estilo", PRINCIPAL.CONFSISTEMA.SCRIPT_CSS, true);
            }

		    // Called last and inside the try, so an exception above skips base initialization
		    // along with Page_Init.
		    base.OnInit(e);
		}
		catch (Exception ex)
		{
			PRINCIPAL.HandlerMessage(ex.Message);
		}
	}

	/// <summary>
	/// Runs on every request, postbacks included: accordion panes created in code are not kept
	/// between requests and must be rebuilt each time.
	/// </summary>
	protected void Page_Load(Object sender, EventArgs e)
	{
		try
		{
            new WebUtil();

            // utilizar para mostrar os eventos daquela tela
            string where = "DATA_EVENTO>= GETDATE() AND GETDATE()>= DATEADD(DAY,-DIAS_PAINEL,DATA_EVENTO) ORDER BY DATA_EVENTO";
            // The filter keeps notices whose DATA_EVENTO is now or later and whose window of
            // DIAS_PAINEL days before it has begun. Example: an event on the 20th with DIAS_PAINEL
            // 5 shows from the 15th until the event time. Rows come ordered by date.
            var tab = new tabela_dados().Get_DadosTabela("AVISOS", CONNECTIONSTRING, where);

            
            // i numbers the panes. In the initializer, ID reads i before TabIndex = i++ increments
            // it. The first row therefore gets tab_0 and TabIndex 0, while its label, built after
            // the increment, gets lbl1.
            short i = 0;
            foreach (DataRow row in tab.Rows) {
                AccordionPane accPane = new AccordionPane()
                {
                    ID = string.Format("tab_{0}", i),
                    ContentContainer =
                    {
                        ScrollBars = ScrollBars.Both
                    },
                    TabIndex = i++
                };

                Label lblTitulo = new Label();
                lblTitulo.Text = row["TITULO"].ToString();
                accPane.HeaderContainer.Controls.Add(lblTitulo);

                Label lbl = new Label();
                lbl.ID = string.Format("lbl{0}", i);
                lbl.CssClass = "Avisos";
                // A DBNull DATA_EVENTO fails this cast, and the catch then stops building the
                // remaining panes.
                DateTime data = (DateTime)row["DATA_EVENTO"];
                // The date follows the current thread culture, and Label.Text is written out as
                // markup, so the span and p tags render as HTML.
                lbl.Text = string.Format("<span>{0} </span> <p>{1}</p>", data.ToShortDateString(), row["DESCRICAO"].ToString());

                accPane.ContentContainer.Controls.Add(lbl);
                PainelAvisos.Panes.Add(accPane);
            }

        }
		catch (Exception ex)
		{
			PRINCIPAL.HandlerMessage(ex.Message);
		}
	}

	protected void Button1_Click(object sender, EventArgs e)
	{
        try
        {
           
            CreateCompileAndRun();
        }
        catch (Exception ex)
        {
            PRINCIPAL.HandlerMessage(ex.Message);
           
        }
	}

    /// <summary>
    /// Compiles a fixed source string in a separate AppDomain and invokes Hello.Say through the
    /// unwrapped Compiler proxy. Calls on compiler cross into that domain, so the compiled code
    /// lives there and goes away when the domain unloads.
    /// </summary>
    private static void CreateCompileAndRun()
    {
        // Create a new domain.
        AppDomain domain = AppDomain.CreateDomain("AppDomainCompiler");
        // Create instance of the compiler class in the new domain.
        Gestor.Compiler compiler = (Gestor.Compiler)domain.CreateInstanceFromAndUnwrap(
            "Compiler.dll","AppDomainCompiler.Compiler");

        try
        {
            compiler.Compile(code: "public class Hello { public static string Say() { return \"hello\"; } }");
            string s = (string)compiler.Run("Hello", "Say", new object[0]);
        }
        finally
        {
            // In finally so the domain and whatever was compiled into it are unloaded even when
            // Compile or Run throws.
            AppDomain.Unload(domain);
        }
    }
}
}
