/*
 * Shows a stored RDLC report in the ReportViewer. Page_Load picks the report by the RPT request
 * value and keeps it in Session["Relatorio"]. It then either opens a parameter popup or, on the
 * first request, binds the data straight away. btnConfirmar_Click reads the report back from
 * Session, collects the values typed into the parameter panel and binds the filtered data.
 * Page_Load re-adds that panel on every request, so the fields exist when the click is handled.
 * All paths fill the viewer the same way: the first table of a DataSet, named DataSet1, and a
 * report file under ~/Arquivos.
 */
using Gestor.Classes;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace Gestor
{
    public partial class Relatorio : System.Web.UI.Page
    {
        private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
        protected void Page_Load(object sender, EventArgs e)
        {
            int cod;
            // A missing or non-numeric RPT leaves cod at 0, so the page shows nothing beyond its
            // markup.
            int.TryParse(Request["RPT"], out cod);

            if (cod > 0)
            {
                Classes.RelatorioRPT rel = new Classes.RelatorioRPT().Get_RelatorioRPT(connectionString, string.Format("COD ={0}", cod)).FirstOrDefault();
                // The report is stored even when no row matched, so btnConfirmar_Click finds null
                // and does nothing.
                Session["Relatorio"] = rel;
                if (rel == null)
                {
                    return;
                }
                this.lbltitulo.Text += rel.DESCRICAO;

                if (rel.PARAMETROS.Count > 0)
                {
                    // The parameter panel is rebuilt on postbacks too: controls added in code are
                    // not kept between requests and must exist before btnConfirmar_Click searches
                    // for them. The popup opens only on the first load.
                    Panel pnlPametros = new Base() { Page = this.Page, USUARIOINFO = (Usuario)Session["UsuarioInfo"] }.MontaPainelParametros(rel.PARAMETROS, rel.DESCRICAO, "Report", connectionString);
                    this.pnlContent.ContentTemplateContainer.Controls.Add(pnlPametros);
                    if (!this.Page.IsPostBack)
                    {
                        mpeParametros.Show();
                    }

                }
                else
                {

                    if (rel != null && !this.Page.IsPostBack)
                    {
                        DataSet ds = rel.GetDados(connectionString, rel.VISAOBD);

                        Microsoft.Reporting.WebForms.ReportDataSource reportDataSource = new
                        Microsoft.Reporting.WebForms.ReportDataSource();
                        // The report definition's dataset must carry the name DataSet1 for the
                        // viewer to bind this table.
                        reportDataSource.Name = "DataSet1";
                        reportDataSource.Value = ds.Tables[0];

                        string path = Server.MapPath(string.Format("~/Arquivos/{0}", rel.ARQUIVORPT));
                        this.ReportViewer1.LocalReport.DataSources.Add(reportDataSource);
                        this.ReportViewer1.LocalReport.ReportPath = path;
                        this.ReportViewer1.Visible = true;
                        this.ReportViewer1.LocalReport.Refresh();
                        this.upReport.Update();


                    }
                }

            }
        }

        /// <summary>
        /// Shows the fixed file tabelas.rdlc with data from DataSetModel, called with an empty
        /// second argument and without the saved report.
        /// </summary>
        protected void btnRel_click(object sernder, EventArgs e)
        {
            DataSetModel cls = new DataSetModel();
            DataSet ds = cls.GetDados(connectionString, "");

            Microsoft.Reporting.WebForms.ReportDataSource reportDataSource = new
            Microsoft.Reporting.WebForms.ReportDataSource();
            reportDataSource.Name = "DataSet1";
            reportDataSource.Value = ds.Tables[0];

            string path = Server.MapPath(string.Format("~/Arquivos/tabelas.rdlc"));
            this.ReportViewer1.LocalReport.DataSources.Add(reportDataSource);
            this.ReportViewer1.LocalReport.ReportPath = path;
            this.ReportViewer1.Visible = true;
            this.ReportViewer1.LocalReport.Refresh();

        }


        protected void btnConfirmar_Click(object sernder, EventArgs e)
        {
            Classes.RelatorioRPT rel = (Classes.RelatorioRPT)Session["Relatorio"];
            try
            {
                WebUtil web = new WebUtil();

                if (rel != null)
                {
                    List<object> valores = new List<object>();
                    //Pesquisa os campos do parametro na página e retorna o valor dos mesmos. 
                    foreach (Classes.ParametroRPT item in rel.PARAMETROS)
                    {
                        //um rótulo não tem campo nem valor
                        if (item.TIPOTELA == (int)Classes.Util_Relatorio.Tipo_Campo._Label) continue;
                        string valor;
                        // The control is looked up by the name TrocaCaracter returns for
                        // description plus parameter name. Its Text is read by reflection, so any
                        // control with a Text property works.
                        string nome = web.TrocaCaracter(rel.DESCRICAO + item.NOMEPARAMETRO);

                        object ctr = new Base().FindCtr(this.pnlContent.Controls, nome, new object(), false);


                        valor = ctr.GetType().GetProperty("Text").GetValue(ctr, null).ToString();

                        rel.TrocaParametro(item, valor, valores);
                    }

                    DataSet ds = rel.GetDados(connectionString, rel.VISAOBD, valores.ToArray());

                    Microsoft.Reporting.WebForms.ReportDataSource reportDataSource = new
                    Microsoft.Reporting.WebForms.ReportDataSource();
                    reportDataSource.Name = "DataSet1";
                    reportDataSource.Value = ds.Tables[0];

                    string path = Server.MapPath(string.Format("~/Arquivos/{0}", rel.ARQUIVORPT));
                    this.ReportViewer1.LocalReport.DataSources.Add(reportDataSource);
                    this.ReportViewer1.LocalReport.ReportPath = path;
                    this.ReportViewer1.Visible = true;
                    this.ReportViewer1.LocalReport.Refresh();
                    this.upReport.Update();


                }
            }
            catch (Exception ex)
            {
                // Any failure while finding a field, reading it or querying ends here, and the
                // message is shown to the user instead of failing the page.
                new BaseMaster() {Page=this.Page }.HandlerMessage(ex.Message);
            }
        }
    }
}
