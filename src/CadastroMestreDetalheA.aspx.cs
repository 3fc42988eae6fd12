/*
 * Drives a configurable master-detail maintenance screen whose fields, detail tables, menu options
 * and service hooks are all read from the database for the screen code in the tela query value.
 * Page_Init takes the master page, the connection string and the session user. Page_Load loads the
 * screen definition or restores it from ViewState, derives the row filter, and calls AddControls
 * on every request to rebuild the dynamic tabs, detail user controls, option buttons and search
 * panel. The master grid's query is the cached SELECT in ViewState "SelectMestre" plus the clause
 * in ViewState "WHERE", which Pesquisar rewrites and CarregaResultado applies. Selecting, saving,
 * deleting or starting a record goes through SelectRegistro, SalvarMetre and the permission calls,
 * and each detail grid is reloaded for the master code held in the txt{table}COD text box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Gestor.Classes;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Reflection;

namespace Gestor
{
    public partial class CadastroMestreDetalheA : Base
    {
        #region Funcoes das telas Mestre Detalhe

        #region Page Load 
        /// <summary>
        /// Runs before Page_Load, so the master page, the BDGESTOR connection string and the
        /// session user are already set for every handler. Any exception raised here is reported
        /// through the master page's message handler.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            try
            {
                PRINCIPAL = (SiteMaster)Page.Master;
                CONNECTIONSTRING = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
                USUARIOINFO = (Classes.Usuario)Session["UsuarioInfo"];
            }
            catch (Exception ex)
            {
                PRINCIPAL.HandlerMessage(ex.Message);
            }
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // A missing or empty tela value gives 0, so no screen definition is fetched below.
                // A non-numeric value makes int.Parse throw, and the catch block shows that
                // message.
                int cod = string.IsNullOrEmpty(Request["tela"]) ? 0 : int.Parse(Request["tela"]);
                // The screen definition is cached in ViewState per screen code, so postbacks reuse
                // it instead of querying again; for example tela=5 uses the key TELA5.
                String KeyTela = string.Format("TELA{0}", cod);
                if (ViewState[KeyTela] == null)
                {
                    if (cod > 0)
                    {
                        // The user named ADMIN, compared through ToUpper, reads the screen with
                        // Get_tela, and every other user goes through Get_TelaByUser with their
                        // own code. If either call yields null, the else branch at the end
                        // redirects to Default.aspx.
                        if (USUARIOINFO.USUARIO.ToUpper().Equals("ADMIN"))
                            TELA = new Classes.Tela().Get_tela(cod, this.CONNECTIONSTRING, "");
                        else
                            TELA = new Classes.Tela().Get_TelaByUser(cod, USUARIOINFO.COD, this.CONNECTIONSTRING);

                        if (TELA != null)
                        {
                            // The master field sheets and the relation lists of both master and
                            // detail tables are attached before caching. AddControls,
                            // SelectRegistro and the detail loops then read them from the cached
                            // object on later postbacks.
                            TELA.FICHASCAMPOSMESTRE = new Classes.ficha_tab_campos().Get_allfichas(TELA.TABELA_MESTRE, CONNECTIONSTRING, "");
                            TELA.FICHASTABELASMESTRE = new Classes.ficha_tab_tabelas().Get_allfichas(TELA.TABELA_MESTRE, CONNECTIONSTRING);
                            TELA.FICHASTABELASDETALHE = new Classes.ficha_tab_tabelas().Get_allfichas(TELA.TABELA_DETALHE, CONNECTIONSTRING);
                            ViewState[KeyTela] = TELA;
                        }
                    }
                }
                else
                {
                    TELA = ViewState[KeyTela] != null ? (Classes.Tela)ViewState[KeyTela] : new Classes.Tela().Get_tela(cod, CONNECTIONSTRING, "");
                }

                if (TELA != null)
                {
                    //if filtro por usuario ou tela
                    if (!string.IsNullOrEmpty(TELA.FILTRO) && TELA.FILTRO.Contains("USUARIOINFO.COD"))
                    {
                        // A filter containing the token USUARIOINFO.COD is tied to the current
                        // user. With FILTRAR_TELA set, FILTRO "VENDEDOR = USUARIOINFO.COD" and
                        // user code 42 give "VENDEDOR = 42". Without FILTRAR_TELA the filter
                        // becomes empty and no row restriction is added. Any other filter is used
                        // exactly as written.
                        FiltroDados = USUARIOINFO.FILTRAR_TELA? TELA.FILTRO.Replace("USUARIOINFO.COD", USUARIOINFO.COD.ToString()) : "";
                    }
                    else
                        FiltroDados = TELA.FILTRO;


                    // Dynamic controls have to be rebuilt on every request, postbacks included,
                    // with the same IDs. Only then are their posted values, ViewState and click
                    // handlers such as btnOpcao_Click restored, which is why this call sits
                    // outside the IsPostBack check.
                    AddControls();  // -> adiciona os controles dinamicamente
                    if (!IsPostBack)
                    {
                        // Titles, the initial permissions (tipo_acao.bloquearTudo on the master
                        // form) and the optional first search are applied only on the first
                        // request.
                        Title = TELA.TITULO_MESTRE != null ? TELA.TITULO_MESTRE.ToUpper() : "CADASTRO MESTRE";
                        NomeTela = TELA.NOME;
                        lbl_TituloMestre.Text = TELA.TITULO_MESTRE;
                        lblCadastroMestre.Text = TELA.TITULO_MESTRE;
                        lblTituloGridDetalhes.Text = TELA.TITULO_DETALHE;
                        SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.bloquearTudo);
                        if (TELA.CARREGA_FILTRO)
                        {
                            // With CARREGA_FILTRO the grid is searched at once, using the search
                            // panel's values plus FiltroDados. This replaces the initial empty
                            // result produced by the WHERE 1=0 clause set in AddControls.
                            this.Pesquisar();

                            #region seleciona o registro se o filtro for por usuario
                            if (this.USUARIOINFO.FILTRAR_TELA && !string.IsNullOrEmpty(TELA.FILTRO))
                            {
                                // For a user-filtered screen the first row is selected. With
                                // CARREGA_DADOS_FILTRO that row is also loaded into the form, and
                                // the result grid, operation label and close button are hidden,
                                // leaving only the record form visible.
                                gvDadosMestre.SelectedIndex = 0;
                                if (TELA.CARREGA_DADOS_FILTRO)
                                {
                                    SelectRegistro(0, true);
                                    lblOperacaoMestre.Visible = false;
                                    upResultadoMestre.Visible = false;
                                    btnFechar.Visible = false;
                                    UpGeral.Update();
                                }
                            }
                            #endregion
                        }

                        // Panel visibility from configuration is set on the first request only.
                        // Handlers such as btnFiltro_Click and btnFechar_Click toggle it
                        // afterwards, and the control state carries it between postbacks.
                        UpdatePesquisa.Visible = TELA.EXIBE_PESQUISA;
                        UpCadastroMestre.Visible = TELA.EXIBE_CADASTRO;
                    }
                }
                else
                    Response.Redirect("~/Default.aspx");
            }
            catch (System.Exception ex)
            {
                // Any failure here, including a non-numeric tela value, is shown as a message
                // instead of ending the request.
                PRINCIPAL.HandlerMessage(ex.Message);
            }
        }
        #endregion

        #region COntroles

        /// <summary>
        /// Builds the whole dynamic part of the page from TELA, and must run on each request before
        /// control events fire. It adds, in order: the master tabs into upcontet, the option and
        /// service menu items, one grid tab and one Detalhes user control per related table, the
        /// search panel, and finally the master data source's SELECT and WHERE. Database lookups
        /// are cached in ViewState under keys that other methods reuse.
        /// </summary>
        private void AddControls()
        {

            #region CADASTRO MESTRE
            AjaxControlToolkit.TabContainer tbGeralMestre = new AjaxControlToolkit.TabContainer();
            tbGeralMestre.ID = "tbGeralMestre";
            tbGeralMestre.Visible = true;
            tbGeralMestre.ActiveTabIndex = 0;
            lblHelp.Text = TELA.HELP;
            lblHelpCadastro.Text = TELA.HELP;
            foreach (Classes.ficha_tab_campos fichasCadastro in TELA.FICHASCAMPOSMESTRE)
            {
                // A field sheet with no fields gets no tab, so a tab only appears for a sheet with
                // at least one field.
                if (fichasCadastro.CAMPOS.Count > 0)
                {
                    Panel pnlCadastro = MontaPainel(fichasCadastro.CAMPOS, "upcontet", TELA.NOME_TB_MESTRE, "salvarMestre", CONNECTIONSTRING);
                    // Panel and tab IDs come from the sheet name passed through TrocaCaracter,
                    // giving pnlMestre or tbPnlMestre plus the converted name. They must come out
                    // identical on every request so that posted values map back to the same
                    // controls.
                    pnlCadastro.ID = string.Format("pnlMestre{0}", this.TrocaCaracter(fichasCadastro.NOME));
                    pnlCadastro.CssClass = "";
                    pnlCadastro.EnableViewState = true;
                    pnlCadastro.ViewStateMode = ViewStateMode.Enabled;

                    AjaxControlToolkit.TabPanel tb = new AjaxControlToolkit.TabPanel();
                    tb.ID = string.Format("tbPnlMestre{0}", TrocaCaracter(fichasCadastro.NOME));
                    tb.HeaderText = fichasCadastro.NOME;
                    tb.Controls.Add(pnlCadastro);
                    tbGeralMestre.Controls.Add(tb);
                }
            }
            // The tab container goes into upcontet. That is the panel searched elsewhere for
            // master fields such as txt{table}COD, and the one passed to the save, clear and
            // delete calls.
            this.upcontet.ContentTemplateContainer.Controls.Add(tbGeralMestre);
            #endregion

            #region CADASTRO GRIDS DETALHE
            AjaxControlToolkit.TabContainer tbGridDetalhe = new AjaxControlToolkit.TabContainer();
            tbGridDetalhe.ID = "tbGridDetalhe";
            tbGridDetalhe.Visible = true;
            tbGridDetalhe.ActiveTabIndex = 0;

            #region botoes opcoes
            //botoes das opcoes das telas
            List<Classes.OpcoesTela> allOpcoes = new Classes.OpcoesTela().Get_allOpcoesTela(CONNECTIONSTRING, TELA.COD.ToString());
            // Each option becomes a LinkButton inside an li of MenuOpcoes, for example option 7
            // gets the ID btnOpc7. Its code is stored in a COD attribute because btnOpcao_Click
            // receives only the sender and reloads the option from that code.
            foreach (Classes.OpcoesTela opc in allOpcoes)
            {
                LinkButton btnOpc = new LinkButton();
                btnOpc.ID = string.Format("btnOpc{0}", opc.COD);
                btnOpc.Text = opc.NOME;
                btnOpc.Click += new EventHandler(this.btnOpcao_Click);
                btnOpc.Attributes.Add("COD", opc.COD.ToString());

                HtmlGenericControl MenuItem = new HtmlGenericControl("li");
                MenuItem.Controls.Add(btnOpc);
                MenuOpcoes.Controls.Add(MenuItem);
            }

            //botoes de servicos das opcoes das telas
            List<Classes.WsTela> allServicos = new Classes.WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());
            foreach (Classes.WsTela servico in allServicos)
            {
                // Only services flagged PROCESSO get a menu entry. These are wired to
                // btnOpcaoWs_Click, use the same COD attribute scheme, and get IDs like btnOpcWs3,
                // which keeps them distinct from option IDs.
                if (servico.PROCESSO)
                {
                    LinkButton btnOpc = new LinkButton();
                    btnOpc.ID = string.Format("btnOpcWs{0}", servico.COD);
                    btnOpc.Text = servico.NOME;
                    btnOpc.Click += new EventHandler(this.btnOpcaoWs_Click);
                    btnOpc.Attributes.Add("COD", servico.COD.ToString());

                    HtmlGenericControl MenuItem = new HtmlGenericControl("li");
                    MenuItem.Controls.Add(btnOpc);
                    MenuOpcoes.Controls.Add(MenuItem);
                }
                //executa abrir tela
                if (servico.EXEC_ABRIR_TELA && !IsPostBack && servico.TABELA == TELA.TABELA_MESTRE)
                {
                    // Services marked EXEC_ABRIR_TELA for the master table run only on the first
                    // request, never on postbacks, against the upcontet fields.
                    ExecutaProcessoWs("", servico, null, "upcontet");
                }
            }

            // The options panel is hidden only when both the option list and the service list are
            // empty.
            if (allOpcoes.Count == 0 && allServicos.Count == 0)
                this.pnlOpcoes.Visible = false;
            #endregion

            #region grid e cadastro detalhes
            foreach (Classes.ficha_tab_tabelas relacionamentos in TELA.FICHASTABELASMESTRE)
            {
                // Each relation's detail select string is kept in ViewState under
                // SelectDetalhe{relation} and passed to MontaGrid. An empty string is stored when
                // nothing is cached yet.
                string keyselect = string.Format("SelectDetalhe{0}", relacionamentos.NOME_TB_RELACAO);
                string select = ViewState[keyselect] != null ? ViewState[keyselect].ToString() : "";
                ViewState[keyselect] = select;
                MontaGrid(ref tbGridDetalhe, relacionamentos.NOME, relacionamentos.NOME_TB_RELACAO, select, CONNECTIONSTRING);

                // Detail field sheets are cached under Ficha{relation}. btnNovoItem_Click reads
                // the same key to refilter the detail drop-downs, so the key format must match in
                // both places.
                string keyViewState = string.Format("Ficha{0}", relacionamentos.NOME_TB_RELACAO);
                List<Classes.ficha_tab_campos> fichasDetalhe = ViewState[keyViewState] != null ? (List<Classes.ficha_tab_campos>)ViewState[keyViewState] : new Classes.ficha_tab_campos().Get_allfichas(relacionamentos.TAB_RELACAO, CONNECTIONSTRING, "");
                ViewState[keyViewState] = fichasDetalhe;
                AjaxControlToolkit.TabContainer tbDetalhes = new AjaxControlToolkit.TabContainer();
                tbDetalhes.ID = string.Format("tbDetalhes{0}", relacionamentos.NOME_TB_RELACAO);

                foreach (Classes.ficha_tab_campos fichasCadastro in fichasDetalhe)
                {
                    if (fichasCadastro.CAMPOS.Count > 0)
                    {
                        // Each detail panel is built with the container name pnlContentDetalhe and
                        // the string salvarDetalhe plus the relation name, for example
                        // salvarDetalheITENS. btnNovoItem_Click searches for pnlContentDetalhe
                        // inside the user control, and detail services are run against that same
                        // name.
                        string cod = string.Format("salvarDetalhe{0}", relacionamentos.NOME_TB_RELACAO);
                        Panel pnlCadastro = MontaPainel(fichasCadastro.CAMPOS, "pnlContentDetalhe", relacionamentos.NOME_TB_RELACAO, cod, CONNECTIONSTRING);
                        pnlCadastro.ID = string.Format("pnl{0}", TrocaCaracter(fichasCadastro.NOME));
                        pnlCadastro.CssClass = "";
                        pnlCadastro.EnableViewState = true;
                        pnlCadastro.ViewStateMode = ViewStateMode.Enabled;

                        AjaxControlToolkit.TabPanel tb = new AjaxControlToolkit.TabPanel();
                        tb.ID = string.Format("tb{0}", TrocaCaracter(fichasCadastro.NOME));
                        tb.HeaderText = fichasCadastro.NOME;
                        tb.Controls.Add(pnlCadastro);
                        tbDetalhes.Controls.Add(tb);
                    }
                }

                // One Detalhes user control is created per relation, with the ID
                // ucDetalhe{relation}. btnNovoItem_Click derives this ID from the clicked button,
                // so both formats must agree. The detail tab container is handed to the control
                // through addControl.
                Gestor.User_Controls.Detalhes ucDetalhes = (Gestor.User_Controls.Detalhes)this.LoadControl("~/User_Controls/Detalhes.ascx");
                ucDetalhes.ID = string.Format("ucDetalhe{0}", relacionamentos.NOME_TB_RELACAO);
                ucDetalhes.TITULO = relacionamentos.NOME;
                ucDetalhes.IDTABELA = relacionamentos.TAB_RELACAO;
                ucDetalhes.NOMETABELA = relacionamentos.NOME_TB_RELACAO;
                ucDetalhes.FICHASDETALHES = fichasDetalhe;
                ucDetalhes.connectionString = CONNECTIONSTRING;
                ucDetalhes.addControl(tbDetalhes);
                upDetalhes.ContentTemplateContainer.Controls.Add(ucDetalhes);
            }
            #endregion

            // All grid tabs built by MontaGrid share one container inside UpresuldadoDetalhes.
            // CarregaResultado and LimpaGridsDetalhes look up each gvDetalhe{relation} control
            // there.
            this.UpresuldadoDetalhes.ContentTemplateContainer.Controls.Add(tbGridDetalhe);
            #endregion

            #region Pesquisa filtro
            // The master table's search fields (kind PESQUISA) are cached under camposPesquisa.
            // The panel built from them sits in upPesquisa, which MontaPesquisa reads in
            // Pesquisar.
            List<Classes.campo_tela> camposPesquisa = ViewState["camposPesquisa"] != null ? (List<Classes.campo_tela>)ViewState["camposPesquisa"] : new Classes.campo_tela().Get_allcamposFiltro(TELA.NOME_TB_MESTRE, "PESQUISA", CONNECTIONSTRING);
            ViewState["camposPesquisa"] = camposPesquisa;
            Panel pnlPesquisa = MontaPainelPesquisa(camposPesquisa, TELA.NOME_TB_MESTRE, "", CONNECTIONSTRING);
            pnlPesquisa.ID = "pnlPesquisa";
            pnlPesquisa.CssClass = "";
            pnlPesquisa.EnableViewState = true;
            pnlPesquisa.ViewStateMode = ViewStateMode.Enabled;
            if (pnlPesquisa != null && upPesquisa != null)
                upPesquisa.ContentTemplateContainer.Controls.Add(pnlPesquisa);
            #endregion

            #region DATASOURCE VIEW (mestre)           
            // The base SELECT is built once and cached under SelectMestre, and on that first build
            // WHERE is set to " WHERE 1=0". The grid therefore shows no rows until Pesquisar
            // stores a real clause. The command is reassigned on every request from these two
            // ViewState values.
            string selectMestre = string.Empty;
            string whereMestre = string.Empty;

            if (ViewState["SelectMestre"] != null)
                selectMestre = ViewState["SelectMestre"].ToString();
            else
            {
                if (!string.IsNullOrEmpty(TELA.NOME_TB_MESTRE))
                {
                    selectMestre = MontaSelectGrid(0, tipo_cadastro.Mestre, CONNECTIONSTRING, TELA.NOME_TB_MESTRE, "", false);
                    ViewState["SelectMestre"] = selectMestre;
                    ViewState["WHERE"] = " WHERE 1=0";
                }
            }
            if (ViewState["WHERE"] != null)
            {
                whereMestre = ViewState["WHERE"].ToString();
            }
            dsResultadoMestre.ConnectionString = CONNECTIONSTRING;
            dsResultadoMestre.SelectCommand = selectMestre + whereMestre;

            #endregion
        }

        #endregion

        #region Botoes

        #region Botoes da tela de Mestre

        protected void btnOpcao_Click(object sender, EventArgs e)
        {
            //1 - Executar -btn da barra de ferramenta opcao
            try
            {
                // Reads back the option code from the COD attribute that AddControls set on the
                // button.
                string codop = ((LinkButton)sender).Attributes["COD"];
                Classes.OpcoesTela opcao = new Classes.OpcoesTela().Get_OpcaoTela(codop, CONNECTIONSTRING);

                // SALVAR_ANTES and SALVAR_DEPOIS save the master silently (ExibirMsg false),
                // before or after ExecutaOpcaoTela runs on the upcontet fields.
                if (opcao.SALVAR_ANTES)
                    this.SalvarMetre(false);

                ExecutaOpcaoTela(opcao, TELA.NOME_TB_MESTRE, ref upcontet);

                if (opcao.SALVAR_DEPOIS)
                    this.SalvarMetre(false);

            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// Selecting a grid row switches the form to change mode. When EXIBE_CADASTRO is off the
        /// form is normally hidden, so it is shown and the result grid hidden before the row is
        /// loaded through SelectRegistro with its defaults, which take the code from the grid.
        /// </summary>
        protected void gvDadosMestre_SelectedIndexChanged(object sender, EventArgs e)
        {
            lblOperacaoMestre.Text = " - ALTERAÇÃO";
            if(!TELA.EXIBE_CADASTRO)
            {
                UpCadastroMestre.Visible = true;
                this.SelectRegistro();
                upResultadoMestre.Visible = false;
                UpGeral.Update();
            }
            else
                this.SelectRegistro();
        }

        //Filtra as combos dependentes e executa o evento do campo
        protected override void ddl_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                string filtro = string.Empty;
                // Serves every generated drop-down. Attributes set when the control was built say
                // which field filters which (CAMPOF and CAMPOA) and in which table.
                DropDownList ddl = (DropDownList)sender;
                string campoFiltro = ddl.Attributes["CAMPOF"];
                string campoAlvo = ddl.Attributes["CAMPOA"];
                string tabela = ddl.Attributes["TABELA"];
                int valorSelecionado = 0;
                if (ddl != null)
                    int.TryParse(ddl.SelectedValue, out valorSelecionado);
                // The dependent list is found by the naming scheme ddl{table}{field}; TABELA
                // CLIENTE and CAMPOA CIDADE give ddlCLIENTECIDADE. Only UpCadastroMestre is
                // searched, so this handler acts on master form fields.
                string idDependente = string.Format("ddl{0}{1}", tabela, campoAlvo);
                DropDownList ddlDependente = (DropDownList)FindCtr(UpCadastroMestre.Controls, idDependente, new DropDownList());

                // A dependent list with PARAMETRO_FILTRO takes a parameterized filter. Each
                // comma-separated pair such as "@UF=ddlCLIENTEUF" names a parameter and the
                // control holding its value. Names and values go to FiltraDrop in alternating
                // order, for example {"@UF", "7"}. An empty value aborts with a message naming the
                // parameter.
                if (ddlDependente.ID != null && !string.IsNullOrEmpty(ddlDependente.Attributes["PARAMETRO_FILTRO"]))
                {
                    string parametrosFiltro = ddlDependente.Attributes["PARAMETRO_FILTRO"];
                    filtro = ddlDependente.Attributes["FILTRO"];
                    List<object> valores = new List<object>();
                    foreach (string param in parametrosFiltro.Split(',').ToList())
                    {
                        string par = param.Split('=')[0].Trim();
                        string idcampo = param.Split('=')[1].Trim();
                        string valor = GetValueCampo(UpCadastroMestre.Controls, idcampo);
                        if (string.IsNullOrEmpty(valor))
                            throw new Exception(string.Format("O parâmetro {0} está vazio", par));

                        valores.Add(par);
                        valores.Add(valor);
                    }
                    FiltraDrop(UpCadastroMestre.Controls, campoAlvo, tabela, filtro, true, CONNECTIONSTRING, valores.ToArray());
                }
                else if (!string.IsNullOrEmpty(campoFiltro) && !string.IsNullOrEmpty(campoAlvo) && !string.IsNullOrEmpty(tabela))
                {
                    // The simple case filters the target by the chosen value: CAMPOF ESTADO and
                    // value 7 give "ESTADO = 7". A zero or non-numeric selection leaves the filter
                    // empty, and FiltraDrop is called with no restriction.
                    if (valorSelecionado > 0)
                        filtro = string.Format("{0} = {1}", campoFiltro, valorSelecionado);
                    FiltraDrop(UpCadastroMestre.Controls, campoAlvo, tabela, filtro, true, CONNECTIONSTRING);
                }

                // The field's configured event (CODCAMPO) runs only after refiltering, so it sees
                // the already updated lists.
                string codCampo = ddl.Attributes["CODCAMPO"];
                if (!string.IsNullOrEmpty(codCampo))
                    ExecutaEvento(codCampo, ref UpCadastroMestre);
            }
            catch (Exception ex)
            {
                PRINCIPAL.HandlerMessage(ex.Message);
            }
        }

        //Executa o evento do campo ao alterar o texto
        protected override void TextBox_TextChanged(object sender, EventArgs e)
        {
            // A text change only runs the field's configured event; no dependent list is
            // refiltered for text boxes.
            string codCampo = ((TextBox)sender).Attributes["CODCAMPO"];
            if (!string.IsNullOrEmpty(codCampo))
                ExecutaEvento(codCampo, ref UpCadastroMestre);
        }

        #endregion

        #region Barra Ferramenta

        protected void btnSalvarMestre_Click(object sender, EventArgs e)
        {
            // Uses SalvarMetre's default, so the save message is shown. The option handlers call
            // it with false to stay silent.
            this.SalvarMetre();
        }

        protected void btnExcluirMestre_Click(object sender, EventArgs e)
        {
            // Everything that follows depends on ExcluirRegistroV2 returning true. On success the
            // fields are cleared, the form is set for a new record, the details are locked, the
            // master grid is reloaded and the detail grids are emptied. On false nothing changes.
            if (this.ExcluirRegistroV2(ref upcontet, TELA.NOME_TB_MESTRE, CONNECTIONSTRING))
            {
                this.LimpaCamposTelaV2( ref upcontet, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
                SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.novoRegistro);
                SetaPermissoes(ref upDetalhes, tipo_cadastro.Detalhe, tipo_acao.bloquearTudo);
                CarregaResultado(tipo_cadastro.Mestre, TELA.NOME_TB_MESTRE);
                LimpaGridsDetalhes();
                if (!TELA.EXIBE_CADASTRO)
                {
                    UpCadastroMestre.Visible = false;
                    upResultadoMestre.Visible = true;
                    UpGeral.Update();
                }
                //executa ao editar registro
                List<Classes.WsTela> allServicos = new Classes.WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());
                // After a deletion, services flagged EXEC_EDITAR_REGISTRO for the master table run
                // too; these are the same services SelectRegistro runs when a record is loaded.
                foreach (Classes.WsTela servico in allServicos)
                {
                    if (servico.EXEC_EDITAR_REGISTRO && servico.TABELA == TELA.TABELA_MESTRE)
                    {
                        ExecutaProcessoWs("", servico, null, "upcontet");
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same steps as NovoRegistro, except that no EXEC_INSERIR_REGISTRO services are
        /// run.
        /// </summary>
        protected void btnNovoMestre_Click(object sender, EventArgs e)
        {
            lblOperacaoMestre.Text = " - INCLUSÃO";
            LimpaCamposTelaV2(ref upcontet, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
            LimpaGridsDetalhes();
            UpresuldadoDetalhes.Update();

            SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.novoRegistro);
            SetaPermissoes(ref upDetalhes, tipo_cadastro.Detalhe, tipo_acao.bloquearTudo);
            UpCadastroMestre.Visible = true;
            upResultadoMestre.Visible = false;
            UpGeral.Update();
        }

        protected void btnFechar_Click(object sender, EventArgs e)
        {
            UpCadastroMestre.Visible = false;
            upResultadoMestre.Visible = true;
            UpGeral.Update();
        }

        #endregion

        #region Botoes Pesquisa

        protected void btnFecharFiltro_Click(object sender, EventArgs e)
        {
            UpdatePesquisa.Visible = false;
            upResultadoMestre.Visible = true;
            UpGeral.Update();
        }

        /// <summary>
        /// The search panel and the result panel are shown alternately, and UpGeral.Update()
        /// redraws the enclosing panel in the partial postback.
        /// </summary>
        protected void btnFiltro_Click(object sender, EventArgs e)
        {
            UpdatePesquisa.Visible = true;
            upResultadoMestre.Visible = false;
            UpGeral.Update();
        }

        protected void btnLimpar_Click(object sender, EventArgs e)
        {
            // Pesquisar(true) drops the search panel's criteria but still applies FiltroDados, so
            // a user-bound filter survives clearing.
            this.Pesquisar(true);
            UpdatePesquisa.Visible = false;
            upResultadoMestre.Visible = true;
            UpGeral.Update();
        }

        protected override void btnNovoItem_Click(object sender, EventArgs e)
        {
            // The master is saved silently first, so that it has a code before a detail item is
            // added. That code is read later from txt{table}COD.
            this.SalvaValoresV2(ref upcontet, TELA.NOME_TB_MESTRE, USUARIOINFO.COD, CONNECTIONSTRING, false);
            // The button ID carries the relation name: btnNovoITENS gives ITENS and the user
            // control ucDetalheITENS, matching the ID given in AddControls.
            string codTabela = ((Control)sender).ID.Replace("btnNovo", "");
            string idUc = string.Format("ucDetalhe{0}", codTabela);

            Gestor.User_Controls.Detalhes uc = (Gestor.User_Controls.Detalhes)FindCtr(upDetalhes.Controls, idUc, new Gestor.User_Controls.Detalhes());
            UpdatePanel upligacaodetalhe = (UpdatePanel)FindCtr(uc.Controls, "pnlContentDetalhe", new UpdatePanel());
            // A null ID, as on the freshly created fallback, is treated as meaning the detail
            // panel was not found, and then nothing else happens.
            if (upligacaodetalhe.ID != null)
            {
                //Limpa os campos do detalhe
                this.LimpaCamposTelaV2(ref upligacaodetalhe, uc.NOMETABELA, CONNECTIONSTRING);
                //abre modal
                uc.Show();
                //seta o codigo do mestre no detalhe 
                TextBox Tcod = (TextBox)FindCtr(upcontet.Controls, string.Format("txt{0}COD", TELA.NOME_TB_MESTRE), new TextBox());
                int codforeign = Convert.ToInt32(Tcod.Text);

                // If the detail table has a foreign key to the master, the drop-down
                // ddl{detail}{column} is refilled without restriction. It is set to the master
                // code when that value is listed, cleared otherwise, and disabled so the item
                // stays linked to the current master.
                relacionamento chaveForeign = new Classes.relacionamento().Get_ChaveEstrangeira(uc.NOMETABELA, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
                if (chaveForeign != null)
                {
                    DropDownList ddlforeigntable = (DropDownList)FindCtr(upligacaodetalhe.Controls, string.Format("ddl{0}{1}", uc.NOMETABELA, chaveForeign.COLUNA), new DropDownList());
                    FiltraDrop(uc.Controls, chaveForeign.COLUNA, uc.NOMETABELA, "", true, CONNECTIONSTRING);
                    if (ddlforeigntable.ID != null)
                        ddlforeigntable.SelectedValue = ddlforeigntable.Items.FindByValue(codforeign.ToString()) != null ? codforeign.ToString() : "";
                    ddlforeigntable.Enabled = false; //->desativado
                }

                //Filtra as combos caso contenha filtro
                string keyCampo = string.Format("Ficha{0}", uc.NOMETABELA);
                // Detail drop-downs that have a FILTRO attribute are refiltered using the sheets
                // cached under Ficha{relation} by AddControls. If that key is absent, no drop-down
                // is refiltered.
                List<Classes.ficha_tab_campos> fichas = (List<Classes.ficha_tab_campos>)ViewState[keyCampo];
                if (fichas != null)
                {
                    foreach (ficha_tab_campos ficha in fichas)
                    {
                        foreach (campo_tela campo in ficha.CAMPOS)
                        {
                            if (campo.TIPO_CAMPO == (int)tipo_campo.LISTA)
                            {
                                DropDownList ddl = (DropDownList)FindCtr(uc.Controls, string.Format("ddl{0}{1}", uc.NOMETABELA, campo.NOME_CAMPO), new DropDownList());
                                if (ddl.ID != null)
                                {
                                    string Filtro = ddl.Attributes["FILTRO"];
                                    if (!string.IsNullOrEmpty(Filtro))
                                    {
                                        // In a filter containing $, the third whitespace-separated
                                        // token is replaced by the quoted master code, so "PEDIDO
                                        // = $PEDIDO" with code 15 becomes "PEDIDO = '15'". Every
                                        // occurrence of that token is replaced.
                                        if (Filtro.Contains("$"))
                                        {
                                            string valor = "'";
                                            valor += Tcod.Text;
                                            valor += "'";
                                            Filtro = Filtro.Replace(Filtro.Split()[2], valor);
                                        }

                                        // Parameters marked with @ take their values from controls
                                        // in the user control named in PARAMETRO_FILTRO, such as
                                        // "@CLI=txtITENSCLIENTE". A plain Object fallback is
                                        // recognised by its type name as a control that was not
                                        // found. Otherwise the value is read by reflection:
                                        // Checked for a CheckBox, Text for anything else.
                                        if (Filtro.Contains("@"))
                                        {
                                            List<string> FiltrosParametros = ddl.Attributes["PARAMETRO_FILTRO"].Split(',').ToList();
                                            foreach (string param in FiltrosParametros)
                                            {
                                                string par = param.Split('=')[0].Trim();
                                                string idcampo = param.Split('=')[1].Trim();

                                                Object Ctr = FindCtr(uc.Controls, idcampo, new Object());
                                                string valor = "";
                                                if (Ctr.GetType().Name.Equals("Object"))
                                                    throw new Exception(string.Format("Objeto {0} não encontrado na Tela", idcampo));

                                                string tipo = Ctr.GetType().Name;
                                                switch (tipo)
                                                {
                                                    case "CheckBox":
                                                        valor = Ctr.GetType().GetProperty("Checked").GetValue(Ctr, null).ToString();
                                                        break;
                                                    default:
                                                        valor = Ctr.GetType().GetProperty("Text").GetValue(Ctr, null).ToString();
                                                        break;
                                                }

                                                // An empty value replaces the whole filter with
                                                // COD=0 and stops the parameter loop. A non-empty
                                                // value has its single quotes doubled before it
                                                // replaces the parameter name, so O'BRIEN becomes
                                                // O''BRIEN.
                                                if (string.IsNullOrEmpty(valor))
                                                {
                                                    Filtro = "COD=0";
                                                    break;
                                                }

                                                Filtro = Filtro.Replace(par, valor.Replace("'", "''"));
                                            }
                                        }
                                        FiltraDrop(uc.Controls, campo.NOME_CAMPO, uc.NOMETABELA, Filtro, true, CONNECTIONSTRING);
                                    }
                                }
                            }
                        }
                    }
                }
                //Seta permissão de salvar no detalhe
                SetaPermissoes(ref upDetalhes, tipo_cadastro.Detalhe, tipo_acao.inserir, codTabela);

                //executa ao inserir
                List<Classes.WsTela> allServicos = new Classes.WsTela().GetServicosTabela(CONNECTIONSTRING, uc.IDTABELA.ToString());
                // Services are looked up by the detail table's IDTABELA rather than by screen.
                // Those flagged EXEC_INSERIR_REGISTRO run against pnlContentDetalhe inside the
                // user control.
                foreach (Classes.WsTela servico in allServicos)
                {
                    if (servico.EXEC_INSERIR_REGISTRO)
                    {
                        ExecutaProcessoWs("", servico,uc.Controls, "pnlContentDetalhe");
                    }
                }
            }
        }

        protected void btnPesquisar_Click(object sender, EventArgs e)
        {
            // Applies the search panel's criteria plus FiltroDados, then returns to the result
            // grid.
            this.Pesquisar();
            UpdatePesquisa.Visible = false;
            upResultadoMestre.Visible = true;
            UpGeral.Update();
        }

        #endregion

        #endregion

        #region Metodos

        //Busca e filtra o resultado da pesquisa do grid da tela
        private void Pesquisar(bool limpar = false, bool BuscaGeral = false)
        {
            try
            {
                // Three modes. limpar ignores all criteria. BuscaGeral leaves the SQL clause to
                // FiltroDados alone and builds an in-memory FilterExpression over the grid's
                // columns. Otherwise the clause comes from the search panel through MontaPesquisa.
                string whereMestre = "";
                string FiltroTextoGeral = "";

                if (limpar)
                {
                    whereMestre = "";
                    FiltroTextoGeral = "";
                }
                else if (BuscaGeral)
                {
                    // The general filter is a data-view expression with {0} slots, filled from the
                    // data source's filter parameters. With columns COD, NOME and CIDADE it
                    // becomes the COD term plus " OR CONVERT([NOME],'System.String') LIKE '%{0}%'
                    // OR CONVERT([CIDADE],...) LIKE '%{0}%'". COD is already in the base text, so
                    // the loop skips it.
                    FiltroTextoGeral = "CONVERT([COD],'System.String') LIKE '%{0}%'";
                    #region passa por cada campo do grid     
                    // Column names come from the header row's sort expressions, so the grid must
                    // have been bound at least once; if it has not, it is loaded first. Columns
                    // without a sort expression are not searched.
                    if(this.gvDadosMestre.HeaderRow == null)
                        CarregaResultado(tipo_cadastro.Mestre, TELA.NOME_TB_MESTRE);

                    if (this.gvDadosMestre.HeaderRow != null) 
                    {
                        foreach (var cell in this.gvDadosMestre.HeaderRow.Cells)
                        {
                            string campo = ((DataControlFieldCell)cell).ContainingField.SortExpression;
                            if (!string.IsNullOrEmpty(campo) && !campo.Equals("COD"))
                            {
                                FiltroTextoGeral += " OR CONVERT([" + campo + "],'System.String') LIKE '%{0}%'";
                            }
                        }
                    }
                    #endregion
                }
                else
                    whereMestre = this.MontaPesquisa(ref upPesquisa, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);

                // FiltroDados is appended in every mode. Empty criteria plus FiltroDados "VENDEDOR
                // = 42" give " WHERE VENDEDOR = 42".
                if (!string.IsNullOrEmpty(FiltroDados))
                {
                    whereMestre += !string.IsNullOrEmpty(whereMestre.Trim()) ? "AND " : ""; 
                    whereMestre += FiltroDados;
                }

                if (!string.IsNullOrEmpty(whereMestre))
                    whereMestre = " WHERE " + whereMestre;

                // The clause is stored in ViewState WHERE, which AddControls and CarregaResultado
                // share. Later rebinds and postbacks keep the same result set until the next
                // search.
                ViewState["WHERE"] = whereMestre;
                CarregaResultado(tipo_cadastro.Mestre, TELA.NOME_TB_MESTRE, false, FiltroTextoGeral);
            }
            catch (System.Exception ex)
            {
                this.PRINCIPAL.HandlerMessage(ex.Message);
            }
        }

        //Salva as alterações do cadastro
        private void SalvarMetre(bool ExibirMsg = true)
        {
            try
            {
                //Salva mestre e seta valores nos campos
                int codmestre = this.SalvaValoresV2(ref upcontet, TELA.NOME_TB_MESTRE, USUARIOINFO.COD, CONNECTIONSTRING, ExibirMsg);

                //atualiza grids 
                this.SelectRegistro(codmestre);
                // Screen events and FECHAR_CADASTRO apply only when the save returns a positive
                // code. SelectRegistro has already reloaded the form by this point; with a zero
                // code it took the grid's selected row instead.
                if (codmestre > 0)
                {
                    List<Classes.EventoTela> allEventos = new Classes.EventoTela().Get_allEventos(TELA.COD, CONNECTIONSTRING);
                    CarregaResultado(tipo_cadastro.Mestre, TELA.NOME_TB_MESTRE);
                    foreach (Classes.EventoTela evento in allEventos)
                    {
                        // Each event names a method of this page, so "[NovoRegistro]" gives
                        // NovoRegistro. With USAREG the saved code is appended as one more
                        // bracketed argument. Brackets become spaces and the text is split on
                        // commas, so every argument is passed as a string.
                        string metodo = evento.NOME_EVENTO.Split(',')[0].Replace('[', ' ').Replace(']', ' ').Trim();
                        if (evento.USAREG)
                            evento.PARAMETROS += string.Format(",[{0}]", codmestre.ToString());

                        object[] parametros = evento.PARAMETROS.Replace('[', ' ').Replace(']', ' ').Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // GetMethod with only a name finds public methods only, so just public
                        // members such as NovoRegistro, Busca or SelectRegistro can be used as
                        // events. Parameters not supplied take their declared defaults:
                        // "[SelectRegistro]" with empty PARAMETROS invokes SelectRegistro(0,
                        // true).
                        MethodInfo theMethod = this.GetType().GetMethod(metodo);
                        theMethod.Invoke(this, parametros.Concat(theMethod.GetParameters().Skip(parametros.Length).Select(p => p.DefaultValue)).ToArray());
                    }
                    //Caso "fechar tela apos inserir"
                    if (TELA.FECHAR_CADASTRO)
                    {
                        UpCadastroMestre.Visible = false;
                        upResultadoMestre.Visible = true;
                        UpGeral.Update();
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.PRINCIPAL.HandlerMessage(ex.Message);
            }
        }

        //Pega o registro no grid e mostra nos campos na tela
        public void SelectRegistro(int cod = 0, bool grid = true)
        {
            try
            {
                // With cod 0 the code comes from the COD key of the grid's selected row, or from
                // the txt{table}COD box when grid is false. A code still at 0, as with an empty
                // grid, loads nothing.
                if (cod == 0) 
                {                    
                    if (grid) //pega do grid
                        cod = gvDadosMestre.Rows.Count > 0 ? Convert.ToInt32(this.gvDadosMestre.DataKeys[gvDadosMestre.SelectedIndex].Values["COD"]) : 0;
                    else//pega do campo codigo                    
                        cod = Convert.ToInt32(((TextBox)FindCtr(upcontet.Controls, string.Format("txt{0}COD", TELA.NOME_TB_MESTRE), new TextBox())).Text);
                }

                if (cod > 0)
                {
                    //Seta valores da tabela mestre (grid e campos)
                    SetaValoresV2(ref upcontet, cod, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
                    // After the master fields are filled, every related grid is reloaded for this
                    // code. Permissions then switch to editing with new detail items allowed, and
                    // the master's EXEC_EDITAR_REGISTRO services run.
                    UpCadastroMestre.Update();
                    //seta valores das grids detalhes (grid e campos)
                    foreach (ficha_tab_tabelas ficha in TELA.FICHASTABELASMESTRE)
                    {
                        CarregaResultado(tipo_cadastro.Detalhe, ficha.NOME_TB_RELACAO);
                    }
                    //Seta permissão de botoes
                    SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.alterarRegistro);
                    SetaPermissoes(ref upDetalhes, tipo_cadastro.Detalhe, tipo_acao.novoItem);
                    //executa ao editar registro
                    List<Classes.WsTela> allServicos = new Classes.WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());
                    foreach (Classes.WsTela servico in allServicos)
                    {
                        if (servico.EXEC_EDITAR_REGISTRO && servico.TABELA == TELA.TABELA_MESTRE)
                        {
                            ExecutaProcessoWs("", servico, null, "upcontet");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PRINCIPAL.HandlerMessage(ex.Message);
            }
        }

        //Carrega os resultados do grid -> seta a filtragem
        private void CarregaResultado(tipo_cadastro tipoCadastro, string tbRel, bool Recarregar = false, string ExpressaoFiltro = "")
        {
            try
            {
                // Rebuilds the master command from SelectMestre, building and caching it if
                // absent, plus the stored WHERE. FilterExpression is replaced on every call, so a
                // caller that omits ExpressaoFiltro drops any general-search filter. DataBind and
                // Update then redraw the grid.
                if (tipoCadastro == tipo_cadastro.Mestre)
                {
                    #region tabela PAI (tabela pai)
                    string select = string.Empty;
                    string where = string.Empty;

                    if (ViewState["SelectMestre"] != null)
                        select = ViewState["SelectMestre"].ToString();
                    else
                    {
                        select = MontaSelectGrid(0, tipo_cadastro.Mestre, CONNECTIONSTRING, TELA.NOME_TB_MESTRE, "", false);
                        ViewState["SelectMestre"] = select;
                    }
                    if (ViewState["WHERE"] != null)
                    {
                        where = ViewState["WHERE"].ToString();
                    }

                    dsResultadoMestre.SelectCommand = select + where;
                    dsResultadoMestre.ConnectionString = CONNECTIONSTRING;
                    dsResultadoMestre.FilterExpression = ExpressaoFiltro;
                    gvDadosMestre.DataBind();
                    upResultadoMestre.Update();
                    #endregion
                }
                else if (tipoCadastro == tipo_cadastro.Detalhe)
                {
                    #region tabela filho

                    // Each detail grid is found by the ID gvDetalhe{relation} and loaded for the
                    // master code in the txt{table}COD box. An empty or non-numeric box raises an
                    // exception, which is reported as a message.
                    int codmestre = Convert.ToInt32(((TextBox)FindCtr(upcontet.Controls, string.Format("txt{0}COD", TELA.NOME_TB_MESTRE), new TextBox())).Text);
                    Gestor.User_Controls.Grid ucGrid = (Gestor.User_Controls.Grid)FindCtr(UpresuldadoDetalhes.Controls, string.Format("gvDetalhe{0}", tbRel), new Gestor.User_Controls.Detalhes());
                    ucGrid.NOMETABELA = tbRel;
                    ucGrid.CONNECTIONSTRING = this.CONNECTIONSTRING;                    
                    ucGrid.CarregaGrid(codmestre); //carrega o grid detalhe correspondente ao codigo mestre (pelo user control)

                    UpresuldadoDetalhes.Update();
                    #endregion
                }

            }
            catch (System.Exception ex)
            {
                this.PRINCIPAL.HandlerMessage(ex.Message);
            }
        }

        //Limpa o Datasource do grid -> utilizado ao excluir e inserir novo registro
        private void LimpaGridsDetalhes()
        {
            // Relations are fetched once and cached under fichasGrid. Each detail grid is then
            // reloaded with master code 0.
            List<ficha_tab_tabelas> fichas = this.ViewState["fichasGrid"] != null ? (List<ficha_tab_tabelas>)this.ViewState["fichasGrid"] : new ficha_tab_tabelas().Get_allfichas(TELA.TABELA_MESTRE, CONNECTIONSTRING);
            ViewState["fichasGrid"] = fichas;
            foreach (ficha_tab_tabelas ficha in fichas)
            {
                Gestor.User_Controls.Grid ucGrid = (Gestor.User_Controls.Grid)FindCtr(UpresuldadoDetalhes.Controls, string.Format("gvDetalhe{0}", ficha.NOME_TB_RELACAO), new Gestor.User_Controls.Detalhes());
                ucGrid.NOMETABELA = ficha.NOME_TB_RELACAO;
                ucGrid.CONNECTIONSTRING = this.CONNECTIONSTRING;
                ucGrid.CarregaGrid(0);
            }
            UpresuldadoDetalhes.Update();
        }

        //Novo registro 
        public void NovoRegistro()
        {
            // Being public, it can be named as a screen event in SalvarMetre. Unlike
            // btnNovoMestre_Click, it also runs the master's EXEC_INSERIR_REGISTRO services after
            // resetting the form.
            lblOperacaoMestre.Text = " - INCLUSÃO";
            LimpaCamposTelaV2(ref upcontet, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
            LimpaGridsDetalhes();
            UpresuldadoDetalhes.Update();

            SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.novoRegistro);
            SetaPermissoes(ref upDetalhes, tipo_cadastro.Detalhe, tipo_acao.bloquearTudo);
            UpCadastroMestre.Visible = true;
            upResultadoMestre.Visible = false;
            UpGeral.Update();

            //executa ao inserir
            List<Classes.WsTela> allServicos = new Classes.WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());
            foreach (Classes.WsTela servico in allServicos)
            {
                if (servico.EXEC_INSERIR_REGISTRO && servico.TABELA == TELA.TABELA_MESTRE)
                {
                    ExecutaProcessoWs("", servico, null, "upcontet");
                }
            }
        }

        //Busca dados no grid
        public void Busca(string busca)
        {
            // Pesquisar(false, true) applies the column-wide filter. The SQL clause is rebuilt
            // from FiltroDados alone, so search-panel criteria are not combined with a general
            // search.
            this.txtPesquisa.Text = busca.Replace("'", "''"); // filtro do DataView: aspas dobradas
            this.upResultadoMestre.Update();
            this.Pesquisar(false, true);
        }

        //Abre pesquisa avançada
        public void BuscaAvancada()
        {
            // Performs the same panel switch as btnFiltro_Click.
            UpdatePesquisa.Visible = true;
            upResultadoMestre.Visible = false;
            UpGeral.Update();
        }

        //Limpa a busca geral
        public void LimpaBusca()
        {
            // Resets WHERE to FiltroDados only and binds with an empty FilterExpression, which
            // clears both kinds of search.
            Pesquisar(true, false);
            UpdatePesquisa.Visible = false;
            upResultadoMestre.Visible = true;
            UpGeral.Update();
        }

        //Exportar
        public void ExportarDados(object sender, EventArgs e)
        {
            // Forwards to btnExportar_Click, passing the caller's sender and event arguments
            // through unchanged.
            this.btnExportar_Click(sender, e);
        }

        #endregion
    }

        #endregion
}
