namespace Gestor
{
    public partial class Export
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsResultado;
        protected global::System.Web.UI.WebControls.GridView gridExport;
    }
}
