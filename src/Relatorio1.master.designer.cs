namespace Gestor
{
    public partial class Relatorio1
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::AjaxControlToolkit.ToolkitScriptManager tsm;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
    }
}
