namespace Gestor.User_Controls
{
    public partial class Lockup
    {
        protected global::System.Web.UI.UpdatePanel upContentLockup;

        protected global::System.Web.UI.WebControls.Label lblTituloLockup;

        protected global::System.Web.UI.WebControls.Panel pnlPesquisaFiltroLockup;

        protected global::System.Web.UI.UpdatePanel upFiltro;

        protected global::System.Web.UI.WebControls.Label lblPesquisa;

        protected global::System.Web.UI.WebControls.TextBox txtPesquisa;

        protected global::System.Web.UI.WebControls.Button btnPesquisar;

        protected global::System.Web.UI.UpdatePanel upResultadoLockup;

        protected global::System.Web.UI.WebControls.Panel pnlresuldadoLockup;

        protected global::System.Web.UI.WebControls.SqlDataSource dsLockup;

        protected global::System.Web.UI.WebControls.GridView gvLockup;
    }
}
