namespace Gestor
{
    public partial class Home
    {
        protected global::System.Web.UI.WebControls.Label lblCustomHome;
    }
}
