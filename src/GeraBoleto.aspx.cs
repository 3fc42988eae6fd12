/*
 * Lets a user choose an apartment and a billing month, then opens a popup that shows the matching
 * payment slips. Page_Init restores the master page, the user and the exclusive-access list from
 * session. On first load, Page_Load checks the user's menu entry and fills the apartment list,
 * filtered to the user's own apartments unless the user is ADMIN. btnGerar_Click validates the
 * form, loads the slips, stores them in Session["BOLETOS"] and registers a script that opens
 * BolCaixa.aspx. Errors go to the master page's message handler instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Gestor.Classes;
using System.Web.Security;
using AjaxControlToolkit;
using System.Net.Mail;
using ComumWeb;

namespace Gestor
{
    public partial class GeraBoleto : Base
    {
        String CONNECTIONSTRING = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
        /// <summary>
        /// Comma-separated list of user codes with exclusive access. Page fields are lost between
        /// requests, so Page_Init reloads it from session on every request, and
        /// PossuiAcessoExclusivo reads it.
        /// </summary>
        String AcessosExclusivos = "";
        protected void Page_Init(object sender, EventArgs e)
        {
            try
            {
                // Page_Init runs before Page_Load and the event handlers, so these fields are set
                // before either of them uses them.
                PRINCIPAL = (SiteMaster)Page.Master;
                USUARIOINFO = (Classes.Usuario)(Session["UsuarioInfo"]);
                AcessosExclusivos = (String)Session["AcessoE"];
            }
            catch (Exception erro)
            {
                PRINCIPAL.HandlerMessage(erro.Message);
            }

        }
        protected void Page_Load(object sender, EventArgs e)
        {



            try
            {
                string sql_filtro = "";
                bool show = true;
                if (!IsPostBack)
                {
                    // Drops the leading slash of the raw URL, so "/GeraBoleto.aspx" becomes
                    // "GeraBoleto.aspx", to find this page's menu entry for the user.
                    menuItem menu = new menuItem().GetMenuItem(USUARIOINFO.COD, Request.RawUrl.Remove(0, 1), CONNECTIONSTRING);
                    if (menu.COD > 0)
                    {
                        // Only a found menu entry (COD > 0) replaces the list and its session
                        // copy; otherwise the value read in Page_Init stays.
                        AcessosExclusivos = menu.ACESSO_EXCLUSIVO;
                        Session["AcessoE"] = AcessosExclusivos;
                    }
                    //gera lista com os apartamentos dos sócios que acessarem o relatório pelo menu sócios
                    //se o usuario não for ADM
                    if (!USUARIOINFO.USUARIO.Equals("ADMIN"))
                    {
                        // Non-admin users with no menu entry for this page are sent to
                        // Default.aspx.
                        if (menu.COD <= 0)
                        {
                            Response.Redirect("~/Default.aspx");
                        }
                        // Matches apartments where the user is the occupant or the owner, or every
                        // apartment when the user's code is in the list. User 7 with list "3,7"
                        // gives "(7 IN (3,7))", which is true for every row; an empty list gives
                        // "7 IN (NULL)", which is never true. For ADMIN the filter stays empty.
                        sql_filtro = String.Format(" APARTAMENTOS.COD_USER={0} OR APARTAMENTOS.COD_USER_PROP={0} OR ({0} IN ({1})) ", USUARIOINFO.COD, String.IsNullOrWhiteSpace(AcessosExclusivos) ? "NULL" : AcessosExclusivos);


                    }
                    // Users without exclusive access get no fee checkbox. Only for them are the
                    // dropdown's existing items cleared; exclusive users keep those items ahead of
                    // the loaded apartments.
                    show = !PossuiAcessoExclusivo();
                    lblcheck.Visible = !show;
                    chkTaxa.Visible = !show;
                    if (show)
                    {
                        ddlApartantos.Items.Clear();
                    }
                    List<valores_relacionamento> lstApartamentos = new valores_relacionamento().Get_Relacionamentos((int)Classes.atributos.REL_APTOS, (int)Classes.objetos.CAD_CONTAS_RECEBER, sql_filtro, CONNECTIONSTRING);
                    foreach (valores_relacionamento apartamento in lstApartamentos)
                    {
                        ddlApartantos.Items.Add(new ListItem(apartamento.TEXTO, apartamento.VALOR.ToString()));
                    }

                }
            }
            catch (Exception erro)
            {
                BaseMaster baseMaster = new BaseMaster();
                baseMaster.Page = Page;
                baseMaster.HandlerMessage(erro.Message);
            }

        }
        protected void btnGerar_Click(object sender, EventArgs e)
        {
            try
            {
                String comp = txtCompetencia.Text;
                String apto = ddlApartantos.SelectedValue;
                String venc = txtVencimento.Text;
                // Turns Brazilian number format into invariant format: "1.234,56" becomes
                // "1234.56".
                String valor = txtValor.Text.Replace(".", "").Replace(",", ".");
                String taxa_obs = txtObs.Text;
                Boolean segvia = chkSegVia.Checked;
                Boolean balancete = chkBalancete.Checked;
                // Only month, apartment, due date and the two flags travel in the URL; the slips
                // themselves go through Session["BOLETOS"]. The booleans are written as "True" or
                // "False".
                String url = String.Format("/BolCaixa.aspx?comp={0}&ap={1}&venc={2}&segvia={3}&balancete={4}", HttpUtility.UrlEncode(comp), HttpUtility.UrlEncode(apto), HttpUtility.UrlEncode(venc), segvia, balancete);
                String javascript = String.Format("window.open('{0}','', 'resizable=no, menubar=yes,scrollbars=yes' );", url);
                List<DadosBoleto> lstBoletos = null;

                if (!String.IsNullOrEmpty(venc))
                {
                    DateTime now = System.DateTime.Today;
                    // Today is taken at midnight, so a due date equal to today passes.
                    if (DateTime.Parse(venc) < now)
                    {
                        txtVencimento.Text = "";
                        throw new Exception(String.Format("O vencimento não pode ser inferior a data atual: '{0}'.", now.ToString("dd/MM/yyyy")));

                    }
                }
                if (chkTaxa.Checked)
                {
                    if (String.IsNullOrEmpty(valor) || String.IsNullOrEmpty(taxa_obs))
                    {
                        throw new Exception("Para emissão de taxa é necessário informar o valor e o motivo do boleto.");
                    }

                }

                // Only exclusive users send value, note and the inverted second-copy flag;
                // everyone else sends empty values and false.
                if (PossuiAcessoExclusivo())
                {
                    lstBoletos = new DadosBoleto().Get_Boletos(comp, apto, CONNECTIONSTRING, venc, valor, taxa_obs, "", !segvia);
                }
                else
                {
                    lstBoletos = new DadosBoleto().Get_Boletos(comp, apto, CONNECTIONSTRING, venc, "", "", "", false);
                }
                if (lstBoletos.Count > 0)
                {
                    //popup
                    Session["BOLETOS"] = lstBoletos;
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "", javascript, true);
                }
                else
                {
                    // Thrown into its own catch so the message is shown to the user.
                    throw new Exception(String.Format("Boleto(s) não encontrado(s), gentileza procurar o Sindico!"));
                }
            }
            catch (Exception erro)
            {
                BaseMaster baseMaster = new BaseMaster();
                baseMaster.Page = Page;
                baseMaster.HandlerMessage(erro.Message);
            }
        }
        protected void txtCompetencia_TextChanged(object sender, EventArgs e)
        {
            Sistema config = new Sistema();
            config.GetConfiguracao(CONNECTIONSTRING);
            Int32 dia = config.DIA_VENCIMENTO;
            String strDia = config.DIA_VENCIMENTO.ToString();
            try
            {
                DateTime now = System.DateTime.Now;
                if (!String.IsNullOrEmpty(txtCompetencia.Text))
                {

                    // In the current month before day 10, the due date uses the configured day,
                    // not zero-padded: day 5 gives "5/" followed by the month text. Any other
                    // month, or from day 10 on, uses today's date.
                    if (txtCompetencia.Text == now.ToString("MM/yyyy") && now.Day < 10)
                    {
                        txtVencimento.Text = String.Format("{0}/{1}", strDia, txtCompetencia.Text);
                    }
                    else
                    {
                        txtVencimento.Text = now.ToString("dd/MM/yyyy");
                    }
                }
                else
                {
                    txtVencimento.Text = "";
                }
            }
            catch (Exception erro)
            {
                BaseMaster baseMaster = new BaseMaster();
                baseMaster.Page = Page;
                baseMaster.HandlerMessage(erro.Message);

            }
        }
        protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            // The fee value and note fields are shown only while the fee box is checked.
            pnlTaxa.Visible = chkTaxa.Checked;
        }
        private bool PossuiAcessoExclusivo()
        {
            if (String.IsNullOrEmpty(AcessosExclusivos))
            {
                return false;
            }
            String cod = USUARIOINFO.COD.ToString();
            // Splits on commas and trims each item, so "3, 7" matches user 7; matching is exact,
            // so "17" does not match 7.
            return AcessosExclusivos.Split(',').Any(item => item.Trim() == cod);
        }
    }
}
