/*
 * Drives a configurable master-record screen. The screen number in the query string selects a Tela
 * definition, whose field groups, option links and service hooks become controls at run time.
 * Page_Init fills CONNECTIONSTRING, USUARIOINFO and PRINCIPAL, which every later step reads;
 * Page_Load loads and caches TELA and calls AddControls on every request. Searches build a WHERE
 * clause and a filter expression that are kept in ViewState; CarregaResultado applies them to
 * dsResultado and binds gvDados. Selecting a row fills the form through SelectRegistro, and the
 * save, delete and new-record actions each run the screen's configured web service processes.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Gestor.Classes;
using System.Collections.Generic;
using System.Web.SessionState;
using System.Web.Services;
using ComumWeb;
using AjaxControlToolkit;
namespace Gestor
{
    /// <summary>
    /// Uses members it does not declare here (TELA, CONNECTIONSTRING, USUARIOINFO, FiltroDados and
    /// helpers such as MontaPainel, SalvaValoresV2 and SetaPermissoes), which come from
    /// Gestor.Base.
    /// </summary>
    public class CadastroMestreA : Gestor.Base
    {
        protected System.Web.UI.UpdatePanel UpGeral;
        protected System.Web.UI.UpdatePanel upResultado;
        protected System.Web.UI.WebControls.Panel pnlHelpGrid;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.WebControls.ImageButton imgFechar;
        protected System.Web.UI.WebControls.Panel pnlConteudoHelpGrid;
        protected System.Web.UI.WebControls.Label lblHelp;
        protected AjaxControlToolkit.ModalPopupExtender mpeHelpGrid;
        protected System.Web.UI.WebControls.Button btnHelp;
        protected System.Web.UI.WebControls.Label lbl_Titulo;
        protected System.Web.UI.WebControls.Label lbl_tituloFiltro;
        protected System.Web.UI.WebControls.TextBox txtPesquisa;
        protected Gestor.User_Controls.BarraFerramentas UcBarraFerramenta;
        protected System.Web.UI.WebControls.Panel pnlresuldado;
        protected System.Web.UI.WebControls.SqlDataSource dsResultado;
        protected System.Web.UI.WebControls.GridView gvDados;
        protected System.Web.UI.UpdatePanel UpContentPesquisa;
        protected System.Web.UI.WebControls.Label lblTituloPesquisa;
        protected System.Web.UI.WebControls.Panel pnlPesquisaFiltro;
        protected System.Web.UI.UpdatePanel upPesquisa;
        protected System.Web.UI.WebControls.Button btnPesquisa;
        protected System.Web.UI.WebControls.Button btnFecharFiltro;
        protected System.Web.UI.UpdatePanel UpCadastroMestre;
        protected System.Web.UI.WebControls.Panel pnlHelpCadastro;
        protected System.Web.UI.WebControls.Label lbltituloHelp;
        protected System.Web.UI.WebControls.ImageButton btnFecherHelpCad;
        protected System.Web.UI.WebControls.Panel Panel2;
        protected System.Web.UI.WebControls.Label lblHelpCadastro;
        protected AjaxControlToolkit.ModalPopupExtender mpeHelpCadastro;
        protected System.Web.UI.WebControls.Button btnHelpCadastro;
        protected System.Web.UI.WebControls.Label lblCadastro;
        protected System.Web.UI.WebControls.Label lblOperacao;
        protected System.Web.UI.WebControls.Panel pnlCadastro;
        protected System.Web.UI.UpdatePanel upcontet;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected System.Web.UI.WebControls.Button btnSalvarMestre;
        protected System.Web.UI.WebControls.Button btnFechar;
        protected System.Web.UI.WebControls.Button btnExcluirMestre;
        protected System.Web.UI.WebControls.Panel pnlOpcoes;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MenuOpcoes;
        protected System.Web.UI.WebControls.Panel pnlExcluir;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.Label lbl_mensagem;
        protected System.Web.UI.WebControls.Button btnSim;
        protected System.Web.UI.WebControls.Button btnNão;
        protected AjaxControlToolkit.ModalPopupExtender mpeEcluir;


        #region Metodos Herdados da Classe Base

        /// <summary>
        /// Must run before Page_Load, which dereferences USUARIOINFO and uses CONNECTIONSTRING. The
        /// user is taken from Session["UsuarioInfo"], and a failure here is shown as a message
        /// rather than ending the page.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            try
            {
                //Obtém informações sobre a página mestre
                PRINCIPAL = (SiteMaster)Page.Master;

                //Obtém a string de conexão com o BD.
                CONNECTIONSTRING = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
                //obtén instacia do usuário logado
                USUARIOINFO = (Usuario)Session["UsuarioInfo"];
            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);
            }
        }
        /// <summary>
        /// Wraps the base pre-render so that an exception raised there is reported through
        /// HandlerMessage instead of producing an error page.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            try
            {
                base.OnPreRender(e);
            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                //verifica se tem uma tela definida
                int tela = string.IsNullOrEmpty(Request["tela"]) ? 0 : int.Parse(Request["tela"]);
                // A missing tela parameter gives 0, and a non-numeric one makes int.Parse throw
                // into the catch below. The number also names the ViewState slot: tela=12 is
                // cached as TELA12, so the database is queried only while that slot is empty.
                string nomesessionTela = string.Format("TELA{0}", tela);
                if (ViewState[nomesessionTela] == null)
                {
                    if (tela > 0)
                    {
                        // The ADMIN user loads the screen through Get_tela. Anyone else goes
                        // through Get_TelaByUser with their code, and if that yields null the
                        // request is redirected to Default.aspx below.
                        if (USUARIOINFO.USUARIO.ToUpper().Equals("ADMIN"))
                        {
                            TELA = new Tela().Get_tela(tela, CONNECTIONSTRING);
                        }
                        else
                        {
                            TELA = new Tela().Get_TelaByUser(tela, USUARIOINFO.COD, CONNECTIONSTRING);
                        }
                        if (TELA != null)
                        {
                            // The field groups are loaded once and cached inside TELA, because
                            // AddControls walks them on every request.
                            TELA.FICHASCAMPOSMESTRE = new ficha_tab_campos().Get_allfichas(TELA.TABELA_MESTRE, CONNECTIONSTRING);
                            ViewState[nomesessionTela] = TELA;
                        }
                    }
                }
                else
                {
                    TELA = (ViewState[nomesessionTela] != null ? (Tela)ViewState[nomesessionTela] : new Tela().Get_tela(tela, CONNECTIONSTRING));
                }
                // AddControls runs on every request, postbacks included, because dynamically
                // created controls must exist again before their posted values and click events
                // can be processed.
                if (TELA != null)
                {
                    //pega as informações da tela
                    AddControls();
                    //pega o filtro da tela


                    if (!string.IsNullOrEmpty(TELA.FILTRO) && TELA.FILTRO.Contains("USUARIOINFO.COD"))
                    {
                        // A filter containing the token USUARIOINFO.COD is personalised. With
                        // FILTRAR_TELA the token becomes the user's code, so ID_USUARIO =
                        // USUARIOINFO.COD with code 7 gives ID_USUARIO = 7. Without FILTRAR_TELA
                        // no screen filter applies at all.
                        FiltroDados = USUARIOINFO.FILTRAR_TELA ? TELA.FILTRO.Replace("USUARIOINFO.COD", USUARIOINFO.COD.ToString()) : "";
                    }
                    else
                    {
                        // Filters without the token apply unchanged to every user.
                        FiltroDados = TELA.FILTRO;
                    }
                    // Title, labels, permissions and the initial search are set only on the first
                    // request.
                    if (!IsPostBack)
                    {
                        Title = TELA.TITULO_MESTRE != null ? TELA.TITULO_MESTRE.ToUpper() : "CADASTRO MESTRE";
                        NomeTela = TELA.NOME;
                        //define o titulo e categoria

                        lbl_Titulo.Text = TELA.TITULO_MESTRE;
                        lblCadastro.Text = TELA.TITULO_MESTRE;

                        //Seta permissões
                        SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.NovoRegistro, "");
                        // With CARREGA_FILTRO the grid is filled at once. When a filter applies,
                        // the first row is selected. With CARREGA_DADOS_FILTRO that row is also
                        // loaded straight into the form, while the result list, operation label
                        // and close button are hidden.
                        if (TELA.CARREGA_FILTRO)
                        {

                            Pesquisar(false, false);
                            if (!string.IsNullOrEmpty(TELA.FILTRO) && USUARIOINFO.FILTRAR_TELA)
                            {
                                this.gvDados.SelectedIndex = 0;
                                if (TELA.CARREGA_DADOS_FILTRO)
                                {
                                    SelectRegistro();
                                    lblOperacao.Visible = false;
                                    upResultado.Visible = false;
                                    btnFechar.Visible = false;
                                    UpGeral.Update();
                                }
                            }
                        }

                        // These flags decide which of the search area and the form area start
                        // visible; the button handlers below toggle them later.
                        UpContentPesquisa.Visible = TELA.EXIBE_PESQUISA;
                        UpCadastroMestre.Visible = TELA.EXIBE_CADASTRO;

                    }
                }
                else
                {
                    Response.Redirect("~/Default.aspx");
                }
            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);
            }

        }
        /// <summary>
        /// Rebuilds every dynamic control of the screen: one tab per field group, option links, web
        /// service links, the search panel and the grid's data source. Control IDs come from values
        /// that stay the same across requests (group names passed through TrocaCaracter, option and
        /// service codes), so they match on postback.
        /// </summary>
        private void AddControls()
        {

            //Container da Ficha Mestre
            AjaxControlToolkit.TabContainer tbGeralMestre = new AjaxControlToolkit.TabContainer();
            tbGeralMestre.ID = "tbGeralMestre";
            tbGeralMestre.Visible = true;
            tbGeralMestre.ActiveTabIndex = 0;
            lblHelp.Text = TELA.HELP;
            lblHelpCadastro.Text = TELA.HELP;
            foreach (ficha_tab_campos fichamestre in TELA.FICHASCAMPOSMESTRE)
            {

                // Groups without fields get no tab.
                if (fichamestre.CAMPOS.Count > 0)
                {
                    Panel pnlCadastroMestre = MontaPainel(fichamestre.CAMPOS, "upcontet", TELA.NOME_TB_MESTRE, "salvarMestre", CONNECTIONSTRING, false, null, "Campos");
                    pnlCadastroMestre.ID = string.Format("pnlMestre{0}", TrocaCaracter(fichamestre.NOME));
                    pnlCadastroMestre.CssClass = "";
                    pnlCadastroMestre.EnableViewState = true;
                    pnlCadastroMestre.ViewStateMode = ViewStateMode.Enabled;

                    AjaxControlToolkit.TabPanel pnTabMestre = new AjaxControlToolkit.TabPanel();
                    pnTabMestre.ID = string.Format("tbPnlMestre{0}", TrocaCaracter(fichamestre.NOME));
                    pnTabMestre.HeaderText = fichamestre.NOME;
                    pnTabMestre.Controls.Add(pnlCadastroMestre);
                    //Adiciona os paines no painel principal
                    tbGeralMestre.Controls.Add(pnTabMestre);
                }
            }

            upcontet.ContentTemplateContainer.Controls.Add(tbGeralMestre);

            List<OpcoesTela> lsOpcoes = new OpcoesTela().Get_allOpcoesTela(CONNECTIONSTRING, TELA.COD.ToString());
            foreach (OpcoesTela opc in lsOpcoes)
            {
                LinkButton btnopcao = new LinkButton();
                btnopcao.ID = string.Format("btnOpc{0}", opc.COD);
                btnopcao.Text = opc.NOME;
                // The option's code travels in the COD attribute, which btnOpcao_Click reads to
                // fetch the option again.
                btnopcao.Click += new EventHandler(btnOpcao_Click);
                btnopcao.Attributes.Add("COD", opc.COD.ToString());

                HtmlGenericControl li = new HtmlGenericControl("li");
                li.Controls.Add(btnopcao);
                MenuOpcoes.Controls.Add(li);

            }

            List<WsTela> lsWsTela = new WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());
            foreach (WsTela ws in lsWsTela)
            {
                // Services marked PROCESSO get a menu link. Those with EXEC_ABRIR_TELA also run
                // once when the screen first opens, but not on postbacks.
                if (ws.PROCESSO)
                {
                    LinkButton btnopcaows = new LinkButton();
                    btnopcaows.ID = string.Format("btnOpcWs{0}", ws.COD);
                    btnopcaows.Text = ws.NOME;
                    btnopcaows.Click += new EventHandler(btnOpcaoWs_Click);
                    btnopcaows.Attributes.Add("COD", ws.COD.ToString());
                    HtmlGenericControl li = new HtmlGenericControl("li");
                    li.Controls.Add(btnopcaows);
                    MenuOpcoes.Controls.Add(li);
                }
                if (ws.EXEC_ABRIR_TELA && !this.IsPostBack)
                    this.ExecutaProcessoWs("", ws, null, "upcontet");
            }
            // The options menu is hidden when the screen has neither an option nor a service.
            if (lsOpcoes.Count == 0 && lsWsTela.Count == 0)
            {
                pnlOpcoes.Visible = false;
            }


            // Search fields are read from the database once and taken from ViewState on later
            // requests.
            List<campo_tela> camposPesquisa = ViewState["camposPesquisa"] != null ? (List<campo_tela>)ViewState["camposPesquisa"] : new campo_tela().Get_allcamposFiltro(TELA.NOME_TB_MESTRE, "PESQUISA", CONNECTIONSTRING);

            ViewState["camposPesquisa"] = camposPesquisa;
            //Painel para pesquisa
            Panel pnlPesquisaMestre = MontaPainelPesquisa(camposPesquisa, TELA.NOME_TB_MESTRE, "", CONNECTIONSTRING);
            pnlPesquisaMestre.ID = "pnlPesquisa";
            pnlPesquisaMestre.CssClass = "";
            pnlPesquisaMestre.EnableViewState = true;
            pnlPesquisaMestre.ViewStateMode = ViewStateMode.Enabled;
            if (pnlPesquisaMestre != null && upPesquisa != null)
            {
                upPesquisa.ContentTemplateContainer.Controls.Add(pnlPesquisaMestre);
            }
            string selectMestre = string.Empty;
            string wherePesquisa = string.Empty;

            // The grid SELECT is built once and cached. On that first build WHERE is set to 1=0,
            // so the grid stays empty until a search runs.
            if (this.ViewState["SelectMestre"] != null)
            {
                selectMestre = this.ViewState["SelectMestre"].ToString();
            }
            else
            {
                if (!string.IsNullOrEmpty(TELA.NOME_TB_MESTRE))
                {
                    selectMestre = MontaSelectGrid(0, tipo_cadastro.Mestre, CONNECTIONSTRING, TELA.NOME_TB_MESTRE, "", false);
                    this.ViewState["SelectMestre"] = selectMestre;
                    this.ViewState["WHERE"] = " WHERE 1=0";
                }
            }
            if (this.ViewState["WHERE"] != null)
            {
                wherePesquisa = this.ViewState["WHERE"].ToString();

            }

            // The data source is reconfigured from ViewState on every request, reapplying the last
            // WHERE and filter expression, so a postback shows the same result set as the last
            // search.
            dsResultado.ConnectionString = CONNECTIONSTRING;
            dsResultado.SelectCommand = selectMestre + wherePesquisa;
            dsResultado.FilterExpression = Convert.ToString(this.ViewState["FILTRO"]);
            dsResultado.Filtering += new SqlDataSourceFilteringEventHandler(dsResultado_Filtering);

        }

        /// <summary>
        /// Doubles each single quote in string filter parameter values before SqlDataSource
        /// substitutes them into the quoted FilterExpression patterns; O'Neil becomes O''Neil and
        /// stays one literal. The keys are copied into a list first because the values are changed
        /// while looping.
        /// </summary>
        private void dsResultado_Filtering(object sender, SqlDataSourceFilteringEventArgs e)
        {
            foreach (object chave in new System.Collections.ArrayList(e.ParameterValues.Keys))
            {
                string valor = e.ParameterValues[chave] as string;
                if (valor != null)
                    e.ParameterValues[chave] = valor.Replace("'", "''");
            }
        }

        /// <summary>
        /// Marks the operation as an edit and loads the selected row. When the form is normally
        /// hidden, it is shown in place of the result list.
        /// </summary>
        protected void gvDados_SelectedIndexChanged(object sender, EventArgs e)
        {

            lblOperacao.Text = " - ALTERAÇÃO";
            SelectRegistro();
            if (!TELA.EXIBE_CADASTRO)
            {
                UpCadastroMestre.Visible = true;
                SelectRegistro();
                upResultado.Visible = false;
                UpGeral.Update();
            }


        }
        /// <summary>
        /// Handles cascading drop-downs. The changed list's CAMPOA and TABELA attributes name the
        /// child list, found by an ID of ddl followed by table and field: TABELA T with CAMPOA C
        /// gives ddlTC.
        /// </summary>
        protected override void ddl_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                string filtro = string.Empty;
                DropDownList ddl = (DropDownList)sender;
                string campoF = ddl.Attributes["CAMPOF"];
                string campoA = ddl.Attributes["CAMPOA"];
                string tabela = ddl.Attributes["TABELA"];

                // SelectedValue must be an integer; anything else throws and ends in
                // HandlerMessage.
                int codPai = ddl != null ? int.Parse(ddl.SelectedValue) : 0;
                string ddlNome = string.Format("ddl{0}{1}", tabela, campoA);

                DropDownList ddlContinuo = (DropDownList)FindCtr(UpCadastroMestre.Controls, ddlNome, new DropDownList(), false);
                // A child with PARAMETRO_FILTRO gets a parameterised filter. Each comma-separated
                // name=fieldId pair reads that field's current value: @UF=txtUF with txtUF holding
                // SP adds @UF and SP to a flat name, value, name, value array. An empty value
                // stops with an error naming the parameter.
                if (ddlContinuo.ID != null && !string.IsNullOrEmpty(ddlContinuo.Attributes["PARAMETRO_FILTRO"]))
                {
                    //carrega a ficha de campos seguinte
                    string parametros = ddlContinuo.Attributes["PARAMETRO_FILTRO"];
                    filtro = ddlContinuo.Attributes["FILTRO"];
                    List<object> valores = new List<object>();
                    foreach (var par in parametros.Split(',').ToList())
                    {
                        string nomeParametro = par.Split('=')[0].Trim();
                        string idCampo = par.Split('=')[1].Trim();
                        string valor = GetValueCampo(UpCadastroMestre.Controls, idCampo);
                        if (string.IsNullOrEmpty(valor))
                        {
                            throw new Exception(string.Format("O parâmetro {0} está vazio", nomeParametro));
                        }
                        valores.Add(nomeParametro);
                        valores.Add(valor);
                    }
                    FiltraDrop(UpCadastroMestre.Controls, campoA, tabela, filtro, true, CONNECTIONSTRING, valores.ToArray());
                }
                //caso FILTRO preenchido
                else if (!string.IsNullOrEmpty(campoF) && !string.IsNullOrEmpty(campoA) && !string.IsNullOrEmpty(tabela))
                {
                    //obtem a ficha de campos da Ddl pai
                    if (codPai > 0)
                        filtro = string.Format("{0} = {1}", campoF, codPai);
                    // Used when CAMPOF, CAMPOA and TABELA are all set and the child has no
                    // PARAMETRO_FILTRO. The child is filtered by CAMPOF equal to the parent's
                    // code, so CAMPOF UF with value 3 gives UF = 3. A code of 0 or less leaves the
                    // filter empty.
                    FiltraDrop(UpCadastroMestre.Controls, campoA, tabela, filtro, true, CONNECTIONSTRING);
                }

                // A list with CODCAMPO also runs its configured event against the form panel.
                string codCampo = ddl.Attributes["CODCAMPO"];
                if (!string.IsNullOrEmpty(codCampo))
                    ExecutaEvento(codCampo, ref upcontet);



            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);
            }
        }


        #region botões
        protected void btnOpcao_Click(object sender, EventArgs e)
        {
            try
            {
                // The option is fetched again by its code. SALVAR_ANTES and SALVAR_DEPOIS save the
                // form without a message before or after the option's action runs.
                string codItem = ((LinkButton)sender).Attributes["COD"];
                OpcoesTela opc = new OpcoesTela().Get_OpcaoTela(codItem, CONNECTIONSTRING);

                if (opc.SALVAR_ANTES)
                    SalvarMetre(false);
                this.ExecutaOpcaoTela(opc, TELA.NOME_TB_MESTRE, ref upcontet);
                if (opc.SALVAR_DEPOIS)
                    SalvarMetre(false);

            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);

            }


        }
        protected void btnSalvar_Click(object sender, EventArgs e)
        {
            this.SalvarMetre();
        }
        protected void btnExcluir_Click(object sender, EventArgs e)
        {
            // Photo file names are collected before deleting because the form is cleared
            // afterwards. The files are removed only once the record delete succeeds.
            List<string> nomeArquivos = new List<string>();
            foreach (ficha_tab_campos fichamestre in TELA.FICHASCAMPOSMESTRE)
            {
                foreach (var campo in fichamestre.CAMPOS)
                {
                    if (campo.TIPO_CAMPO == (int)tipo_campo.FOTO)
                    {
                        // A photo field's image control is found by an ID of imgup followed by
                        // table and field name, and its ValorSalvo attribute holds the stored file
                        // name.
                        Image img = (Image)FindCtr(upcontet.Controls, string.Format("imgup{0}{1}", TELA.NOME_TB_MESTRE, campo.NOME_CAMPO), new Image(), false);
                        if (img.Attributes.Count > 0)
                            nomeArquivos.Add(img.Attributes["ValorSalvo"]);
                    }
                }
            }

            if (ExcluirRegistroV2(ref upcontet, TELA.NOME_TB_MESTRE, CONNECTIONSTRING))
            {

                // Names are joined with commas and the trailing comma is removed, so a.jpg and
                // b.jpg become a.jpg,b.jpg. Nothing is deleted when no name was collected.
                string nomeArquivosApagar = "";
                foreach (string nome in nomeArquivos)
                {
                    nomeArquivosApagar += nome + ",";
                }
                if (!string.IsNullOrEmpty(nomeArquivosApagar))
                {
                    nomeArquivosApagar = nomeArquivosApagar.Substring(0, nomeArquivosApagar.Length - 1);
                    new Arquivo().ApagaArquivos(nomeArquivosApagar, CONNECTIONSTRING);
                }
                // After a delete, the form is cleared, permissions reset to the empty-form state
                // and the grid reloaded. Services flagged EXEC_EXCLUIR_REGISTRO then run.
                LimpaCamposTelaV2(ref upcontet, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
                SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.LimparTela, "");
                CarregaResultado(tipo_cadastro.Mestre);
                if (!TELA.EXIBE_CADASTRO)
                {
                    UpCadastroMestre.Visible = false;
                    upResultado.Visible = true;
                    UpGeral.Update();
                }
                List<WsTela> lsWsTela = new WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());
                foreach (WsTela ws in lsWsTela)
                {
                    if (ws.EXEC_EXCLUIR_REGISTRO)
                        this.ExecutaProcessoWs("", ws, null, "upcontet");
                }
            }
        }

        protected void btnNovo_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// This and the handlers below only swap which panel is visible and refresh the outer
        /// UpGeral, so the change reaches the browser on an update panel postback.
        /// </summary>
        protected void btnFechar_Click(object sender, EventArgs e)
        {
            UpCadastroMestre.Visible = false;
            upResultado.Visible = true;
            UpGeral.Update();
        }
        protected void btnFecharFiltro_Click(object sender, EventArgs e)
        {
            UpContentPesquisa.Visible = false;
            upResultado.Visible = true;
            UpGeral.Update();
        }
        protected void btnFiltro_Click(object sender, EventArgs e)
        {
            UpContentPesquisa.Visible = true;
            upResultado.Visible = false;
            UpGeral.Update();
        }
        /// <summary>
        /// Clears the search criteria, reloads the grid with only the screen filter and returns to
        /// the result list.
        /// </summary>
        protected void btnLimpar_Click(object sender, EventArgs e)
        {
            Pesquisar(true, false);
            UpContentPesquisa.Visible = false;
            upResultado.Visible = true;
            UpGeral.Update();
        }
        protected void btnPesquisar_Click(object sender, EventArgs e)
        {
            Pesquisar(false, false);
            UpContentPesquisa.Visible = false;
            upResultado.Visible = true;
            UpGeral.Update();
        }

        /// <summary>
        /// Builds the WHERE clause and the filter expression, stores WHERE in ViewState and reloads
        /// the grid. Clearing gives an empty clause; a general search matches the text against
        /// every grid column; otherwise the criteria come from the search panel. FiltroDados is
        /// always added, joined with AND when other criteria exist.
        /// </summary>
        private void Pesquisar(bool limpar = false, bool BuscaGeral = false)
        {
            try
            {

                //Define pesquisa para limpar
                string query = "";
                string ExpressaoFiltro = "";

                //Caso seja para limpar a pesquisa
                if (limpar)
                {
                    query = "";
                    ExpressaoFiltro = "";
                }
                //Caso seja pequisa geral
                else if (BuscaGeral)
                {
                    // SqlDataSource fills the {0} placeholders from its filter parameters. With
                    // columns COD, NOME and CIDADE the expression becomes the COD test OR the NOME
                    // test OR the CIDADE test, each converting the column to text and matching
                    // %value%.
                    ExpressaoFiltro = "CONVERT([COD],'System.String') LIKE '%{0}%'";
                    // Before the grid has ever been bound there is no header row to read columns
                    // from, so it is bound once with an empty WHERE.
                    if (gvDados.HeaderRow == null)
                    {
                        this.ViewState["WHERE"] = "";
                        this.CarregaResultado(tipo_cadastro.Mestre);
                    }
                    if (gvDados.HeaderRow != null)
                    {
                        foreach (TableCell cell in gvDados.HeaderRow.Cells)
                        {
                            string campo = ((DataControlFieldCell)cell).ContainingField.SortExpression;
                            if (!string.IsNullOrEmpty(campo) && !campo.Equals("COD"))
                                ExpressaoFiltro += " OR CONVERT([" + campo + "],'System.String') LIKE " + "'%{0}%'";
                        }
                    }

                }
                //Caso seja pesquisa por critérios
                else
                {
                    query = MontaPesquisa(ref upPesquisa, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
                }
                if (!string.IsNullOrEmpty(FiltroDados))
                {
                    query += (!string.IsNullOrEmpty(query.Trim()) ? "AND " : "") + FiltroDados;
                }
                if (!string.IsNullOrEmpty(query))
                {
                    query = " WHERE " + query;
                }
                // In a general search WHERE holds at most the screen filter, so the text is
                // matched by the filter expression over every row that filter allows.
                ViewState["WHERE"] = query;
                CarregaResultado(tipo_cadastro.Mestre, ExpressaoFiltro);
            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);
            }


        }
        /// <summary>
        /// Only the master case is handled. The cached SELECT is joined with the stored WHERE, and
        /// the filter expression is saved in ViewState so AddControls reapplies it on the next
        /// request; binding then refreshes the result panel.
        /// </summary>
        private void CarregaResultado(tipo_cadastro tipoCadastro, string ExpressaoFiltro = "")
        {
            try
            {
                if (tipoCadastro == tipo_cadastro.Mestre)
                {
                    string selectMestre = string.Empty;
                    string wherePesquisa = string.Empty;
                    if (this.ViewState["SelectMestre"] != null)
                    {
                        selectMestre = this.ViewState["SelectMestre"].ToString();

                    }
                    if (this.ViewState["WHERE"] != null)
                    {
                        wherePesquisa = this.ViewState["WHERE"].ToString();
                    }
                    dsResultado.SelectCommand = selectMestre + wherePesquisa;
                    dsResultado.ConnectionString = CONNECTIONSTRING;
                    dsResultado.FilterExpression = ExpressaoFiltro;
                    this.ViewState["FILTRO"] = ExpressaoFiltro;
                    gvDados.DataBind();
                    upResultado.Update();
                }
            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Runs the field's configured event when CODCAMPO is set, and always refreshes the form
        /// panel so its values are sent back.
        /// </summary>
        protected override void TextBox_TextChanged(object sender, EventArgs e)
        {

            string codCampo = ((TextBox)sender).Attributes["CODCAMPO"];
            if (!string.IsNullOrEmpty(codCampo))
                ExecutaEvento(codCampo, ref upcontet);
            upcontet.Update();
        }

        #endregion

        #region Metodos da Classe

        /// <summary>
        /// Saves the form. Photo names are read before and after the save and paired by position.
        /// An old name that is not empty and differs from the new one has its file deleted, so
        /// replacing a picture removes the previous file.
        /// </summary>
        private void SalvarMetre(bool ExibirMsg = true)
        {
            try
            {
                List<string> nomeArquivos = new List<string>();
                foreach (ficha_tab_campos fichamestre in TELA.FICHASCAMPOSMESTRE)
                {
                    foreach (var campo in fichamestre.CAMPOS)
                    {
                        if (campo.TIPO_CAMPO == (int)tipo_campo.FOTO)
                        {
                            Image img = (Image)FindCtr(upcontet.Controls, string.Format("imgup{0}{1}", TELA.NOME_TB_MESTRE, campo.NOME_CAMPO), new Image(), false);
                            if (img.Attributes.Count > 0)
                                nomeArquivos.Add(img.Attributes["ValorSalvo"]);
                        }
                    }
                }

                // Everything in the following block runs only when the returned record code is
                // positive.
                int cod = SalvaValoresV2(ref upcontet, TELA.NOME_TB_MESTRE, this.USUARIOINFO.COD, CONNECTIONSTRING, ExibirMsg, false);
                if (cod > 0)
                {
                    if (nomeArquivos.Count > 0)
                    {
                        string nomeArquivosApagar = "";
                        List<string> nomeArquivosaposal = new List<string>();
                        foreach (ficha_tab_campos fichamestre in TELA.FICHASCAMPOSMESTRE)
                        {
                            foreach (var campo in fichamestre.CAMPOS)
                            {
                                if (campo.TIPO_CAMPO == (int)tipo_campo.FOTO)
                                {
                                    Image img = (Image)FindCtr(upcontet.Controls, string.Format("imgup{0}{1}", TELA.NOME_TB_MESTRE, campo.NOME_CAMPO), new Image(), false);
                                    if (img.Attributes.Count > 0)
                                        nomeArquivosaposal.Add(img.Attributes["ValorSalvo"]);
                                }
                            }
                        }
                        // The two lists line up because both passes walk the same TELA groups and
                        // photo fields in the same order.
                        for (int i = 0; i < nomeArquivos.Count; i++)
                        {
                            if (nomeArquivos[i] != nomeArquivosaposal[i] && !string.IsNullOrEmpty(nomeArquivos[i]))
                            {
                                nomeArquivosApagar += nomeArquivos[i] + ",";
                            }
                        }
                        if (!string.IsNullOrEmpty(nomeArquivosApagar))
                        {
                            nomeArquivosApagar = nomeArquivosApagar.Substring(0, nomeArquivosApagar.Length - 1);
                            new Arquivo().ApagaArquivos(nomeArquivosApagar, CONNECTIONSTRING);
                        }
                    }
                    // The saved record is reloaded into the form, and permissions switch to update
                    // mode. With FECHAR_CADASTRO the form closes back to the result list.
                    SetaValoresV2(ref upcontet, cod, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
                    SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.Update, "");
                    if (TELA.FECHAR_CADASTRO)
                    {
                        UpCadastroMestre.Visible = false;
                        upResultado.Visible = true;
                        UpGeral.Update();
                    }


                    List<WsTela> lsWsTela = new WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());
                    foreach (WsTela ws in lsWsTela)
                    {
                        if (ws.EXEC_SALVAR_REGISTRO)
                            this.ExecutaProcessoWs("", ws, null, "upcontet");
                    }
                }
                // The grid reloads even when nothing was saved.
                CarregaResultado(tipo_cadastro.Mestre);
                if (cod > 0) {
                    // Each screen event calls this page's public SendMail method through
                    // reflection. With USAREG the new code is appended, so PARAMETROS [a],[b] with
                    // code 42 becomes [a],[b],[42]. Brackets are then turned into spaces, the
                    // whole string is trimmed at its ends and split on commas, and any remaining
                    // SendMail parameters take their default values.
                    foreach (EventoTela ev in new EventoTela().Get_allEventos(TELA.COD, CONNECTIONSTRING))
                    {
                        if (ev.USAREG)
                        {
                            ev.PARAMETROS += string.Format(",[{0}]", cod.ToString().Trim());
                        }
                        var parametros = ev.PARAMETROS.Replace('[', ' ').Replace(']', ' ').Trim().Split(',');
                        System.Reflection.MethodInfo envio = this.GetType().GetMethod("SendMail");
                        //sem o registro, o parâmetro opcional vai com seu valor padrão
                        envio.Invoke(this, parametros.Cast<object>().Concat(envio.GetParameters().Skip(parametros.Length).Select(p => p.DefaultValue)).ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);
            }
        }
        /// <summary>
        /// Loads the row selected in gvDados into the form by its COD data key, passing code 0 when
        /// the grid has no rows. Services flagged EXEC_EDITAR_REGISTRO run afterwards.
        /// </summary>
        public void SelectRegistro()
        {
            try
            {
                int cod = gvDados.Rows.Count > 0 ? Convert.ToInt32(gvDados.DataKeys[gvDados.SelectedIndex].Values["COD"]) : 0;
                SetaValoresV2(ref upcontet, cod, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
                SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.Update, "");

                List<WsTela> lsWsTela = new WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());
                foreach (WsTela ws in lsWsTela)
                {
                    if (ws.EXEC_EDITAR_REGISTRO)
                        this.ExecutaProcessoWs("", ws, null, "upcontet");
                }

            }
            catch (Exception ex)
            {
                HandlerMessage(ex.Message);
            }
        }
        /// <summary>
        /// Prepares the form for an insert: clears it, sets empty-form permissions and shows it in
        /// place of the result list. Services flagged EXEC_INSERIR_REGISTRO then run.
        /// </summary>
        public void NovoRegistro()
        {
            lblOperacao.Text = " - INCLUSÃO";
            LimpaCamposTelaV2(ref upcontet, TELA.NOME_TB_MESTRE, CONNECTIONSTRING);
            SetaPermissoes(ref UpCadastroMestre, tipo_cadastro.Mestre, tipo_acao.LimparTela, "");
            UpCadastroMestre.Visible = true;
            upResultado.Visible = false;
            UpGeral.Update();
            List<WsTela> lsWsTela = new WsTela().GetServicosTela(CONNECTIONSTRING, TELA.COD.ToString());
            foreach (WsTela ws in lsWsTela)
            {
                if (ws.EXEC_INSERIR_REGISTRO)
                    this.ExecutaProcessoWs("", ws, null, "upcontet");
            }
        }

        /// <summary>
        /// The text is placed in txtPesquisa before the general search runs.
        /// </summary>
        public void Busca(string busca)
        {
            txtPesquisa.Text = busca;
            this.upResultado.Update();
            this.Pesquisar(false, true);
        }
        public void BuscaAvancada()
        {
            this.UpContentPesquisa.Visible = true;
            this.upResultado.Visible = false;
            UpGeral.Update();
        }
        /// <summary>
        /// Empties the search box and the criteria, then returns to the result list.
        /// </summary>
        public void LimpaBusca()
        {
            txtPesquisa.Text = "";
            this.Pesquisar(true, false);
            this.UpContentPesquisa.Visible = false;
            this.upResultado.Visible = true;
            UpGeral.Update();
        }
        /// <summary>
        /// Forwards the same sender and arguments to btnExportar_Click.
        /// </summary>
        public void ExportarDados(object sender, EventArgs e)
        {
            this.btnExportar_Click(sender, e);
        }

        #endregion
    }
}
