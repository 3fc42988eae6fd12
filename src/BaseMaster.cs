/*
 * Registers the shared client scripts, fixes the request thread's culture to pt-BR and, on every
 * page except the login page, wires a wait notice. Submit statements run the page validators and
 * then call ShowAviso, while postbacks register HideAviso at startup. Each registration goes
 * through both ClientScript and ScriptManager under the same key. Pages also call HandlerMessage
 * to show a message through the hosting page.
 */
using System;
using System.Web.UI;//pagina sistema
using System.Threading;//usado culture info
using ComumWeb;



namespace Gestor
{
    public class BaseMaster : MasterPage
    {
        protected override void OnInit(EventArgs e)
        {
            this.Page.ClientScript.RegisterClientScriptInclude(

                "ConfirmModalPopupExtender",
                "Scripts/ConfirmModalPopupExtender.js");

            this.Page.ClientScript.RegisterClientScriptInclude(

                "customAlertBox",
                "Scripts/customAlertBox.js");

            // Passing false ignores user-overridden regional settings, so number and date
            // formatting on this thread follows the pt-BR defaults.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pt-BR", false);

            //somente Páginas do sistema
            if (this.Page.GetType().Name.ToUpper().IndexOf("LOGIN_ASPX") == -1)
            {

                if (this.Page.IsPostBack)
                {
                    //somente nos asynch
                    Page.ClientScript.RegisterStartupScript(typeof(Page), "TiraDivAguarde", "HideAviso();", true);
                    //nos ambos - o asp sovrecarrega 
                    ScriptManager.RegisterStartupScript(this, typeof(Page), "TiraDivAguarde", "HideAviso();", true);

                }
                //aparece o div
                Page.ClientScript.RegisterOnSubmitStatement(this.GetType(), "zerarfiltro", "HideAviso();");
                // If ValidatorOnSubmit exists and returns false, the submit is cancelled before
                // ShowAviso, so the notice never appears for a form that fails validation.
                Page.ClientScript.RegisterOnSubmitStatement(this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");

                //nos ambos - o asp sobrecarrega quando for nome.aspx (qq arquivo asp) 
                ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "zerarfiltro", "HideAviso();");
                ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");


            }

            base.OnInit(e);
        }
        public void HandlerMessage(string message)
        {
            // Forwards to HandlerMessager.MessageBox with this master's Page, so a BaseMaster
            // created in code must have Page set first, as BolCaixa does.
            HandlerMessager.MessageBox(this.Page, message);
        }

    }
}
