namespace Gestor
{
    public partial class TesteWs
    {
        protected global::System.Web.UI.UpdatePanel UpGeral;
        protected global::System.Web.UI.UpdatePanel upResultado;
        protected global::System.Web.UI.WebControls.Panel pnlHelpGrid;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.ImageButton imgFechar;
        protected global::System.Web.UI.WebControls.Panel pnlConteudoHelpGrid;
        protected global::System.Web.UI.WebControls.Label lblHelp;
        protected global::AjaxControlToolkit.ModalPopupExtender mpeHelpGrid;
        protected global::System.Web.UI.WebControls.Button btnHelp;
        protected global::System.Web.UI.WebControls.Label lbl_Titulo;
        protected global::System.Web.UI.WebControls.Label lbl_tituloFiltro;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.TextBox txtEndereco;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.TextBox txtMetodo;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::System.Web.UI.WebControls.TextBox txtXml;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.TextBox txtResult;
        protected global::System.Web.UI.WebControls.Button btnInvocar;
    }
}
