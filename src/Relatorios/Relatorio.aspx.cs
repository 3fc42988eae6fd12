/*
 * Shows a stored report definition in a ReportViewer, choosing it from the integer in the RPT
 * request value. Page_Load loads the definition and keeps it in Session["Relatorio"]. If the
 * report has no parameters, its data is bound at once. Otherwise a parameter panel is built and
 * shown in a modal popup, and btnConfirmar_Click reads the entered values, queries the data and
 * binds the report. Errors in that handler are shown through BaseMaster.HandlerMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.Security;
using ComumWeb;
using System.Web.Configuration;
using System.Security.Cryptography;
using Gestor;
using Gestor.User_Controls;
using Microsoft.Reporting.WebForms;
using Gestor.Classes;

namespace Gestor.Relatorios
{
    public partial class Relatorio : Base
    {
        /// <summary>
        /// Every handler on the page uses this connection string.
        /// </summary>
        private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
          
        protected void Page_Load(object sender, EventArgs e)
        {
            int codigoRep;
            // A missing or non-numeric RPT leaves codigoRep at 0, so the check below skips
            // everything.
            int.TryParse(Request["RPT"], out codigoRep);

            if (codigoRep > 0 )
            {
                RelatorioRPT rel = new RelatorioRPT()
                .Get_RelatorioRPT(connectionString, string.Format("COD ={0}", codigoRep)).FirstOrDefault();

                // The definition is stored even when it is null, so btnConfirmar_Click then does
                // nothing.
                Session["Relatorio"] = rel;
                if (rel == null)
                {
                    return;
                }
                lbltitulo.Text += rel.DESCRICAO;

                // Dynamically added controls must be recreated on every request for their posted
                // values to be found, so the panel is added outside the IsPostBack check.
                if (rel.PARAMETROS.Count > 0)
                {
                    Panel pnl = new Base() { Page = this.Page, USUARIOINFO = (Usuario)Session["UsuarioInfo"] }.MontaPainelParametros(rel.PARAMETROS, rel.DESCRICAO, "Report", connectionString);
                    pnlContent.ContentTemplateContainer.Controls.Add(pnl);

                    // The popup opens only on the first request, not again after each postback.
                    if (!Page.IsPostBack)
                    {
                        this.mpeParametros.Show();
                    }
                }
                else if (rel != null)
                {
                    DataSet ds = rel.GetDados(connectionString, rel.VISAOBD);                   
                    ReportDataSource rd = new ReportDataSource();

                    // This name has to match the dataset name declared in the .rdlc file.
                    rd.Name = "DataSet1";
                    // Only the first table returned is bound to the report.
                    rd.Value = ds.Tables[0];

                    string path = Server.MapPath(string.Format("~/Arquivos/{0}",rel.ARQUIVORPT));

                    ReportViewer1.LocalReport.DataSources.Add(rd);
                    ReportViewer1.LocalReport.ReportPath = path;
                    ReportViewer1.Visible = true;
                    ReportViewer1.LocalReport.Refresh();
                }
            }
        }

        protected void btnRel_click(object sernder, EventArgs e)
        {
            // This fixed report is bound to DataSetModel data, queried with an empty second
            // argument.
            DataSetModel d = new DataSetModel();
            DataSet ds = d.GetDados(connectionString,"");
            ReportDataSource rd = new ReportDataSource();

            rd.Name = "DataSet1";
            rd.Value = ds.Tables[0];

            string path = Server.MapPath(string.Format("~/Arquivos/{0}", "tabelas.rdlc"));

            ReportViewer1.LocalReport.DataSources.Add(rd);
            ReportViewer1.LocalReport.ReportPath = path;
            ReportViewer1.Visible = true;
            ReportViewer1.LocalReport.Refresh();
        }

        protected void btnConfirmar_Click(object sernder, EventArgs e)
        {
            // This is the definition Page_Load saved for this report.
            RelatorioRPT rel = (RelatorioRPT)Session["Relatorio"];
            try
            {
                WebUtil web = new WebUtil();

                if (rel != null)
                {
                    List<object> valores = new List<object>();
                    foreach (var item in rel.PARAMETROS)
                    {
                        //um rótulo não tem campo nem valor
                        if (item.TIPOTELA == (int)Classes.Util_Relatorio.Tipo_Campo._Label) continue;
                        string strValor;
                        // The control is found by an ID made from the report description plus the
                        // parameter name, passed through TrocaCaracter.
                        string nome = web.TrocaCaracter(rel.DESCRICAO + item.NOMEPARAMETRO);
                        object ctrValor = new Base().FindCtr(pnlContent.Controls, nome, new object(), false);
                        // The value is read through reflection, so any control with a Text
                        // property works. A control without one throws here, and the error is
                        // shown by the catch below.
                        strValor = ctrValor.GetType().GetProperty("Text").GetValue(ctrValor, null).ToString();
                        // TrocaParametro fills valores in PARAMETROS order, and the list is then
                        // passed to GetDados.
                        rel.TrocaParametro(item, strValor, valores);
                    }

                    DataSet ds = rel.GetDados(connectionString, rel.VISAOBD, valores.ToArray());
                    ReportDataSource rd = new ReportDataSource();

                    rd.Name = "DataSet1";
                    rd.Value = ds.Tables[0];

                    string path = Server.MapPath(string.Format("~/Arquivos/{0}", rel.ARQUIVORPT));

                    ReportViewer1.LocalReport.DataSources.Add(rd);
                    ReportViewer1.LocalReport.ReportPath = path;
                    ReportViewer1.Visible = true;
                    ReportViewer1.LocalReport.Refresh();
                    // This refreshes the report's update panel so the new report appears after a
                    // partial postback.
                    upReport.Update();
                }
            }
            catch (Exception ex)
            {
                BaseMaster master = new BaseMaster() { Page = this.Page };
                master.HandlerMessage(ex.Message);
            }
        }
}
}
