namespace Gestor
{
    public partial class Mail
    {
        protected global::System.Web.UI.UpdatePanel upMail;
        protected global::AjaxControlToolkit.CollapsiblePanelExtender CollapsiblePanelExtender2;
        protected global::System.Web.UI.WebControls.Button btnMinCadastro;
        protected global::System.Web.UI.WebControls.Label lbl_Titulo;
        protected global::System.Web.UI.WebControls.Panel pnlCadastro;
        protected global::System.Web.UI.UpdatePanel upcontet;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox txtDestinatario;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.TextBox txtCopia;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.TextBox txtAssunto;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.TextBox txtMensagem;
        protected global::System.Web.UI.WebControls.Button btnEnviar;
    }
}
