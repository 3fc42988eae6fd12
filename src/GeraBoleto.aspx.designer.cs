namespace Gestor
{

    public partial class GeraBoleto
    {
        protected global::System.Web.UI.UpdatePanel UpCadastro;
        protected global::AjaxControlToolkit.CollapsiblePanelExtender CollapsiblePanelExtender2;
        protected global::System.Web.UI.WebControls.Button btnMinCadastro;
        protected global::System.Web.UI.WebControls.Label lbl_Titulo;
        protected global::System.Web.UI.WebControls.Panel pnlCadastro;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.DropDownList ddlApartantos;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox txtCompetencia;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator reqComp;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.TextBox txtVencimento;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender2;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.Label Label7;
        protected global::System.Web.UI.WebControls.CheckBox chkSegVia;
        protected global::System.Web.UI.WebControls.Label Label8;
        protected global::System.Web.UI.WebControls.CheckBox chkBalancete;
        protected global::System.Web.UI.WebControls.Label lblcheck;
        protected global::System.Web.UI.WebControls.CheckBox chkTaxa;
        protected global::System.Web.UI.WebControls.Panel pnlTaxa;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::System.Web.UI.WebControls.TextBox txtValor;
        protected global::System.Web.UI.WebControls.Label Label6;
        protected global::System.Web.UI.WebControls.TextBox txtObs;
        protected global::System.Web.UI.WebControls.Button btnGerar;
        protected global::System.Web.UI.WebControls.Panel pnlBoleto;
    }
}
