namespace Gestor.User_Controls
{
    public partial class BarraFerramentas
    {
        protected global::System.Web.UI.WebControls.TextBox txtPesquisa;
        protected global::System.Web.UI.WebControls.Button btnPesquisar;
        protected global::System.Web.UI.WebControls.Button btnFiltro;
        protected global::System.Web.UI.WebControls.Button btnLimpar;
        protected global::System.Web.UI.WebControls.Button btnExportar;
        protected global::System.Web.UI.WebControls.Button btnNovoMestre;
    }
}
