/*
 * Shows a lookup popup that lists rows from one of two sources and lets the user search, sort,
 * page and pick one. The first source is a database table, read through the SqlDataSource
 * dsLockup, whose SELECT is built once per table and kept in ViewState. The second is an XML node
 * list turned into a DataTable. Page_Load restores the kept SELECT, WHERE and parameters on
 * postback, and loads the grid on the first request. Grid events and Pesquisar pick the table path
 * when NOMETABELA is set and the list path when CAMPOS_LISTA is set. lnkSelect_Click writes the
 * chosen key into a dropdown on the host page, refreshes dependent dropdowns and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data;
using ComumWeb;
using Gestor.Classes;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.Web.UI;

namespace Gestor.User_Controls
{
    public partial class Lockup : System.Web.UI.UserControl
    {
        private string nomeTabela;

        /// <summary>
        /// Table listed through dsLockup. It is also part of the ViewState key of the cached
        /// SELECT, so the host must set it on every request for postbacks to find that SELECT.
        /// </summary>
        public string NOMETABELA
        {
            get { return nomeTabela; }
            set { nomeTabela = value; }
        }

        private string connectionString;

        /// <summary>
        /// Used to build the SELECT, as the data source's connection, and for the relationship and
        /// dropdown queries run on selection.
        /// </summary>
        public string CONNECTIONSTRING
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        private string filtroDados;

        /// <summary>
        /// Condition placed after WHERE for the table path. It is applied only when it has no '$'
        /// and either has no '@' or PARAMETROSDADOS is non-empty; otherwise the WHERE kept from
        /// earlier calls stays.
        /// </summary>
        public string FILTRODADOS
        {
            get { return filtroDados; }
            set { filtroDados = value; }
        }

        private object[] parametrosDados = new object[0];

        /// <summary>Name, value pairs of the @parameters FILTRODADOS names.</summary>
        public object[] PARAMETROSDADOS
        {
            get { return parametrosDados; }
            set { parametrosDados = value; }
        }

        private string campoLockup;

        /// <summary>
        /// ID of the DropDownList on the host page that receives the chosen row; it is searched
        /// across all page controls.
        /// </summary>
        public string CAMPOLOCKUP
        {
            get { return campoLockup; }
            set { campoLockup = value; }
        }

        private string PainelContent;

        /// <summary>
        /// ID of the host UpdatePanel. Dependent dropdowns are searched inside it, and it is
        /// refreshed after a selection.
        /// </summary>
        public string PAINELCONTENT
        {
            get { return PainelContent; }
            set { PainelContent = value; }
        }

        private int tabelaRel;

        /// <summary>
        /// Together with CAMPOREL, picks the relationship that supplies the option text for the
        /// chosen key on the table path.
        /// </summary>
        public int TABELAREL
        {
            get { return tabelaRel; }
            set { tabelaRel = value; }
        }

        private int campoRel;

        public int CAMPOREL
        {
            get { return campoRel; }
            set { campoRel = value; }
        }

        private string nomeCampo;

        /// <summary>
        /// Suffix of the popup's ID: "modalLockup" + NOMECAMPO names the ModalPopupExtender that is
        /// hidden after a selection.
        /// </summary>
        public string NOMECAMPO
        {
            get { return nomeCampo; }
            set { nomeCampo = value; }
        }


        private bool isWs;

        public bool ISWS
        {
            get { return isWs; }
            set { isWs = value; }
        }


        private System.Xml.XmlNodeList xmlDados;

        /// <summary>
        /// Rows for the list path; each node's child elements are read by position into the columns
        /// of CAMPOS_LISTA. It is read only until the built table is stored in ViewState.
        /// </summary>
        public System.Xml.XmlNodeList XMLDADOS
        {
            get { return xmlDados; }
            set { xmlDados = value; }
        }

        private string campos_lista;

        /// <summary>
        /// Comma-separated column names, optionally in parentheses, for the list path. A non-null
        /// value selects that path, and it is kept in ViewState so it survives postbacks.
        /// </summary>
        public string CAMPOS_LISTA
        {
            get { return campos_lista; }
            set { campos_lista = value; }
        }

        private string titulo;

        public string TITULO
        {
            get { return titulo; }
            set { titulo = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {

            try
            {

                lblTituloLockup.Text = !string.IsNullOrEmpty(TITULO) ? TITULO : NOMETABELA;
                //Botão pesquisar diconado quando dar enter no txt
                string clientScript = "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {$('#" + btnPesquisar.ClientID + "').click();return false;}} else {return true}; ";
                // Enter in the search box clicks btnPesquisar on the client and returns false, so
                // the keypress does not also trigger the browser's default submit.
                txtPesquisa.Attributes.Add("onkeypress", clientScript);
                // Restored before the checks below, because they use it to choose between the list
                // and table paths.
                if (this.ViewState["CAMPOS_LISTA"] != null)
                {
                    CAMPOS_LISTA = (string)this.ViewState["CAMPOS_LISTA"];

                }
                // A postback leaves dsLockup without its SelectCommand and parameters, so the kept
                // SELECT plus the kept WHERE and parameters are reapplied before any grid event
                // rebinds.
                if (IsPostBack && this.ViewState[string.Format("SelectLockup{0}", NOMETABELA)] != null)
                {
                    dsLockup.SelectCommand = this.ViewState[string.Format("SelectLockup{0}", NOMETABELA)].ToString() + this.ViewState["WHERE"];
                    ParametrosDados();
                }
                if (!IsPostBack)
                {
                    txtPesquisa.Text = "";
                    if (!string.IsNullOrEmpty(NOMETABELA))
                    {
                        FiltraDados();
                    }
                    else gvLockup.DataSourceID = "";
                    // Both paths can run if both NOMETABELA and CAMPOS_LISTA are set; the list
                    // path binds last and replaces the data source.
                    if (CAMPOS_LISTA != null)
                    {
                        CarregaLista();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any error is only shown to the user as a message, and the page keeps rendering.
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// Binds the grid from the table. MontaSelectGrid is called only the first time for each
        /// table name, and later calls read the SELECT from ViewState. vrBusca becomes dsLockup's
        /// FilterExpression and is saved, so paging and sorting reapply the same search.
        /// </summary>
        public void FiltraDados(string vrBusca = "")
        {
            try
            {
                Base b = new Base();
                string sessao = string.Format("SelectLockup{0}", NOMETABELA);
                string strSelect = string.Empty;
                if (this.ViewState[sessao] == null)
                {
                    strSelect = b.MontaSelectGrid(0, tipo_cadastro.Manuel, CONNECTIONSTRING, NOMETABELA, "", false);
                    this.ViewState[sessao] = strSelect;
                }
                else
                {
                    strSelect = this.ViewState[sessao].ToString();
                }
                // An empty SELECT leaves the grid untouched.
                if (!string.IsNullOrEmpty(strSelect))
                {
                    // Starting from the kept WHERE means later searches keep the parent filter
                    // even on requests where FILTRODADOS is not set.
                    string pOrderWhere = this.ViewState["WHERE"] != null ? this.ViewState["WHERE"].ToString() : "";

                    dsLockup.ConnectionString = CONNECTIONSTRING;
                    //Filtro de dados da tabela pai
                    if (!string.IsNullOrEmpty(FILTRODADOS) && (PARAMETROSDADOS.Length > 0 || !FILTRODADOS.Contains("@")) && !FILTRODADOS.Contains("$"))
                    {
                        // Example: FILTRODADOS "COD_PAI = @pai" with { "@pai", 7 } gives "WHERE
                        // COD_PAI = @pai". The pairs are stored alongside so ParametrosDados can
                        // rebuild them on later postbacks.
                        pOrderWhere = string.Format("WHERE {0}", FILTRODADOS);
                        this.ViewState["PARAMETROS"] = PARAMETROSDADOS;
                    }
                    this.ViewState["WHERE"] = pOrderWhere;
                    // The WHERE text is appended directly, so the built SELECT must end where a
                    // WHERE clause can follow.
                    dsLockup.SelectCommand = strSelect + pOrderWhere;
                    // Parameters have to be in place before DataBind runs the query.
                    ParametrosDados();
                    // An empty string means no filtering of the fetched rows.
                    dsLockup.FilterExpression = vrBusca;
                    this.ViewState["FilterExpression"] = vrBusca;
                    dsLockup.ConnectionString = CONNECTIONSTRING;
                    gvLockup.DataBind();
                    // Refreshes the results panel so a partial postback shows the new rows.
                    upResultadoLockup.Update();
                }

            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }

        /// <summary>The select's parameters: the pairs kept with the filter now in WHERE.</summary>
        void ParametrosDados()
        {
            // The pairs are read from ViewState rather than from PARAMETROSDADOS, so they hold on
            // postbacks where the host did not set them; with no entry, no parameters are added.
            object[] pars = (object[])this.ViewState["PARAMETROS"] ?? new object[0];
            // Clearing first means repeated calls never add duplicate parameters.
            dsLockup.SelectParameters.Clear();
            // Steps by two and ignores a trailing unpaired item. A leading '@' is stripped, so {
            // "@pai", 7 } adds parameter pai with the string value "7".
            for (int i = 0; i + 1 < pars.Length; i += 2)
                dsLockup.SelectParameters.Add(pars[i].ToString().TrimStart('@'), pars[i + 1].ToString());
        }

        /// <summary>
        /// Binds the grid from the XML list. The DataTable is built once and then reused from
        /// ViewState. vrFilter becomes the DataView's RowFilter, and Order sorts the view, toggling
        /// direction on repeat.
        /// </summary>
        public void CarregaLista(string Order = "", System.Web.UI.WebControls.SortDirection Direcao = System.Web.UI.WebControls.SortDirection.Ascending,string vrFilter = "")
        {
            try
            {
                DataTable dtTabelaCarregada;
                if (this.ViewState["XMLDADOS"] != null)
                {
                    dtTabelaCarregada = (DataTable)this.ViewState["XMLDADOS"];
                }
                else
                {
                    dtTabelaCarregada = ConvertXmlNodeListToDataTable(XMLDADOS);
                }

                // Saved so paging reapplies the same search.
                dtTabelaCarregada.DefaultView.RowFilter = vrFilter;
                this.ViewState["RowFilter"] = vrFilter;
                // StateBag.Add overwrites an existing entry, so both are refreshed on each call;
                // from then on XMLDADOS is not needed.
                this.ViewState.Add("CAMPOS_LISTA", CAMPOS_LISTA);
                this.ViewState.Add("XMLDADOS", dtTabelaCarregada);
                
                // Sorting by the same column as last time flips a stored ASC to DESC; otherwise
                // Direcao decides. Example with Direcao Ascending: first click on NOME gives "NOME
                // ASC", second "NOME DESC", and a third gives "NOME ASC" because only a stored ASC
                // is flipped.
                if(!string.IsNullOrEmpty(Order))
                {
                    string strOrdenar = Direcao == System.Web.UI.WebControls.SortDirection.Ascending ? "ASC" : "DESC";
                    string dribleCampo = this.ViewState["SortExpression"] as string;
                    if (!string.IsNullOrEmpty(dribleCampo) && dribleCampo == Order)
                    {
                        string DribleDirecao = this.ViewState["SortDirection"] as string;
                        if (!string.IsNullOrEmpty(DribleDirecao) && DribleDirecao == "ASC")
                            strOrdenar = "DESC";
                    }
                    // Without a new Order, the else branch below reapplies the saved sort so
                    // search and paging keep it.
                    dtTabelaCarregada.DefaultView.Sort = string.Format("{0} {1}", Order, strOrdenar);
                    this.ViewState["SortDirection"] = strOrdenar;
                    this.ViewState["SortExpression"] = Order;
                }
                else if (this.ViewState["SortExpression"] != null)
                    dtTabelaCarregada.DefaultView.Sort = string.Format("{0} {1}", this.ViewState["SortExpression"], this.ViewState["SortDirection"]);



                // The GridView cannot have both DataSourceID and DataSource set, so the link to
                // dsLockup is cleared first.
                gvLockup.DataSourceID = "";
                gvLockup.DataSource = dtTabelaCarregada;
                // The first column becomes the key that lnkSelect_Click reads as the chosen value.
                if (dtTabelaCarregada.Columns.Count > 0)
                    gvLockup.DataKeyNames = new string[] { dtTabelaCarregada.Columns[0].ToString() };
                gvLockup.DataBind();
                upResultadoLockup.Update();
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);

            }

        }

        /// <summary>
        /// Adds one string column per name in CAMPOS_LISTA, with parentheses removed and the names
        /// split on commas but not trimmed. Cell [i, j] is the text of the j-th child of node i. On
        /// any error the message is shown and the partly filled table is returned.
        /// </summary>
        public System.Data.DataTable ConvertXmlNodeListToDataTable(System.Xml.XmlNodeList xnl)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            try
            {


                foreach (string campo in CAMPOS_LISTA.Replace("(", "").Replace(")", "").Split(new char[] { ',' }))
                {
                    DataColumn dc = new DataColumn(campo, Type.GetType("System.String"));
                    dt.Columns.Add(dc);
                }


                int columnsCount = dt.Columns.Count;
                for (int i = 0; i < xnl.Count; i++)
                {
                    DataRow myRow = dt.NewRow();
                    for (int j = 0; j < columnsCount; j++)
                    {
                        myRow[j] = xnl.Item(i).ChildNodes[j].InnerText;
                    }

                    dt.Rows.Add(myRow);

                }
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }

            return dt;
        }

        protected void lnkSelect_Click(object sender, EventArgs e)
        {
            try
            {
                Base b = new Base();
                // The key of the selected row is the value written into the target dropdown.
                string valueKey = gvLockup.DataKeys[gvLockup.SelectedIndex][0].ToString();
                if (b != null && !string.IsNullOrEmpty(valueKey))
                {
                    // All three controls are looked up by ID in the page's control tree.
                    DropDownList ddlP = (DropDownList)b.FindCtr(this.Page.Controls, CAMPOLOCKUP, new DropDownList(), false);
                    UpdatePanel upContent = (UpdatePanel)b.FindCtr(this.Page.Controls, PAINELCONTENT, new UpdatePanel(), false);
                    ModalPopupExtender modalLockup = (ModalPopupExtender)b.FindCtr(this.Page.Controls, "modalLockup" + NOMECAMPO, new ModalPopupExtender(), false);
                    if (CAMPOS_LISTA != null)
                    {

                        // List path: the text shown is the selected row's third cell when the row
                        // has more than two cells, else the key. The dropdown is reset to a blank
                        // item plus this one choice, which is selected.
                        string vrTexto = gvLockup.SelectedRow.Cells.Count > 2 ? gvLockup.SelectedRow.Cells[2].Text : valueKey;
                        ddlP.Items.Clear();
                        //Add linha em branco 
                        ddlP.Items.Add("");
                        ddlP.Items.Add(new ListItem(vrTexto, valueKey));
                        ddlP.SelectedIndex = 1;
                      
                    }
                    else
                    {
                        // Table path: options are the relationship values whose COD equals the
                        // key, placed after a blank item.
                        List<valores_relacionamento> vr = new valores_relacionamento().Get_Relacionamentos(TABELAREL, CAMPOREL, string.Format("COD = {0}", valueKey), CONNECTIONSTRING);
                        ddlP.Items.Clear();
                        //Add linha em branco 
                        ddlP.Items.Add("");

                        foreach (Classes.valores_relacionamento v in vr)
                        {
                            ddlP.Items.Add(new ListItem(v.TEXTO, v.VALOR.ToString()));
                        }
                      
                    }
                    if (ddlP != null)
                    {
                        string where = string.Empty;
                        // Setting Text on a list control selects the item whose value matches
                        // valueKey.
                        ddlP.GetType().GetProperty("Text").SetValue(ddlP, valueKey, null);
                        // These attributes describe one dependent dropdown. TABELA and CAMPOA give
                        // its ID "ddl"+TABELA+CAMPOA inside the host panel, and CAMPOF is the
                        // column filtered by the chosen key.
                        string m_campof = ddlP.Attributes["CAMPOF"];
                        string m_campoa = ddlP.Attributes["CAMPOA"];
                        string m_tabela = ddlP.Attributes["TABELA"];
                        string formatid = String.Format("ddl{0}{1}", m_tabela, m_campoa);
                        DropDownList ddlAfter = (DropDownList)b.FindCtr(upContent.Controls, formatid, new DropDownList(), false);
                        // When the dependent dropdown has PARAMETRO_FILTRO, its own FILTRO is used
                        // and each "name=control" item is resolved to that control's current
                        // value. For example "@pai=COD_PAI" adds "@pai" and the value of COD_PAI.
                        // An empty value aborts with a message.
                        if (ddlAfter.ID != null && !string.IsNullOrEmpty(ddlAfter.Attributes["PARAMETRO_FILTRO"]))
                        {
                            string parametros = ddlAfter.Attributes["PARAMETRO_FILTRO"];
                            where = ddlAfter.Attributes["FILTRO"];
                            List<object> valores = new List<object>();
                            foreach (string p in parametros.Split(new char[] { ',' }).ToList())
                            {

                                string textParametro = p.Split(new char[] { '=' })[0].Trim();
                                string valorParametro = p.Split(new char[] { '=' })[1].Trim();
                                string valorCampo = "";
                                valorCampo = b.GetValueCampo(upContent.Controls, valorParametro);
                                if (string.IsNullOrEmpty(valorCampo))
                                {
                                    throw new Exception(string.Format("O parâmetro {0} está vazio", textParametro));
                                }
                                valores.Add(textParametro);
                                valores.Add(valorCampo);

                            }
                            b.FiltraDrop(upContent.Controls, m_campoa, m_tabela, where, true, CONNECTIONSTRING, valores.ToArray());

                        }
                        else
                            if (!string.IsNullOrEmpty(m_campof) && !string.IsNullOrEmpty(m_campoa) && !string.IsNullOrEmpty(m_tabela))
                            {

                                where = string.Format("{0} = {1}", m_campof, valueKey);
                                // Example: CAMPOF "COD_PAI" and key 7 give "COD_PAI = 7".
                                b.FiltraDrop(upContent.Controls, m_campoa, m_tabela, where, true, CONNECTIONSTRING);
                            }

                        // Events configured for the field run last, after the dependent dropdown
                        // has been refreshed.
                        string codCampo = ddlP.Attributes["CODCAMPO"];
                        if (!string.IsNullOrEmpty(codCampo))
                        {
                            b.ExecutaEvento(codCampo, ref upContent);
                        }
                    }
                    // Either control may be missing, so each is checked before use.
                    if (upContent != null) upContent.Update();
                    if (modalLockup != null) modalLockup.Hide();
                }
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// The grid must be rebound after PageIndex changes. The saved search is reapplied so
        /// paging stays within the filtered rows.
        /// </summary>
        protected void gvLockup_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gvLockup.PageIndex = e.NewPageIndex;
            if (!string.IsNullOrEmpty(NOMETABELA))
            {
                FiltraDados(Convert.ToString(this.ViewState["FilterExpression"]));
            }
            if (CAMPOS_LISTA != null)
            {
                CarregaLista("", System.Web.UI.WebControls.SortDirection.Ascending, Convert.ToString(this.ViewState["RowFilter"]));
            }
        }
        /// <summary>
        /// Only the list path receives the clicked column and direction; the table path rebinds
        /// with the saved search.
        /// </summary>
        protected void gvLockup_Sorting(object sender, GridViewSortEventArgs e)
        {
            if (!string.IsNullOrEmpty(NOMETABELA))
            {
                FiltraDados(Convert.ToString(this.ViewState["FilterExpression"]));
            }
            if (CAMPOS_LISTA != null)
            {
                CarregaLista(e.SortExpression, e.SortDirection, Convert.ToString(this.ViewState["RowFilter"]));
            }
        }

        // The search text goes into the filter's quoted literal: its quotes are doubled.
        protected void dsLockup_Filtering(object sender, SqlDataSourceFilteringEventArgs e)
        {
            // The keys are copied first so the values can be replaced without enumerating the
            // collection being written. Only string values are changed.
            foreach (object chave in new System.Collections.ArrayList(e.ParameterValues.Keys))
            {
                string valor = e.ParameterValues[chave] as string;
                if (valor != null)
                    e.ParameterValues[chave] = valor.Replace("'", "''");
            }
        }

        protected void txtPesquisa_TextChanged(object sender, EventArgs e)
        {
            Pesquisar();
        }

        protected void btnFiltrar_Click(object sender, EventArgs e)
        {
            Pesquisar();
        }

        /// <summary>
        /// Builds a filter that matches the search text anywhere in any sortable column. If the
        /// grid has no header yet, it is bound once without a filter so the columns exist.
        /// </summary>
        private void Pesquisar()
        {
            try
            {
                string vrBuscaConcat = "";
                if (gvLockup.HeaderRow == null)
                {
                    if (CAMPOS_LISTA != null)
                    {
                        CarregaLista();
                    }
                    else
                    {
                        FiltraDados();
                    }
                }
                //Pega todas os Headers dos campos usa como filtro em DataTable
                if (gvLockup.HeaderRow != null)
                {
                    foreach (TableCell c in gvLockup.HeaderRow.Cells)
                    {
                        string campoDado = ((System.Web.UI.WebControls.DataControlFieldCell)c).ContainingField.SortExpression;
                        if (!string.IsNullOrEmpty(campoDado))
                        {
                            // Pieces are joined with "OR". Each piece starts with a space and ends
                            // with a quote, so columns NOME and COD give "
                            // CONVERT([NOME],'System.String') LIKE '%{0}%'OR
                            // CONVERT([COD],'System.String') LIKE '%{0}%'".
                            vrBuscaConcat += vrBuscaConcat != "" ? "OR" : "";
                            vrBuscaConcat += " CONVERT([" + campoDado + "],'System.String') LIKE '%{0}%'";
                        }
                    }

                    if (!string.IsNullOrEmpty(vrBuscaConcat))
                    {
                        if (CAMPOS_LISTA != null)
                        {
                            // List path: the typed text, with its quotes doubled, replaces {0}
                            // before the text becomes the RowFilter.
                            CarregaLista("", System.Web.UI.WebControls.SortDirection.Ascending, string.Format(vrBuscaConcat, txtPesquisa.Text.Replace("'", "''")));
                        }
                        else
                        {
                            // Table path: {0} is left for the SqlDataSource to fill from its
                            // filter parameter values when it filters, which first passes through
                            // dsLockup_Filtering.
                            FiltraDados(vrBuscaConcat);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }
    }
}
