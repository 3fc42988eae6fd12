namespace Gestor.Trans_Bancaria {
    public partial class RetornoRemessa {
        protected global::System.Web.UI.UpdatePanel UpCadastro;

        protected global::System.Web.UI.WebControls.Panel pnlUpload;

        protected global::System.Web.UI.WebControls.Label lbl_tituloUP;

        protected global::AjaxControlToolkit.AsyncFileUpload UpFile;

        protected global::System.Web.UI.WebControls.Label lblAviso;

        protected global::System.Web.UI.WebControls.Image imgLoading;

        protected global::System.Web.UI.WebControls.Button btnConcluido;

        protected global::System.Web.UI.WebControls.Label lbRetorno;

        protected global::System.Web.UI.WebControls.ListView ListaRetorno;
    }
}
