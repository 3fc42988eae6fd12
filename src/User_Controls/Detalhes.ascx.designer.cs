namespace Gestor.User_Controls
{
    public partial class Detalhes
    {
        protected global::System.Web.UI.WebControls.Panel pnlDadosDetalhes;
        protected global::System.Web.UI.WebControls.Label lbl_tituloDetalhe;
        protected global::System.Web.UI.WebControls.ImageButton imgFechar;
        protected global::System.Web.UI.UpdatePanel pnlContentDetalhe;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected global::System.Web.UI.WebControls.Panel pnlBotes;
        protected global::System.Web.UI.WebControls.Button btnSalvarDetalhe;
        protected global::System.Web.UI.WebControls.Button btnExcluirDetalhe;
        protected global::System.Web.UI.WebControls.Button btnCancelarDetalhe;
        protected global::AjaxControlToolkit.ModalPopupExtender mpeDadosDetalhes;
        protected global::System.Web.UI.WebControls.Panel pnlExcluirDetalhe;
        protected global::System.Web.UI.WebControls.Label Labelex;
        protected global::System.Web.UI.WebControls.Label lbl_mensagemEx;
        protected global::System.Web.UI.WebControls.Button btnSimDetalhe;
        protected global::System.Web.UI.WebControls.Button btnNaoDetalhe;
        protected global::AjaxControlToolkit.ModalPopupExtender mpeEcluirDetalhe;
    }
}
