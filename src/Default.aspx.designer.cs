namespace Gestor
{
    public partial class Default
    {
        protected global::System.Web.UI.WebControls.Label lblCustomDefault;
        protected global::AjaxControlToolkit.Accordion PainelAvisos;
        protected global::System.Web.UI.WebControls.PlaceHolder phItem;
    }
}
