namespace Gestor.User_Controls {
    public partial class UcUpload {
        protected global::System.Web.UI.WebControls.Panel pnlUpload;

        protected global::System.Web.UI.WebControls.Label lbl_tituloUP;

        protected global::System.Web.UI.UpdatePanel pnlContentUp;

        protected global::AjaxControlToolkit.AsyncFileUpload UpFile;

        protected global::System.Web.UI.WebControls.Label lblAviso;

        protected global::System.Web.UI.WebControls.Image imgLoading;

        protected global::System.Web.UI.WebControls.Button btnConcluido;

        protected global::AjaxControlToolkit.ModalPopupExtender mpeUpload;
    }
}
