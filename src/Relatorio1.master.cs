/*
 * Sets up the report master page the same way as Principal, but derives straight from MasterPage.
 * It adds the confirm-popup and alert-box scripts and a pt-BR thread culture. It also shows the
 * wait notice on submit and hides it when a postback returns.
 */
using System;
using System.Threading;
using System.Globalization;
using Gestor.Classes;
using Gestor;
using System.Web.UI;

namespace Gestor
{
public partial class Relatorio1 : System.Web.UI.MasterPage
{

	protected override void OnInit(EventArgs e)
	{
        this.Page.ClientScript.RegisterClientScriptInclude("ConfirmModalPopupExtender", "Scripts/ConfirmModalPopupExtender.js");
        this.Page.ClientScript.RegisterClientScriptInclude("customAlertBox", "Scripts/customAlertBox.js");

        // pt-BR without user overrides, so dates and numbers in the reports use that culture's
        // default formats.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR",false);
        
        // Skipped when the runtime type name contains LOGIN_ASPX.
        if (this.GetType().Name.ToUpper().IndexOf("LOGIN_ASPX") == -1)
        {
            if (this.Page.IsPostBack)
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(Page), "TiraDivAguarde", "HideAviso();", true);
                // Registered twice under one key so the notice hides after both full postbacks and
                // UpdatePanel partial postbacks.
                ScriptManager.RegisterStartupScript(this, typeof(Page), "TiraDivAguarde", "HideAviso();", true);
            }
        	
            this.Page.ClientScript.RegisterOnSubmitStatement(this.GetType(), "zerarfiltro", "HideAviso();");
            // A failing validator returns false and cancels the submit before ShowAviso runs.
            this.Page.ClientScript.RegisterOnSubmitStatement(this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");

            ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "zerarfiltro", "HideAviso();");
            ScriptManager.RegisterOnSubmitStatement(this, this.GetType(), "Aguarde", "if (typeof(ValidatorOnSubmit) == 'function' && ValidatorOnSubmit() == false) return false; ShowAviso();");

        }

        base.OnInit(e);
	}

	protected void Page_Load(object sender, EventArgs e)
	{
	}

}
}
