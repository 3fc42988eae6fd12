namespace Gestor
{
    public partial class Relatorio
    {
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::System.Web.UI.WebControls.Panel pnlDados;

        protected global::System.Web.UI.WebControls.Label lbltitulo;

        protected global::System.Web.UI.UpdatePanel pnlContent;

        protected global::System.Web.UI.WebControls.Button btnConfirmar;

        protected global::System.Web.UI.WebControls.Button btnCancelar;

        protected global::AjaxControlToolkit.ModalPopupExtender mpeParametros;

        protected global::System.Web.UI.UpdatePanel upReport;

        protected global::Microsoft.Reporting.WebForms.ReportViewer ReportViewer1;
    }
}
