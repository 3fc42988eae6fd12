namespace Gestor.User_Controls
{
    public partial class Escala
    {
        protected global::System.Web.UI.UpdatePanel upEscala;
        protected global::AjaxControlToolkit.CollapsiblePanelExtender cpeFiltroMestre;
        protected global::System.Web.UI.WebControls.Button btnOcultaFMestre;
        protected global::System.Web.UI.WebControls.Label lbl_tituloFiltro;
        protected global::System.Web.UI.WebControls.Label lb_data_ini;
        protected global::System.Web.UI.WebControls.TextBox txt_data_ini;
        protected global::AjaxControlToolkit.CalendarExtender CE_dt_ini;
        protected global::AjaxControlToolkit.MaskedEditExtender Mask_dt_ini;
        protected global::System.Web.UI.WebControls.Label lb_data_fim;
        protected global::System.Web.UI.WebControls.TextBox txt_data_fim;
        protected global::AjaxControlToolkit.CalendarExtender CE_dt_fim;
        protected global::AjaxControlToolkit.MaskedEditExtender Mask_dt_fim;
        protected global::System.Web.UI.WebControls.Button btnAtualizar;
        protected global::System.Web.UI.WebControls.Panel pnlEscala;
        protected global::System.Web.UI.WebControls.SqlDataSource dsResultadoEscala;
        protected global::System.Web.UI.WebControls.GridView gvDadosEscala;
        protected global::System.Web.UI.WebControls.Label lblFeriados;
        protected global::System.Web.UI.WebControls.BulletedList BulletedList1;
    }
}
