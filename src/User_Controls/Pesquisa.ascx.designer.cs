namespace Gestor.User_Controls {
    public partial class Pesquisa {
        protected global::System.Web.UI.WebControls.Panel pnlContentPesquisa;

        protected global::System.Web.UI.WebControls.Label lblTituloPesquisa;

        protected global::System.Web.UI.WebControls.ImageButton imgFechar;

        protected global::System.Web.UI.WebControls.Panel pnlPesquisaFiltro;

        protected global::System.Web.UI.UpdatePanel upPesquisa;

        protected global::System.Web.UI.WebControls.Button btnPesquisa;

        protected global::System.Web.UI.UpdatePanel upCadastro;

        protected Detalhes ucDetalhe;

        protected global::System.Web.UI.UpdatePanel upResultado;

        protected global::System.Web.UI.WebControls.Label lbl_tituloFiltro;

        protected global::System.Web.UI.WebControls.Panel pnlresuldado;

        protected global::System.Web.UI.WebControls.SqlDataSource dsResultado;

        protected global::System.Web.UI.WebControls.GridView gvDados;

        protected global::System.Web.UI.WebControls.Button btnExportar;

        protected global::AjaxControlToolkit.ModalPopupExtender mpePesquisa;
    }
}
