namespace Gestor
{
    public partial class Principal
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::AjaxControlToolkit.ToolkitScriptManager tsm;
        protected global::AjaxControlToolkit.ModalPopupExtender modalloding1;
        protected global::System.Web.UI.WebControls.Panel pnlLoading;
        protected global::System.Web.UI.WebControls.Image imgAguarde;
        protected global::System.Web.UI.UpdatePanel upContetPlaceHolder;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
    }
}
