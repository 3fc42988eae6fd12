namespace Gestor
{
    public partial class RelatorioTela
    {
        protected global::System.Web.UI.UpdatePanel upRelatorio;

        protected global::System.Web.UI.WebControls.Label lbl_tituloFiltro;

        protected global::System.Web.UI.WebControls.Panel pnlCadastro;

        protected global::System.Web.UI.UpdatePanel upcontet;

        protected global::AjaxControlToolkit.TabContainer TabRelatorio;

        protected global::AjaxControlToolkit.TabPanel tabParans;

        protected global::System.Web.UI.UpdatePanel PnlParans;

        protected global::System.Web.UI.UpdatePanel PnlCamposParametros;

        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;

        protected global::System.Web.UI.WebControls.Button btnGerar;

        protected global::AjaxControlToolkit.TabPanel tabRelPrint;

        protected global::System.Web.UI.WebControls.Panel PnlRelatorio;

        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnPrint;

        protected global::System.Web.UI.WebControls.Label lblRel;
    }
}
