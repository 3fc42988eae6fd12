namespace Gestor
{
    public partial class Login
    {
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.HtmlControls.HtmlImage imgLogo;
        protected global::System.Web.UI.WebControls.Login LoginUser;
        protected global::System.Web.UI.WebControls.Panel pnlLembrar;
        protected global::Gestor.User_Controls.LembrarSenha ucLembrarSenha;
        protected global::AjaxControlToolkit.ModalPopupExtender mpeLembrar;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::Gestor.User_Controls.Mestre CadastroUser;
    }
}
