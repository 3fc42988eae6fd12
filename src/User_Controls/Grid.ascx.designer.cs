namespace Gestor.User_Controls
{
    public partial class Grid
    {
        protected global::System.Web.UI.WebControls.SqlDataSource dsDetalhe;
        protected global::System.Web.UI.WebControls.GridView gvDetalhe;
    }
}
