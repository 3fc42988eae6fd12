/*
 * Serves exports and downloads as bare responses. With a non-empty dow parameter it sends a file
 * named by fl, either from the arquivos folder (tp=LOCAL) or from bytes kept in
 * Session["imageBytes"] (tp=BANCO). Otherwise it runs the SQL left in Session["selectExport"]
 * through dsResultado, renders gridExport to HTML and sends it as an .xls attachment named from
 * Session["rel"]. Errors are shown through a BaseMaster bound to this page.
 */
using System;
using System.Linq;
using System.Web;
using System.Configuration;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Gestor
{
    public partial class Export : Base
    {

        private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

        /// <summary>
        /// Empty and without a call to base.OnInit, so Base's initialization and the Init event are
        /// not run for this page.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Any non-empty dow selects the download path; even dow=0 gives idow 1.
                int idow = string.IsNullOrEmpty(Request["dow"]) ? 0 : 1;
                string tp = Request["tp"];
                var fn = Request["fl"];

                if (idow == 1)
                {
                    // Detaches the grid from its data source so it is not bound while a file is
                    // sent.
                    gridExport.DataSourceID = "";
                    Download(tp, fn);
                }
                else
                {
                    string select = string.Empty;
                    // rel names the .xls file; without it the file is teste.xls.
                    string nomRelatorio = Session["rel"] != null ? Session["rel"].ToString() : "teste";

                    select = (Session["selectExport"] != null) ? Session["selectExport"].ToString() : "";

                    // With no select in session nothing is written, and the page renders its own
                    // markup normally.
                    if (!string.IsNullOrEmpty(select))
                    {
                        dsResultado.SelectCommand = select;
                        dsResultado.ConnectionString = connectionString;
                        // DataBind makes dsResultado run the session's SELECT on the connection
                        // set just above, so both must be set first.
                        gridExport.DataBind();

                        string attachment = string.Format("attachment; filename={0}.xls", nomRelatorio);
                        Response.ClearContent();
                        Response.AddHeader("content-disposition", attachment);
                        Response.ContentType = "application/ms-excel";
                        System.IO.StringWriter sw = new System.IO.StringWriter();
                        HtmlTextWriter htw = new HtmlTextWriter(sw);

                        // The grid's HTML goes into a string first so the whole table can be sent
                        // as the response body.
                        gridExport.RenderControl(htw);

                        Response.Write(sw.ToString());

                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "", "window.close();", true);
                        // The table alone: sent now, the page's own rendering suppressed, and no
                        // Response.End, whose abort the catch below would report as an error.
                        Response.Flush();
                        Response.SuppressContent = true;
                        Context.ApplicationInstance.CompleteRequest();

                    }
                }

            }
            catch (Exception ex)
            {
                BaseMaster baseMaster = new BaseMaster()
                {
                    Page = this.Page
                };
                baseMaster.HandlerMessage(ex.Message);
            }
        }


        protected void Page_Unload(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Writes one file as an attachment and ends the response. tipo chooses the source; any
        /// other value, or missing BANCO bytes, writes nothing. A null tipo throws on Equals and is
        /// reported by the catch.
        /// </summary>
        private void Download(string tipo, Object Filename)
        {
            try
            {
                //* * Download em arquivos locais
                if (tipo.Equals("LOCAL"))
                {
                    string baseDir = System.IO.Path.GetFullPath(Server.MapPath("arquivos/"));
                    // The trailing separator makes the prefix test below require a real child
                    // path, so a sibling folder such as arquivos2 does not pass.
                    if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    {
                        baseDir += System.IO.Path.DirectorySeparatorChar;
                    }

                    string newFile = System.IO.Path.GetFullPath(Server.MapPath("arquivos/" + Filename));

                    // GetFullPath resolves .. segments first. Example: with base
                    // C:\site\arquivos\, fl=..\web.config resolves to C:\site\web.config, which
                    // lacks the prefix and is rejected as not found.
                    if (!newFile.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.IO.FileNotFoundException("Arquivo não encontrado.");
                    }

                    System.IO.FileInfo newArquivo = new System.IO.FileInfo(newFile);

                    Response.Clear();
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + Filename);
                    Response.AddHeader("Content-Length", newArquivo.Length.ToString());
                    Response.ContentType = "application/octet-stream";
                    Response.WriteFile(newFile);
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "", "window.close();", true);
                    Response.End();
                }
                else if (tipo.Equals("BANCO"))
                {
                    // The bytes come from session; the file name only names the attachment and
                    // picks the content type.
                    var array = (byte[])Session["imageBytes"];
                    if (array != null)
                    {
                        int len = Filename.ToString().Length;

                        Response.Clear();
                        Response.AddHeader("Content-Disposition",  "attachment; filename=" + Filename);
                        Response.AddHeader("Content-Length", array.Length.ToString());
                        // The MIME subtype is the last three characters of the name, so foto.png
                        // gives image/png. A name shorter than three characters makes Substring
                        // throw.
                        Response.ContentType = string.Format("image/{0}" ,Filename.ToString().Substring(len - 3, 3));
                        Response.BinaryWrite(array);
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "", "window.close();", true);
                        Response.End();
                    }

                }
            }
            catch (Exception ex)
            {
                BaseMaster baseMaster = new BaseMaster()
                {
                    Page = this.Page
                };
                baseMaster.HandlerMessage(ex.Message);
            }

        }

        /// <summary>
        /// Empty override so that RenderControl on gridExport, outside any server form, does not
        /// throw.
        /// </summary>
        public override void VerifyRenderingInServerForm(Control control)
        {
        }


    }
}
