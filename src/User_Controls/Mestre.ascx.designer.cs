namespace Gestor.User_Controls
{
    public partial class Mestre
    {
        protected global::System.Web.UI.WebControls.Panel pnlCadastro;

        protected global::System.Web.UI.WebControls.Label lbl_Titulo;

        protected global::System.Web.UI.UpdatePanel UpCadastroMestre;

        protected global::System.Web.UI.WebControls.Button btnSalvar;

        protected global::System.Web.UI.WebControls.Button imgFecharMestre;

        protected global::AjaxControlToolkit.ModalPopupExtender mpeCadastro;
    }
}
