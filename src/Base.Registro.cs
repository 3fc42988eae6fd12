/*
 * Binds database-described form fields to ASP.NET controls inside an UpdatePanel, and binds them
 * back again. This is part of the shared page base class. Field metadata from campos_dados (a type
 * code, a field name and a value) selects a control by the pattern type prefix + table + field
 * name. SetaValores fills the screen, SalvaValores reads it back and saves it, and LimpaCamposTela
 * blanks it, all using that one naming rule. The V2 methods and most helpers pass the work to
 * WebUtil and add only user data, messages or session handling around it. Other members build
 * detail-grid tabs, switch buttons by the screen's permission flags and build a BoletoNet bank
 * slip, and most methods show any exception's message through BaseMaster instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gestor.Classes;
using AjaxControlToolkit;
using AjaxControlToolkit.HTMLEditor;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using BoletoNet;

namespace Gestor
{
    public partial class Base : System.Web.UI.Page
    {
        /// <summary>
        /// Loads the stored values of record cod in tabela and writes each one into its matching
        /// control. A control's ID is the type prefix, then tabela, then NOME_CAMPO, so for tabela
        /// "CLIENTE" and a text field "NOME" the target is txtCLIENTENOME. A field with no matching
        /// control is skipped by continue, which moves to the next field of the foreach rather than
        /// just leaving the switch. Any exception ends the loop, skips the panel refresh and is
        /// shown as a message.
        /// </summary>
        protected void SetaValores(ref UpdatePanel pnlContent, int cod, string tabela, string connectionString){
            try
            {
                campos_dados oCampos = new campos_dados();
                // Get_Dados returns one entry per field, carrying its type code and the record's
                // value as text.
                foreach (campos_dados cp in oCampos.Get_Dados(tabela, cod, connectionString))
                {
                    switch (cp.TIPO_CAMPO)
                    { 
                        case (int)TpCampos.lb:
                            Label lb = (Label)pnlContent.FindControl(String.Format("lb{0}{1}", tabela, cp.NOME_CAMPO));
                            if (lb == null)
                                continue;
                            lb.Text = cp.VALOR;
                            break;
                        case (int)TpCampos.txt:
                            TextBox txt = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                            if (txt == null)
                                continue;
                            txt.Text = cp.VALOR;
                            break;
                        case (int)TpCampos.rico:
                            TextBox txtMl = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                            if (txtMl == null)
                                continue;
                            txtMl.Text = cp.VALOR;
                            break;
                        case (int)TpCampos.ddl:
                            DropDownList ddl = (DropDownList)pnlContent.FindControl(String.Format("ddl{0}{1}", tabela, cp.NOME_CAMPO));
                            if (ddl == null)
                                continue;

                            // A drop-down with a FILTRO attribute is refilled through FiltraDrop
                            // first, so its item list already reflects the filter when the stored
                            // value is looked up in it.
                            string filtro = ddl.Attributes["FILTRO"];
                            if (!String.IsNullOrEmpty(filtro))
                                FiltraDrop(pnlContent.Controls, cp.NOME_CAMPO, tabela, filtro, true, connectionString);
                            
                            // The stored value is selected only when the list holds an item with
                            // that value; otherwise the empty value is selected.
                            ddl.SelectedValue = ddl.Items.FindByValue(cp.VALOR) != null ? cp.VALOR : "";
                            break;
                        case (int)TpCampos.chk:
                            CheckBox chk = (CheckBox)pnlContent.FindControl(String.Format("chk{0}{1}", tabela, cp.NOME_CAMPO));
                            if (chk == null)
                                continue;
                            // An empty value leaves the box unchecked. Any other text goes through
                            // bool.Parse, which takes "True" or "False" in any case, and anything
                            // else throws and ends the whole load.
                            chk.Checked = !String.IsNullOrEmpty(cp.VALOR) ? bool.Parse(cp.VALOR) : false;
                            break;
                        case (int)TpCampos.rblhor:
                            RadioButtonList rblhor = (RadioButtonList)pnlContent.FindControl(String.Format("rbl{0}{1}", tabela, cp.NOME_CAMPO));
                            if (rblhor == null)
                                continue;

                            rblhor.SelectedValue = rblhor.Items.FindByValue(cp.VALOR) != null ? cp.VALOR : "";
                            break;
                        case (int)TpCampos.rblvert:
                            RadioButtonList rblvert = (RadioButtonList)pnlContent.FindControl(String.Format("rbl{0}{1}", tabela, cp.NOME_CAMPO));
                            if (rblvert == null)
                                continue;

                            // Unlike the horizontal list, the value is trimmed before the lookup,
                            // so a padded stored "A  " still matches item "A"; on a miss the
                            // selection is set to null rather than "".
                            rblvert.SelectedValue = rblvert.Items.FindByValue(cp.VALOR.Trim()) != null ? cp.VALOR.Trim() : null;
                            break;
                        case (int)TpCampos.cbtxtup:
                            TextBox cbtxtup = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                            if (cbtxtup == null)
                                continue;

                            if (!String.IsNullOrEmpty(cp.VALOR))
                            {
                                // Only the first ten characters are parsed, dropping any time part
                                // after the date, and the box shows it as day/month/year. A value
                                // shorter than ten characters makes Substring throw, which ends
                                // the load.
                                DateTime date = DateTime.Parse(cp.VALOR.Substring(0,10));
                                cbtxtup.Text = date.ToString("dd/MM/yyyy");
                            }
                            else
                            {
                                cbtxtup.Text = String.Empty;                            
                            }
                            break;
                        case (int)TpCampos.cbtxtdn:
                            TextBox cbtxtdn = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                            if (cbtxtdn == null)
                                continue;

                            if (!String.IsNullOrEmpty(cp.VALOR))
                            {
                                DateTime date = DateTime.Parse(cp.VALOR.Substring(0, 10));
                                cbtxtdn.Text = date.ToString("dd/MM/yyyy");
                            }
                            else
                            {
                                cbtxtdn.Text = String.Empty;
                            }

                            break;
                        case (int)TpCampos.num:
                            TextBox num = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                            if (num == null)
                                continue;
                            num.Text = cp.VALOR;
                            break;
                        case (int)TpCampos.valor:
                            TextBox valor = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                            if (valor == null)
                                continue;
                            valor.Text = cp.VALOR;
                            break;
                        // Password fields are never written to the screen.
                        case (int)TpCampos.senha: break;
                        case (int)TpCampos.rich:
                            Editor richEdit = (Editor)pnlContent.FindControl(String.Format("html{0}{1}", tabela, cp.NOME_CAMPO));
                            if (richEdit != null)
                                richEdit.Content = HttpUtility.HtmlDecode(cp.VALOR);
                            break;
                    }
                }
                // One refresh after all fields are set sends every change back in a single partial
                // update.
                pnlContent.Update();
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// Does the same job as SetaValores through WebUtil, which also receives the current user's
        /// COD.
        /// </summary>
        public void SetaValoresV2(ref UpdatePanel pnlContent, int cod, string tabela, string connectionString)
        {
            try
            {
                WebUtil web = new WebUtil();
                // USUARIOINFO is read here, so a missing user ends in the catch below and is shown
                // as a message.
                web.SetaValoresV2(ref pnlContent, cod, tabela, USUARIOINFO.COD, connectionString);
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// Reads every field of tabela back from its control, saves the list through
        /// campos_dados.SalvarDados and returns the key it reports, or 0 when anything throws. The
        /// field list comes from Get_Campos rather than from the screen, so a field without a
        /// matching control keeps whatever VALOR Get_Campos gave it. When pnlContent is null, no
        /// control is read but the save still runs. The success message follows any save that did
        /// not throw.
        /// </summary>
        protected int SalvaValores(ref UpdatePanel pnlContent, string tabela, int idUser, string connectionString)
        {
            int cod = 0;
            try
            {

                campos_dados oCampos = new campos_dados();
                // Every VALOR in this list is overwritten from its control below and the whole
                // list is then saved in one call.
                List<campos_dados> lstCampos = oCampos.Get_Campos(tabela, connectionString);
                if (pnlContent != null)
                {
                    foreach (campos_dados cp in lstCampos)
                    {
                        switch (cp.TIPO_CAMPO)
                        {
                            case (int)TpCampos.lb:
                                Label lb = (Label)pnlContent.FindControl(String.Format("lb{0}{1}", tabela, cp.NOME_CAMPO));
                                if (lb == null)
                                    continue;
                                cp.VALOR = lb.Text;
                                break;
                            case (int)TpCampos.txt:
                                TextBox txt = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (txt == null)
                                    continue;
                                cp.VALOR = txt.Text;
                                break;
                            case (int)TpCampos.rico:
                                TextBox trich = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (trich == null)
                                    continue;
                                cp.VALOR = trich.Text;
                                break;
                            case (int)TpCampos.ddl:
                                DropDownList ddl = (DropDownList)pnlContent.FindControl(String.Format("ddl{0}{1}", tabela, cp.NOME_CAMPO));
                                if (ddl == null)
                                    continue;
                                cp.VALOR = ddl.SelectedValue;
                                break;
                            case (int)TpCampos.chk:
                                CheckBox chk = (CheckBox)pnlContent.FindControl(String.Format("chk{0}{1}", tabela, cp.NOME_CAMPO));
                                if (chk == null)
                                    continue;
                                // Saved as bool.ToString, that is "True" or "False", the form
                                // bool.Parse in SetaValores reads back.
                                cp.VALOR = chk.Checked.ToString();
                                break;
                            case (int)TpCampos.rblhor:
                                RadioButtonList rblhor = (RadioButtonList)pnlContent.FindControl(String.Format("rbl{0}{1}", tabela, cp.NOME_CAMPO));
                                if (rblhor == null)
                                    continue;
                                cp.VALOR = rblhor.SelectedValue;
                                break;
                            case (int)TpCampos.rblvert:
                                RadioButtonList rblvert = (RadioButtonList)pnlContent.FindControl(String.Format("rbl{0}{1}", tabela, cp.NOME_CAMPO));
                                if (rblvert == null)
                                    continue;
                                cp.VALOR = rblvert.SelectedValue;
                                break;
                            case (int)TpCampos.cbtxtup:
                                TextBox up = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                // An empty date box is skipped, leaving the field's VALOR as
                                // Get_Campos returned it.
                                if (up == null || String.IsNullOrEmpty(up.Text))
                                    continue;
                                DateTime dt = DateTime.Parse(up.Text);
                                // The box text is parsed by DateTime.Parse under the current
                                // culture and rewritten as yyyy-MM-dd for saving.
                                cp.VALOR = dt.ToString("yyyy-MM-dd");

                                break;
                            case (int)TpCampos.cbtxtdn:
                                TextBox dn = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (dn == null || String.IsNullOrEmpty(dn.Text))
                                    continue;
                                DateTime dnt = DateTime.Parse(dn.Text);
                                cp.VALOR = dnt.ToString("yyyy-MM-dd");
                                break;
                            case (int)TpCampos.num:
                                TextBox num = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (num == null)
                                    continue;
                                cp.VALOR = num.Text;
                                break;
                            case (int)TpCampos.valor:
                                TextBox valor = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (valor == null)
                                    continue;
                                // An empty box saves as zero rather than as an empty value.
                                decimal num_valor = 0;
                                if (!String.IsNullOrEmpty(valor.Text))
                                {
                                    num_valor = decimal.Parse(valor.Text);
                                }
                                // The number is parsed and printed under the current culture, and
                                // any comma is then turned into a dot. Under a culture with comma
                                // decimals, "1.234,56" parses to 1234.56, prints as "1234,56" and
                                // is saved as "1234.56".
                                cp.VALOR = num_valor.ToString().Replace(",", ".");
                                break;
                            case (int)TpCampos.senha: break;
                            case (int)TpCampos.rich:
                                Editor richEdit = (Editor)pnlContent.FindControl(String.Format("html{0}{1}", tabela, cp.NOME_CAMPO));
                                if (richEdit != null)
                                    cp.VALOR = richEdit.Content;
                                break;

                        }
                    }

                }

                // The last argument is the AZURE flag of the system configuration held by
                // PRINCIPAL.
                cod = oCampos.SalvarDados(lstCampos, tabela, idUser, connectionString, PRINCIPAL.CONFSISTEMA.AZURE);
                ComumWeb.HandlerMessager.MessageBox(this.Page, "Informação salva com sucesso!");
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }

            return cod;
        }

        /// <summary>
        /// Saves through WebUtil and returns the saved key, which is 0 when the save fails. Mensage
        /// controls only the success message, and that message also needs a key above zero. The
        /// azure flag is passed straight through to WebUtil.
        /// </summary>
        public int SalvaValoresV2(ref UpdatePanel pnlContent, string tabela, int idUser, string connectionString, bool Mensage = true, bool azure = false)
        {
            int cod = 0;
            try {
                WebUtil web = new WebUtil();
                cod = web.SalvaValoresV2(ref pnlContent, tabela, idUser, connectionString, azure);
                if (cod > 0 && Mensage)
                {
                    ComumWeb.HandlerMessager.MessageBox(this.Page, "Informação salva com sucesso!");
                }
                // After a save to ZSISTEMA, matched case-insensitively through ToUpper, the
                // CONFSISTEMA session entry is set to null.
                if (tabela.ToUpper().Equals("ZSISTEMA")) {
                    Session["CONFSISTEMA"] = null;
                }
            }
            catch (Exception ex)
            {
                BaseMaster baseMaster = new BaseMaster();
                baseMaster.Page = this.Page;
                // With no PRINCIPAL the error is raised again as a new Exception carrying only the
                // message, so the caller must handle it; otherwise the error is shown on the page
                // as in the other methods.
                if (PRINCIPAL == null)
                    throw new Exception(ex.Message);
                else
                    baseMaster.HandlerMessage(ex.Message);
            }
            return cod;
        }


        /// <summary>
        /// Deletes the record whose key sits in the txt{tabela}COD box. A missing box, or a key of
        /// 0 or less, deletes nothing, and the success message is still shown. Text that is not an
        /// integer makes int.Parse throw, and that error is shown instead.
        /// </summary>
        protected void ExcluirRegistro(ref UpdatePanel pnlContent, string tabela, string connectionString)
        {
            try
            {
                int cod = 0;
                TextBox cod_ = (TextBox)pnlContent.FindControl(string.Format("txt{0}COD", tabela));
                if (cod_ != null)
                {
                    cod = int.Parse(cod_.Text);
                }
                if (cod > 0)
                {
                    campos_dados oCampos = new campos_dados();
                    oCampos.ExcluirDados(connectionString, cod, tabela);

                }

                ComumWeb.HandlerMessager.MessageBox(this.Page, "Registro excluido com sucesso!");
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returns whether WebUtil reported a deletion, and shows the success message only in that
        /// case.
        /// </summary>
        public bool ExcluirRegistroV2(ref UpdatePanel pnlContent, string tabela, string connectionString)
        {
            bool excluiu = false;
            try
            {
                WebUtil web = new WebUtil();
                excluiu = web.ExcluirRegistroV2(ref pnlContent, tabela, connectionString);
                if (excluiu)
                {
                    ComumWeb.HandlerMessager.MessageBox(this.Page, "Registro excluido com sucesso!");
                }   
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }

            return excluiu;
        }

        /// <summary>
        /// Blanks every field of tabela on the screen, using the same field list and control names
        /// as SalvaValores.
        /// </summary>
        protected void LimpaCamposTela(ref UpdatePanel pnlContent, string tabela, String connectionString)
        {
            try
            {
                campos_dados oCampos = new campos_dados();
                List<campos_dados> lstCampos = oCampos.Get_Campos(tabela, connectionString);
                if (pnlContent != null)
                {
                    foreach (campos_dados cp in lstCampos)
                    {
                        switch (cp.TIPO_CAMPO)
                        {
                            case (int)TpCampos.lb:
                                Label lb = (Label)pnlContent.FindControl(String.Format("lb{0}{1}", tabela, cp.NOME_CAMPO));
                                if (lb == null)
                                    continue;
                                lb.Text = string.Empty;
                                break;
                            case (int)TpCampos.txt:
                                TextBox txt = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (txt == null)
                                    continue;
                                txt.Text = string.Empty;
                                break;
                            case (int)TpCampos.rico:
                                TextBox rico = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (rico == null)
                                    continue;
                                rico.Text = string.Empty;
                                break;
                            case (int)TpCampos.num:
                                TextBox num = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (num == null)
                                    continue;
                                num.Text = string.Empty;
                                break;
                            case (int)TpCampos.ddl:
                                DropDownList ddl = (DropDownList)pnlContent.FindControl(String.Format("ddl{0}{1}", tabela, cp.NOME_CAMPO));
                                if (ddl == null)
                                    continue;
                                // Selects the item whose value is the empty string.
                                ddl.SelectedValue = "";
                                break;
                            case (int)TpCampos.chk:
                                CheckBox chk = (CheckBox)pnlContent.FindControl(String.Format("chk{0}{1}", tabela, cp.NOME_CAMPO));
                                if (chk == null)
                                    continue;
                                chk.Checked = false;
                                break;
                            case (int)TpCampos.rblhor:
                                RadioButtonList rblhor = (RadioButtonList)pnlContent.FindControl(String.Format("rbl{0}{1}", tabela, cp.NOME_CAMPO));
                                if (rblhor == null)
                                    continue;
                                rblhor.ClearSelection();
                                break;
                            case (int)TpCampos.rblvert:
                                RadioButtonList rblvert = (RadioButtonList)pnlContent.FindControl(String.Format("rbl{0}{1}", tabela, cp.NOME_CAMPO));
                                if (rblvert == null)
                                    continue;
                                rblvert.ClearSelection();
                                break;
                            case (int)TpCampos.cbtxtup:
                                TextBox cbtxtup = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (cbtxtup == null)
                                    continue;
                                cbtxtup.Text = string.Empty;
                                break;
                            case (int)TpCampos.cbtxtdn:
                                TextBox cbtxtdn = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (cbtxtdn == null)
                                    continue;
                                // The lower date box is reset to today's date as day/month/year,
                                // while the upper one (cbtxtup) is left empty.
                                cbtxtdn.Text = DateTime.Now.ToString("dd/MM/yyyy");
                                break;
                            case (int)TpCampos.valor:
                                TextBox valor = (TextBox)pnlContent.FindControl(String.Format("txt{0}{1}", tabela, cp.NOME_CAMPO));
                                if (valor == null)
                                    continue;
                                valor.Text = string.Empty;
                                break;
                            case (int)TpCampos.senha: break;
                            case (int)TpCampos.rich:
                                Editor texto = (Editor)pnlContent.FindControl(String.Format("html{0}{1}", tabela, cp.NOME_CAMPO));
                                if (texto != null)
                                    texto.Content = String.Empty;
                                break;

                        }
                    }
                }
                pnlContent.Update();
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// Clears the screen through WebUtil, passing the current user's COD, or 0 when no user is
        /// loaded.
        /// </summary>
        public void LimpaCamposTelaV2(ref UpdatePanel pnlContent, string tabela, String connectionString) 
        {
            try
            {
                WebUtil web = new WebUtil();
                if (USUARIOINFO != null)
                {
                    web.LimpaCamposTelaV2(ref pnlContent, tabela, connectionString, USUARIOINFO.COD);
                }
                else
                {
                    web.LimpaCamposTelaV2(ref pnlContent, tabela, connectionString, 0);
                }
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returns the SQL text WebUtil builds for the grid, or an empty string when that throws.
        /// </summary>
        public String MontaSelectGrid(int cod, Classes.tipo_cadastro tpCadastro, String connectionString, String TabelaMestre = "", String TabelaDetalhe = "", bool Exportacao = false)
        {
            String SQL = String.Empty;
            try
            {
                WebUtil web = new WebUtil();
                SQL = web.MontaSelectGrid(cod, tpCadastro, connectionString, TabelaMestre, TabelaDetalhe, Exportacao);
              }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
            return SQL;
        }

        /// <summary>
        /// Returns the search SQL that WebUtil builds from the panel's fields, or "" on error.
        /// </summary>
        public String MontaPesquisa(ref UpdatePanel pnlContent, string tabela, String connectionString)
        {
            String sqlPesquisa = "";
            try
            {
                WebUtil web = new WebUtil();
                sqlPesquisa = web.MontaPesquisa(ref pnlContent, tabela, connectionString);        
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
            return sqlPesquisa;
        }

        /// <summary>
        /// Adds a tab to tbGrid holding a Grid user control for the related table tbRel, with an
        /// insert button under it. Every ID is derived from tbRel: for tbRel "ITEM" the controls
        /// are gvDetalheITEM, tbPnlGridITEM, pnlNovoITEM and btnNovoITEM, and SetaPermissoes finds
        /// the button by that last name. Because the controls are built in code, ASP.NET raises the
        /// button's Click only if the same controls are created again, with the same IDs, on the
        /// postback.
        /// </summary>
        protected void MontaGrid(ref AjaxControlToolkit.TabContainer tbGrid, string ficha, string tbRel, string Select, string connectionString)
        {
            try
            {
                Gestor.User_Controls.Grid grid = (Gestor.User_Controls.Grid)this.LoadControl("~/User_Controls/Grid.ascx");
                // The grid gets its table and connection through properties rather than through
                // markup.
                grid.ID = string.Format("gvDetalhe{0}", tbRel);
                grid.CONNECTIONSTRING = connectionString;
                grid.NOMETABELA = tbRel;
                
                AjaxControlToolkit.TabPanel tabDetalhe = new AjaxControlToolkit.TabPanel();
                tabDetalhe.ID = string.Format("tbPnlGrid{0}", tbRel);
                tabDetalhe.HeaderText = ficha;
                tabDetalhe.Controls.Add(grid);

                Panel pnlNovo = new Panel();
                pnlNovo.ID = string.Format("pnlNovo{0}", tbRel);
                pnlNovo.CssClass = "pnlBtnNovo";

                Button btnNovo = new Button();
                btnNovo.ID = string.Format("btnNovo{0}", tbRel);
                // The insert button starts disabled; SetaPermissoes enables it on a new-item
                // action when the user may insert.
                btnNovo.Enabled = false;
                btnNovo.Text = "Inserir Item";
                btnNovo.CssClass = "btn btn-primary";
                // Clicks on the button go to btnNovoItem_Click on this page.
                btnNovo.Click += new EventHandler(this.btnNovoItem_Click);
                // Clicking first validates the salvarMestre validation group.
                btnNovo.ValidationGroup = "salvarMestre";

                pnlNovo.Controls.Add(btnNovo);
                tabDetalhe.Controls.Add(pnlNovo);
                tbGrid.Controls.Add(tabDetalhe);
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }

        public void FiltraDrop(ControlCollection Controls, string nomeCampo, string tabela, string filtro, bool filtraLockup, string connectionString, params object[] parametros)
        {
            try
            {
                WebUtil web = new WebUtil();
                // Each value in parametros (name, value pairs) goes as a parameter of the filter,
                // also where the filter put its name between quotes.
                for (int i = 0; i < parametros.Length; i += 2)
                    filtro = filtro.Replace("'" + parametros[i] + "'", (string)parametros[i]);
                // The token is searched for case-sensitively, but once it is found the whole
                // filter is upper-cased before USUARIOINFO is replaced with the user's COD. With
                // COD 7, "cod_user = USUARIOINFO" becomes "COD_USER = 7", and any quoted text in
                // the filter is upper-cased too.
                if(USUARIOINFO != null && filtro.Contains("USUARIOINFO")){
                    filtro = filtro.ToUpper().Replace("USUARIOINFO", USUARIOINFO.COD.ToString());
                }
                web.FiltraDrop(Controls, nomeCampo, tabela, filtro, filtraLockup, connectionString, parametros);
  
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }


        /// <summary>
        /// Shows or enables buttons on the master form, or on each detail panel, according to acao
        /// and the screen's permission flags. A user named ADMIN, in any case, skips the flags and
        /// gets fixed settings. No exception is caught here, and USUARIOINFO must be set.
        /// </summary>
        public void SetaPermissoes(ref UpdatePanel pnlContent, tipo_cadastro tpCadastro,
            tipo_acao acao = tipo_acao.Visualizar, string ficha = "")
        {
            if (tpCadastro == tipo_cadastro.Mestre)
            {
                // A new Button is passed as the fallback; if the search throws, that fresh
                // instance comes back, and changes made to it do not reach the page.
                Button btnSalvar = (Button)FindCtr(pnlContent.Controls, "btnSalvarMestre", new Button(), false);
                Button btnNovo = (Button)FindCtr(pnlContent.Controls, "btnNovoMestre", new Button(), false);
                Button btnExcluir = (Button)FindCtr(pnlContent.Controls, "btnExcluirMestre", new Button(), false);
                Panel pnlExcluir = (Panel)FindCtr(pnlContent.Controls, "pnlExcluir", new Panel(), false);
                if (!USUARIOINFO.USUARIO.ToUpper().Equals("ADMIN"))
                {
                    // Non-admin user with a new master record: save and new follow the insert
                    // permission, and delete is disabled.
                    if (acao == tipo_acao.NovoMestre)
                    {
                        btnSalvar.Visible = Tela.PERMITE_INCLUIR;
                        btnNovo.Visible = Tela.PERMITE_INCLUIR;
                        btnExcluir.Enabled = false;
                    }
                    else
                        if (acao == tipo_acao.EditarMestre)
                        {
                            // Editing: save follows the alter permission and delete is enabled
                            // only with the delete permission; the new button is left as it is.
                            btnSalvar.Visible = Tela.PERMITE_ALTERAR;
                            btnExcluir.Enabled = Tela.PERMITE_EXCLUIR;
                        }
                        else
                        {
                            // Any other action sets only visibility, from the insert and delete
                            // permissions.
                            btnSalvar.Visible = Tela.PERMITE_INCLUIR;
                            btnNovo.Visible = Tela.PERMITE_INCLUIR;
                            btnExcluir.Visible = Tela.PERMITE_EXCLUIR;
                            pnlExcluir.Visible = Tela.PERMITE_EXCLUIR;
                        }
                }
                else
                {
                    // Admin: delete is disabled for a new record and enabled when editing. Any
                    // other action shows every master button but leaves delete disabled.
                    if (acao == tipo_acao.NovoMestre)
                        btnExcluir.Enabled = false;
                    else
                    if (acao == tipo_acao.EditarMestre)
                        btnExcluir.Enabled = true;
                    else {
                        btnSalvar.Visible = true;
                        btnNovo.Visible = true;
                        btnExcluir.Visible = true;
                        pnlExcluir.Visible = true;
                        btnExcluir.Enabled = false;
                    }
                }
            }
            if (tpCadastro == tipo_cadastro.Detalhe)
            {
                // Each related table listed for the master screen may have a detail user control
                // named ucDetalhe followed by the table name.
                foreach (ficha_tab_tabelas fm in TELA.FICHASTABELASMESTRE)
                {
                    string ucCtr = string.Format("ucDetalhe{0}", fm.NOME_TB_RELACAO);
                    User_Controls.Detalhes detalhe = (User_Controls.Detalhes)FindCtr(pnlContent.Controls, ucCtr, new User_Controls.Detalhes(), false);

                    if (detalhe.ID != null) // se for diferente de null é uma grid de inserção, sem registro ainda
                    {

                        Button btnExcluirDetalhe = (Button)FindCtr(detalhe.Controls, "btnExcluirDetalhe", new Button(), false);
                        Button btnSalvarDetalhe = (Button)FindCtr(detalhe.Controls, "btnSalvarDetalhe", new Button(), false);
                        Panel pnlExcluirDetalhe = (Panel)FindCtr(detalhe.Controls, "pnlExcluirDetalhe", new Panel(), false);

                        // The insert button sits in pnlContent rather than in the detail control,
                        // under the ID that MontaGrid gives it.
                        Button btnNovo = (Button)FindCtr(pnlContent.Controls, String.Format("btnNovo{0}", fm.NOME_TB_RELACAO), new Button(), false);

                        if (!USUARIOINFO.USUARIO.ToUpper().Equals("ADMIN"))
                        {
                            // Non-admin user with a new detail item: the insert button is enabled
                            // only if inserting is allowed.
                            if (acao == tipo_acao.Novo)
                            {
                                btnNovo.Enabled = Tela.PERMITE_INCLUIR;
                            }
                            else
                                if (acao == tipo_acao.Editar && fm.NOME_TB_RELACAO == ficha) // se for igual é o registro do detalhe selecionado
                                {
                                    // Edit and delete touch only the detail whose table equals
                                    // ficha; for every other table these actions change nothing.
                                    btnSalvarDetalhe.Visible = Tela.PERMITE_INCLUIR;
                                    btnExcluirDetalhe.Enabled = false;
                                }
                                else if (acao == tipo_acao.Excluir && fm.NOME_TB_RELACAO == ficha) // se for igual é o registro do detalhe selecionado
                                {
                                    // Deleting on the selected detail shows and enables save by
                                    // the alter permission, and delete by the delete permission.
                                    btnSalvarDetalhe.Visible = Tela.PERMITE_ALTERAR;
                                    btnSalvarDetalhe.Enabled = Tela.PERMITE_ALTERAR;
                                    btnExcluirDetalhe.Visible = Tela.PERMITE_EXCLUIR;
                                    btnExcluirDetalhe.Enabled = Tela.PERMITE_EXCLUIR;
                                }

                                else if (acao == tipo_acao.Visualizar)
                                {
                                    // Viewing disables the insert button for every detail table.
                                    btnNovo.Enabled = false;
                                }
                        }
                        else
                        {
                            // Admin user: the same branches with fixed values, and the detail save
                            // button is never touched.
                            if (acao == tipo_acao.Novo)
                            {
                                btnNovo.Enabled = true;
                            }
                            else
                                if (acao == tipo_acao.Editar && fm.NOME_TB_RELACAO == ficha) // se for igual é o registro do detalhe selecionado
                                {
                                    btnExcluirDetalhe.Enabled = false;
                                }
                                else if (acao == tipo_acao.Excluir && fm.NOME_TB_RELACAO == ficha) // se for igual é o registro do detalhe selecionado
                                {
                                    btnExcluirDetalhe.Enabled = true;
                                }

                                else if (acao == tipo_acao.Visualizar)
                                {
                                    btnNovo.Enabled = false;
                                }
                        }
                    }
                }
            }

            // Runs for both registration types, so the panel refreshes even when tpCadastro
            // matches neither branch.
            pnlContent.Update();
        }
 

        public void HandlerMessage(String message)
        {
            ComumWeb.HandlerMessager.MessageBox(this.Page, message);
        }

        /// <summary>
        /// Looks up the control named obj through WebUtil. If the search throws, the error is shown
        /// and Objret comes back unchanged, which is why callers pass a fresh instance of the
        /// expected type: it keeps their cast valid.
        /// </summary>
        public object FindCtr(ControlCollection controls, string obj, object Objret, bool achou = false)
        {
            try
            {
                WebUtil web = new WebUtil();
                Objret = web.FindCtr(controls, obj, Objret, achou);            
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }

            return Objret;
        }
        /// <summary>
        /// Returns str as rewritten by WebUtil, or the original str if that throws.
        /// </summary>
        public string TrocaCaracter(string str)
        {
            try
            {
                WebUtil web = new WebUtil();
                str = web.TrocaCaracter(str);
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
            return str;
        }


        /// <summary>
        /// Reads a field's value through WebUtil, and returns "" if that throws.
        /// </summary>
        public string GetValueCampo(ControlCollection Controls, string Campo)
        {
            string valor = "";
            try
            {
                WebUtil web = new WebUtil();
                valor = web.GetValueCampo(Controls, Campo);

            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }

            return valor;
        }

        /// <summary>
        /// Unlike the other wrappers here, this method has no try/catch, so WebUtil's exceptions
        /// reach the caller.
        /// </summary>
        protected void SetValueCampo(ControlCollection Controls, string Campo, string Value)
        {

            WebUtil web = new WebUtil();
            web.SetValueCampo(Controls, Campo, Value);      
        }

        /// <summary>
        /// Builds a BoletoNet bank slip from Dados and returns the BoletoBancario control ready to
        /// render. If building or Boleto.Valida throws, the error is shown and null is returned, so
        /// callers must check for null. The carne argument sets the booklet format.
        /// </summary>
        public BoletoBancario GeraBoleto(DadosBoleto Dados, bool carne = false) {

            BoletoBancario boletoBancario = new BoletoBancario();
            try
            {
                // The ID comes from NOSSO_NUM, so slips on one page need different numbers to get
                // distinct IDs.
                boletoBancario.ID = string.Format("boletoBancario{0}", Dados.NOSSO_NUM);
                // The bank code is narrowed to short, the type BoletoNet takes.
                boletoBancario.CodigoBanco = (short)Dados.COD_BANCO;
                Cedente cedente = new Cedente(Dados.CNPJ_CEDENTE, Dados.NOME_CEDENTE, Dados.AGENCIA, Dados.CONTA, Dados.DV);
                cedente.Codigo = Dados.CONTA;
                cedente.DigitoCedente = 5;
                Boleto boleto = new Boleto(Dados.VENCIMENTO, Dados.VALOR, Dados.CARTEIRA, Dados.NOSSO_NUM, cedente);
                boleto.NossoNumero = Dados.NOSSO_NUM;
                boleto.Sacado = new Sacado(Dados.SACADO.CPF, Dados.SACADO.NOME);
                boleto.Sacado.Endereco.End = Dados.SACADO.ENDERECO;
                boleto.Sacado.Endereco.Bairro = Dados.SACADO.BAIRRO;
                boleto.Sacado.Endereco.Cidade = Dados.SACADO.CIDADE;
                boleto.Sacado.Endereco.CEP = Dados.SACADO.CEP;
                boleto.Sacado.Endereco.UF = Dados.SACADO.UF;
                boleto.Sacado.Endereco.Complemento = Dados.SACADO.COMPLEMENTO;
                foreach (InstrucaoBoleto ib in Dados.INSTRUCOES)
                {
                    Instrucao_Caixa instrucao;
                    int instrucao_id;
                    // The instruction id is the text before the first hyphen: "12 - texto" gives
                    // 12, since int.TryParse accepts the surrounding spaces. Text that does not
                    // parse leaves the id at 0, and the instruction is still added.
                    int.TryParse(ib.INSTRUCAO.Split('-')[0], out instrucao_id);
                    // With VALOR_DIA set, the value is cast to int, dropping any fraction (2.9
                    // becomes 2), and goes to the int overload; otherwise it goes unchanged to the
                    // other overload.
                    if (ib.VALOR_DIA)
                    {
                        instrucao = new Instrucao_Caixa(instrucao_id, (int)ib.VALOR);
                    }
                    else
                    {
                        instrucao = new Instrucao_Caixa(instrucao_id, ib.VALOR);
                    }
                    boleto.Instrucoes.Add(instrucao);
                }

                // One extra instruction without a code carries the free text OBSERVACAO and is
                // added after all the coded ones.
                Instrucao_Caixa inst_4 = new Instrucao_Caixa();
                inst_4.Descricao = Dados.OBSERVACAO;
                boleto.Instrucoes.Add(inst_4);

                // Only the first character of ESPECIE selects the document kind; an empty ESPECIE
                // makes Substring throw, and the method then returns null.
                boleto.EspecieDocumento = new EspecieDocumento_Caixa(Dados.ESPECIE.Substring(0, 1));
                // The title number is left-padded with zeros to eleven characters, so "123"
                // becomes "00000000123"; longer numbers are kept as they are.
                boleto.NumeroDocumento = Dados.NUM_TITULO.PadLeft(11, '0');
                boleto.DataProcessamento = DateTime.Now;
                boleto.DataDocumento = DateTime.Now;


                boletoBancario.Boleto = boleto;
                // Validation runs once the slip is attached and before the display options are
                // set; if it throws, the catch returns null.
                boletoBancario.Boleto.Valida();
                boletoBancario.MostrarComprovanteEntrega = false;
                boletoBancario.MostrarContraApresentacaoNaDataVencimento = false;
                boletoBancario.OcultarReciboSacado = true;
                boletoBancario.OcultarInstrucoes = true;
                boletoBancario.GerarArquivoRemessa = true;
                boletoBancario.FormatoCarne = carne;
            }
            catch (Exception ex)
            {
                boletoBancario = null;
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }

            return boletoBancario;
        }


        /// <summary>
        /// These empty virtual handlers let derived pages react to selection changes; by default
        /// they do nothing.
        /// </summary>
        protected virtual void ddl_SelectedIndexChanged(object sender, EventArgs e) { }
        protected virtual void gvDadosDetalhes_SelectedIndexChanged(object sender, EventArgs e) { }       

    }
}
