namespace Gestor.User_Controls
{
    public partial class LembrarSenha
    {
        protected global::System.Web.UI.WebControls.Panel pnlCadastro;
        protected global::System.Web.UI.WebControls.Label lbl_Titulo;
        protected global::System.Web.UI.WebControls.ImageButton imgFechar;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator reqCpfCnpj;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected global::System.Web.UI.WebControls.Button btnEnviar;
    }
}
