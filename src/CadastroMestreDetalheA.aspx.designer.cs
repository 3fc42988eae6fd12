namespace Gestor
{
    public partial class CadastroMestreDetalheA
    {
        protected global::System.Web.UI.UpdatePanel UpGeral;
        protected global::System.Web.UI.UpdatePanel upResultadoMestre;
        protected global::System.Web.UI.WebControls.Panel pnlHelpGrid;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.ImageButton imgFechar;
        protected global::System.Web.UI.WebControls.Panel pnlConteudoHelpGrid;
        protected global::System.Web.UI.WebControls.Label lblHelp;
        protected global::AjaxControlToolkit.ModalPopupExtender mpeHelpGrid;
        protected global::System.Web.UI.WebControls.Button btnHelp;
        protected global::System.Web.UI.WebControls.Label lbl_TituloMestre;
        protected global::System.Web.UI.WebControls.Label lbl_tituloFiltro;
        protected global::System.Web.UI.WebControls.TextBox txtPesquisa;
        protected global::Gestor.User_Controls.BarraFerramentas UcBarraFerramenta;
        protected global::System.Web.UI.WebControls.Panel pnlresuldadoMestre;
        protected global::System.Web.UI.WebControls.SqlDataSource dsResultadoMestre;
        protected global::System.Web.UI.WebControls.GridView gvDadosMestre;
        protected global::System.Web.UI.UpdatePanel UpdatePesquisa;
        protected global::AjaxControlToolkit.CollapsiblePanelExtender CollapsiblePanelExtender1;
        protected global::System.Web.UI.WebControls.Button btnMinPesquisa;
        protected global::System.Web.UI.WebControls.Label lblTituloPesquisa;
        protected global::System.Web.UI.WebControls.Panel pnlPesquisaFiltro;
        protected global::System.Web.UI.UpdatePanel upPesquisa;
        protected global::System.Web.UI.WebControls.Button btnPesquisa;
        protected global::System.Web.UI.WebControls.Button btnFecharFiltro;
        protected global::System.Web.UI.UpdatePanel UpCadastroMestre;
        protected global::System.Web.UI.WebControls.Panel pnlHelpCadastro;
        protected global::System.Web.UI.WebControls.Label lblTituloHelp;
        protected global::System.Web.UI.WebControls.ImageButton btnFecherHelpCad;
        protected global::System.Web.UI.WebControls.Panel Panel2;
        protected global::System.Web.UI.WebControls.Label lblHelpCadastro;
        protected global::AjaxControlToolkit.ModalPopupExtender mpeHelpCadastro;
        protected global::System.Web.UI.WebControls.Button btnHelpCadastro;
        protected global::System.Web.UI.WebControls.Label lblCadastroMestre;
        protected global::System.Web.UI.WebControls.Label lblOperacaoMestre;
        protected global::System.Web.UI.WebControls.Panel pnlGeral;
        protected global::System.Web.UI.UpdatePanel upcontet;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected global::System.Web.UI.WebControls.Button btnSalvarMestre;
        protected global::System.Web.UI.WebControls.Button btnFechar;
        protected global::System.Web.UI.WebControls.Button btnExcluirMestre;
        protected global::System.Web.UI.WebControls.Panel pnlOpcoes;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MenuOpcoes;
        protected global::System.Web.UI.WebControls.Panel pnlExcluir;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label lbl_mensagem;
        protected global::System.Web.UI.WebControls.Button btnSim;
        protected global::System.Web.UI.WebControls.Button btnNão;
        protected global::AjaxControlToolkit.ModalPopupExtender mpeEcluir;
        protected global::System.Web.UI.UpdatePanel upDetalhes;
        protected global::System.Web.UI.WebControls.Label lblTituloGridDetalhes;
        protected global::System.Web.UI.WebControls.Panel pnlresuldadoDetalhes;
        protected global::System.Web.UI.UpdatePanel UpresuldadoDetalhes;
    }
}
