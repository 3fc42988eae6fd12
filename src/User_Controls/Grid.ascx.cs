/*
 * Grid of the detail records of one table under the current master record, hosted on a
 * CadastroMestreDetalheA page. CarregaGrid builds the select for a master code and stores it in
 * ViewState under SelectDetalhe<TABELA>, and Page_Load restores it on each postback so the data
 * source keeps the same query. Choosing a row loads that record into the matching Detalhes pop-up,
 * fills foreign keys, runs edit services and re-filters dependent combo boxes before showing it.
 * The delete button removes every checked row. FindCtr is always given a fresh fallback object,
 * and a null ID on the result is how this code tells that nothing was found.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Gestor.User_Controls
{
    public partial class Grid : System.Web.UI.UserControl
    {
        private string nomeTabela;
        /// <summary>
        /// Must be set by the host on each request, since it is a plain field that Page_Load and
        /// every handler use.
        /// </summary>
        private string connectionString;

        public string CONNECTIONSTRING
        {
            get { return connectionString; }
            set { connectionString = value; }
        }
        
        public string NOMETABELA
        {
            get { return nomeTabela; }
            set { nomeTabela = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {     
                
                string sldDetalhe = String.Format("SelectDetalhe{0}", NOMETABELA);
                string strSelectDetalhe = "";
                // The stored text is copied back unchanged, or as an empty string when nothing was
                // stored yet, so the key always exists after the first load.
                if (ViewState[sldDetalhe] != null)
                    strSelectDetalhe = ViewState[sldDetalhe].ToString();

                ViewState[sldDetalhe] = strSelectDetalhe;
                // With an empty select nothing is set here, and dsDetalhe_Selecting keeps the grid
                // empty.
                if (!String.IsNullOrEmpty(strSelectDetalhe))
                {
                    dsDetalhe.ConnectionString = CONNECTIONSTRING;
                    dsDetalhe.SelectCommand    = strSelectDetalhe;
                }
            }
            catch (Exception ex)
            {
                BaseMaster objBase = new BaseMaster()
                {
                    Page = this.Page
                };
                objBase.HandlerMessage(ex.Message);
            }
        }

        protected void gvDetalhe_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any failure, including a page that is not CadastroMestreDetalheA, ends in
            // HandlerMessage, and the form is not shown.
            try
            {
                CadastroMestreDetalheA telaPai = (CadastroMestreDetalheA)this.Page;
                if (telaPai != null)
                {

                    // COD comes from the grid's data keys, so the grid must list COD among them.
                    int codDetalhe = Convert.ToInt32(gvDetalhe.DataKeys[gvDetalhe.SelectedIndex].Values["COD"]);
                    String uc = String.Format("ucDetalhe{0}", NOMETABELA);

                    // The Detalhes control is found by the id ucDetalhe followed by this grid's
                    // table name, for example ucDetalheITENS for ITENS.
                    Detalhes detalhes = (Detalhes)telaPai.FindCtr(telaPai.Controls, uc,
                                                                new Detalhes());
                    // Without the Detalhes control's pnlContentDetalhe panel, nothing is loaded or
                    // shown.
                    UpdatePanel updt = (UpdatePanel)telaPai.FindCtr(detalhes.Controls, "pnlContentDetalhe",
                                                                new UpdatePanel());
                    if (updt.ID != null)
                    {

                        //PREENCHE CHAVE ESTRANGEIRA SE HOUVER
                        Classes.relacionamento Rl = new Classes.relacionamento().Get_ChaveEstrangeira(detalhes.NOMETABELA, telaPai.TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
                        // A null result means the detail table has no link to the master table,
                        // and no combo is locked.
                        if (Rl != null)
                        {
                            DropDownList ddlPai = (DropDownList)telaPai.FindCtr(detalhes.Controls,
                                                             string.Format("ddl{0}{1}", detalhes.NOMETABELA, Rl.COLUNA), new DropDownList());

                            if (ddlPai.ID != null)
                            {
                                // The combo is set to the selected row's code when that value is
                                // among its items, otherwise to an empty value, and then locked.
                                ddlPai.SelectedValue = (ddlPai.Items.FindByValue(codDetalhe.ToString()) != null ? codDetalhe.ToString() : "");
                                ddlPai.Enabled = false;
                            }
                        }

                        telaPai.SetaValoresV2(ref updt, codDetalhe, detalhes.NOMETABELA, CONNECTIONSTRING);

                        //PREENCHE DEMAIS CAMPOS
                        telaPai.SetaValoresV2(ref updt, codDetalhe, detalhes.NOMETABELA,CONNECTIONSTRING);
                        // The table record is looked up by name to get the numeric COD that keys
                        // its web services.
                        Classes.tabela tabela = new Classes.tabela().Get_tabelaByName(NOMETABELA, CONNECTIONSTRING);
                        //PREENCHE CAMPOS COM WS EDITAR REGISTRO
                        List<Classes.WsTela> lstWsTela = new Classes.WsTela().GetServicosTabela(connectionString, tabela.COD.ToString());
                        Base objBase = new Base();
                        foreach (Classes.WsTela objWsTela in lstWsTela)
                        {
                            if (objWsTela.EXEC_EDITAR_REGISTRO)
                            {
                                objBase.ExecutaProcessoWs("", objWsTela, Page.Controls, "pnlContentDetalhe"); 
                            }
                        }

                        //FILTRA COMBOS DE ACORDO COM CAMPO PAI (DETALHE) SE FOR SELECT!
                        if (detalhes.FICHASDETALHES != null)
                        {
                            foreach (Classes.ficha_tab_campos ficha_tab_campo in detalhes.FICHASDETALHES)
                            {
                                foreach (Classes.campo_tela campo_tela in ficha_tab_campo.CAMPOS)
                                {
                                    // Only combo-list fields can carry a FILTRO attribute that
                                    // depends on other fields.
                                    if (campo_tela.TIPO_CAMPO == (int)Classes.tipo_campo.ListaCombo)
                                    {
                                        DropDownList ddlDetalhe = (DropDownList)telaPai.FindCtr(detalhes.Controls,
                                                                         string.Format("ddl{0}{1}", detalhes.NOMETABELA, campo_tela.NOME_CAMPO), new DropDownList());
                                        if (ddlDetalhe.ID != null)
                                        {
                                            ////FILTRA DROP
                                            string filtro = ddlDetalhe.Attributes["FILTRO"];
                                            if (!String.IsNullOrEmpty(filtro))
                                            {
                                                if (filtro.Contains("$"))
                                                {
                                                    // The filter is read as space-separated tokens, and
                                                    // every occurrence of the third token is replaced by
                                                    // the quoted row code. For example, FILTRO CIDADE =
                                                    // $CIDADE with code 42 becomes CIDADE = '42'.
                                                    string cmp = filtro.Split(' ')[0];
                                                    DropDownList ddlPaiFiltro = (DropDownList)telaPai.FindCtr(detalhes.Controls,
                                                                                     string.Format("ddl{0}{1}", detalhes.NOMETABELA, cmp), new DropDownList());
                                                    ////SE FILTRO TIVER DROP PAI PREENCHE DROPI COM VALOR SELECIONADO, SENAO LIMPA DROP DEPENDENTE
                                                    string vlFiltroPai = "'";
                                                    vlFiltroPai = vlFiltroPai + codDetalhe.ToString();
                                                    vlFiltroPai = vlFiltroPai + "'";
                                                    filtro = filtro.Replace(filtro.Split(' ')[2], vlFiltroPai);
                                                }

                                                if (filtro.Contains("@"))
                                                {
                                                    // PARAMETRO_FILTRO lists name=control pairs
                                                    // separated by commas, for example @A=txtNome. Each
                                                    // name in the filter is replaced by that control's
                                                    // current value.
                                                    foreach (string aux in ddlDetalhe.Attributes["PARAMETRO_FILTRO"].Split(',').ToList())
                                                    {
                                                        string parametroDnamico = aux.Split('=')[0].Trim();
                                                        string campoArg = aux.Split('=')[1].Trim();
                                                        object cmpDinam = telaPai.FindCtr(detalhes.Controls, campoArg, new object());

                                                        // The fallback here is a plain object, so a type
                                                        // name of Object means the control is missing, and
                                                        // the whole selection is aborted with an error.
                                                        if (cmpDinam.GetType().Name.Equals("Object"))
                                                            throw new Exception(string.Format("Objeto {0} não encontrado na Tela", campoArg));
                                                        string valor = "";
                                                        switch (cmpDinam.GetType().Name)
                                                        {
                                                            case "CheckBox":
                                                                // Check boxes give their Checked state as True or
                                                                // False. Every other control is read through a Text
                                                                // property found by reflection.
                                                                valor = cmpDinam.GetType().GetProperty("Checked").GetValue(cmpDinam, null).ToString();
                                                                break;
                                                            default:
                                                                valor = cmpDinam.GetType().GetProperty("Text").GetValue(cmpDinam, null).ToString();
                                                                break;
                                                        }
                                                        // An empty value replaces the whole filter with
                                                        // COD=0 and stops the loop. Otherwise single quotes
                                                        // in the value are doubled, so a'b enters the filter
                                                        // as a''b.
                                                        if (String.IsNullOrEmpty(valor))
                                                        {
                                                            filtro = "COD=0";
                                                            break;
                                                        }
                                                        else
                                                            filtro = filtro.Replace(parametroDnamico, valor.Replace("'", "''"));
                                                    }
                                                }
                                                // FiltraDrop receives the filter after all
                                                // substitutions, or COD=0 when a parameter was
                                                // empty.
                                                telaPai.FiltraDrop(detalhes.Controls, campo_tela.NOME_CAMPO, detalhes.NOMETABELA, filtro, true, CONNECTIONSTRING);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The item forms (ucDetalhe<TABELA>) are looked for in the page's details panel.
                        UpdatePanel upDetalhes = (UpdatePanel)telaPai.FindCtr(telaPai.Controls, "upDetalhes", new UpdatePanel());
                        // Permissions are applied to the whole upDetalhes panel in consult mode
                        // before the form is shown.
                        telaPai.SetaPermissoes(ref upDetalhes, Classes.tipo_cadastro.detalhe, Classes.tipo_acao.consulta, NOMETABELA);
                        telaPai.SetaValoresV2(ref updt, codDetalhe, detalhes.NOMETABELA, CONNECTIONSTRING);
                        // Show resets the tab strip and pushes the panel update, so it comes last,
                        // after all values are set.
                        detalhes.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                BaseMaster objBase = new BaseMaster()
                {
                    Page = this.Page
                };
                objBase.HandlerMessage(ex.Message);
            }
        }

        protected void imbDelete_Click(object sender, ImageClickEventArgs e)
        {
            // Created outside the try so the catch and both result messages use the same page.
            BaseMaster objBase = new BaseMaster()
            {
                Page = this.Page
            };
            try
            {
                CadastroMestreDetalheA telaPai = (CadastroMestreDetalheA)this.Page;
                if (telaPai != null)
                {
                    int cont = 0;
                    string regAux= string.Empty;
                    if (gvDetalhe.ID != null)
                    {
                        foreach (GridViewRow item in this.gvDetalhe.Rows)
                        {

                            // Every checked row is deleted on its own, and a failing row does not
                            // stop the others.
                            if (((CheckBox)item.FindControl("chkExcluir")).Checked)
                            {
                                try
                                {
                                    int cod = Convert.ToInt32(gvDetalhe.DataKeys[item.RowIndex].Values["COD"]);
                                    new Classes.campos_dados().ExcluirDados(CONNECTIONSTRING, cod, NOMETABELA);
                                    cont++;
                                }
                                catch(Exception er)
                                {
                                    // Full exception texts are collected and shown together after
                                    // the loop.
                                    regAux += er.ToString();
                                }
                            }
                        }
                    }

                    // A single failure shows the warning in place of the success message, and then
                    // the page is not reloaded even if other rows were deleted.
                    if (!regAux.Equals(string.Empty))
                    {
                        objBase.HandlerMessage(String.Format("Atenção! Não foi possível excluir os seguintes registros. Existem informações relacionadas.<br />{0}", regAux));
                    }
                    else if (cont > 0)
                    {
                        objBase.HandlerMessage("Registros excluídos com sucesso!");
                        telaPai.SelectRegistro(0, false);
                    }
                    // Post-delete services run whenever at least one row was deleted, even after a
                    // partial failure. For example, three checked rows with one failing give cont
                    // 2, a warning, no reload, and the services still run.
                    if (cont > 0)
                    {
                        //EXEC POS EXCLUIR REGISTRO WS
                        Classes.tabela tabela = new Classes.tabela().Get_tabelaByName(NOMETABELA, CONNECTIONSTRING);
                        List<Classes.WsTela> lstWsTela = new Classes.WsTela().GetServicosTabela(connectionString, tabela.COD.ToString());
                        Base objBase2 = new Base();
                        foreach (Classes.WsTela objWsTela in lstWsTela)
                        {
                            if (objWsTela.EXEC_EXCLUIR_REGISTRO)
                            {
                                objBase2.ExecutaProcessoWs("", objWsTela, Page.Controls, "pnlContentDetalhe");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                objBase.HandlerMessage(ex.Message);
            }
        }
        
        // Sem select (nenhum mestre escolhido) a grade fica vazia, como no .NET; o Mono executaria o comando vazio.
        protected void dsDetalhe_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
        {
            e.Cancel = string.IsNullOrEmpty(e.Command.CommandText);
        }

        public void CarregaGrid(int cod)
        {
            try
            {
                CadastroMestreDetalheA telaPai = (CadastroMestreDetalheA)this.Page;
                if (telaPai != null)
                {
                    String strSelect = string.Empty;
                    string  sldDetalhe = String.Format("SelectDetalhe{0}", NOMETABELA);
                    // A master code of zero stores an empty select, so the grid binds empty now
                    // and on later postbacks.
                    if (cod == 0)
                    {
                        strSelect = "";
                    }
                    else
                    {
                        strSelect = telaPai.MontaSelectGrid(cod, Classes.tipo_cadastro.detalhe, CONNECTIONSTRING, telaPai.TELA.NOME_TB_MESTRE, NOMETABELA);
                    }
                    // Stored before binding so Page_Load can restore the same query on the next
                    // postback.
                    ViewState[sldDetalhe] = strSelect;
                    dsDetalhe.SelectCommand = strSelect;
                    dsDetalhe.ConnectionString = CONNECTIONSTRING;
                    gvDetalhe.DataBind();
                    // Index 0 marks the first row as selected but does not raise
                    // SelectedIndexChanged, so no record is opened.
                    gvDetalhe.SelectedIndex = 0;
                    // Updating the page's UpresuldadoDetalhes panel sends the rebound grid in a
                    // partial postback.
                    UpdatePanel up = (UpdatePanel)telaPai.FindCtr(telaPai.Controls, "UpresuldadoDetalhes", new UpdatePanel());
                    up.Update();
                }
            }
            catch (Exception ex)
            {
                BaseMaster objBase = new BaseMaster()
                {
                    Page = this.Page
                };
                objBase.HandlerMessage(ex.Message);
            }
        }
    }
}
