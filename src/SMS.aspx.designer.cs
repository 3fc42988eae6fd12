namespace Gestor
{
    public partial class SMS
    {
        protected global::System.Web.UI.WebControls.Label lblteste;
    }
}
