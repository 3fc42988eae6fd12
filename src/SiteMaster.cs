/*
 * Builds the site's master layout for each request. It picks the database for the session's
 * client, loads the system configuration and the signed-in user, and fills the navigation with one
 * accordion pane for each top-level menu that has something to show. OnInit must run before
 * Page_Load, because it sets the connectionString and CONFSISTEMA that Page_Load and the menu
 * builders read. Data is shared across requests through the Session keys CLIENTE, UsuarioInfo,
 * CONFSISTEMA, MENUSPAI and TELADEFAULT. Each menu link carries a t value holding its pane's
 * 1-based position, which the next request turns back into the selected pane or tab. Loading
 * errors go to a fresh BaseMaster's HandlerMessage.
 */
using System;
using System.Configuration;
using AjaxControlToolkit;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Gestor.Classes;

namespace Gestor
{
    public class SiteMaster : BaseMaster
    {        
        /// <summary>
        /// Defaults to the BDGESTOR connection string; OnInit replaces it when the session names a
        /// client.
        /// </summary>
        string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
        /// <summary>
        /// Signed-in user, read from Session["UsuarioInfo"] in OnInit and looked up in Page_Load
        /// when absent.
        /// </summary>
        Usuario UsuarioInfo;
        /// <summary>
        /// Link to the screen flagged as default, or an empty string; set in OnInit by
        /// GetTelaDefault.
        /// </summary>
        public string telaDefault;
        /// <summary>
        /// System configuration, which supplies the site title, the logo file name and SCRIPT_CSS.
        /// </summary>
        Sistema ConfSistema;

        /// <summary>
        /// Top-level menus, those whose MENU_PAI is null, cached in Session["MENUSPAI"].
        /// </summary>
        List<menu> menusPai;

        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected ContentPlaceHolder HeadContent;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected ToolkitScriptManager tsm;
        protected ModalPopupExtender modalloding1;
        protected Panel pnlLoading;
        protected Image imgAguarde;
        protected System.Web.UI.UpdatePanel upHeader;
        protected ImageButton imgLogo;
        protected Label lbl_tituloSite;
        protected LoginView HeadLoginView;
        protected TabContainer TabMenu;
        protected Accordion AccordionMenu;
        protected System.Web.UI.UpdatePanel upContetPlaceHolder;
        protected ContentPlaceHolder MainContent;

        public List<menu> MENUSPAI
        {
            get { return menusPai; }
            set { menusPai = value; }
        }
        public Usuario USUARIOINFO
        {
            get { return UsuarioInfo; }
            set { UsuarioInfo = value; }
        }
        public Sistema CONFSISTEMA
        {
            get { return ConfSistema; }
            set { ConfSistema = value; }
        }
        protected override void OnInit(EventArgs e)
        {
            // Session["CLIENTE"] holds the name of a connection string entry, so every query after
            // this point in the request reads that client's database.
            string cliente = (string)this.Session["CLIENTE"];
            if (!string.IsNullOrEmpty(cliente))
            {
                connectionString = ConfigurationManager.ConnectionStrings[cliente].ToString();
            }
            // Runs after the client connection string is chosen, so the default screen is looked
            // up in the database the session uses.
            telaDefault = GetTelaDefault();

            USUARIOINFO = (Usuario)this.Session["UsuarioInfo"];
            // Loads the system configuration from the database chosen above and publishes it in
            // Session["CONFSISTEMA"]; Page_Load reads NOME and LOGO from it.
            if (this.CONFSISTEMA == null)
            {
                CONFSISTEMA = new Sistema();
                CONFSISTEMA.GetConfiguracao(connectionString);
                this.Session["CONFSISTEMA"] = CONFSISTEMA;
            }
            // SCRIPT_CSS is registered as script with tags added: once through ClientScript for
            // full page loads, and once through ScriptManager so partial UpdatePanel postbacks
            // also run it.
            if (!string.IsNullOrEmpty(CONFSISTEMA.SCRIPT_CSS))
            {                
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Estilo", CONFSISTEMA.SCRIPT_CSS, true);
                System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "Estilo", CONFSISTEMA.SCRIPT_CSS, true);
            }
            
            base.OnInit(e);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // An empty NOME or LOGO leaves the title and logo from the markup in place.
                if (!string.IsNullOrEmpty(CONFSISTEMA.NOME))
                {
                    lbl_tituloSite.Text = CONFSISTEMA.NOME;
                }
                if (!string.IsNullOrEmpty(CONFSISTEMA.LOGO))
                {
                    // LOGO is a file name inside the arquivos folder, e.g. logo.png gives
                    // ~/arquivos/logo.png.
                    imgLogo.ImageUrl = string.Format("~/arquivos/{0}", CONFSISTEMA.LOGO);
                }

                // A session with no cached user looks it up by the authenticated identity name. An
                // unknown login is redirected to login.aspx; a known one is cached for later
                // requests.
                if (this.USUARIOINFO == null)
                {
                    string login = System.Web.HttpContext.Current.User.Identity.Name.ToString();
                    this.USUARIOINFO = new Usuario().Get_Usuario(login, connectionString);
                    if (this.USUARIOINFO == null)
                    {
                        Response.Redirect("~/login.aspx");
                    }
                    else
                    {
                        this.Session["UsuarioInfo"] = this.USUARIOINFO;
                    }
                }

                // The menu is built after the user is resolved, because its filters use
                // USUARIOINFO.COD and USUARIO.
                CarregaMenuAccordionPane();
            }
            catch (Exception erro)
            {                
                BaseMaster bm = new BaseMaster() { Page = this.Page };
                bm.HandlerMessage(erro.Message);
            }
        }
        /// <summary>
        /// Builds the navigation as TabMenu tabs, each a TabPanel holding a horizontal Menu. A
        /// tab's entries come from four sources in this order: screens, RPT reports, HTML reports
        /// and menu items. At the end, the tab named by the t query value is selected.
        /// </summary>
        void CarregaMenu()
        {
            try
            {
                WebUtil _utils = new WebUtil();
                // Tabs are built on the first request, or on any postback where the tab container
                // arrives empty.
                if (!this.IsPostBack || TabMenu.Tabs.Count == 0)
                {
                    MENUSPAI = (List<menu>)this.Session["MENUSPAI"];
                    // Pages whose path contains Default always reload the top-level menus and
                    // refresh the cached list.
                    if (MENUSPAI == null || this.Page.AppRelativeVirtualPath.Contains("Default"))
                    {
                        MENUSPAI = new menu().Get_allMenus(connectionString, "MENU_PAI IS NULL");
                        this.Session["MENUSPAI"] = MENUSPAI;
                    }

                    short cont = 0;
                    // The tela query value picks the entry to mark as selected; when absent it is
                    // 0, and a non-numeric value throws into the catch.
                    int telaAtual = string.IsNullOrEmpty(this.Request["tela"]) ? 0 : int.Parse(this.Request["tela"]);
                    foreach (menu m in MENUSPAI)
                    {
                        string fltrTelas = string.Format("MENU = {0}", m.COD);                        
                        // Non-admin users see only the screens granted to their code in
                        // ZCONTROLE_ACESSO, with the menu filter nested in the subquery. For
                        // example, user 7 and menu 3 give COD IN(SELECT COD_TELA ... WHERE
                        // COD_USUARIO = 7 AND MENU = 3).
                        string fltrTelasUser = string.Format(@"COD IN(SELECT COD_TELA FROM ZCONTROLE_ACESSO 
                                                    WHERE COD_USUARIO = {0} AND {1})", USUARIOINFO.COD, fltrTelas);

                        List<Tela> telasPai;
                        // The user named exactly ADMIN, compared case-sensitively, gets every
                        // screen of the menu without the access filter.
                        if (USUARIOINFO.USUARIO.Equals("ADMIN"))
                        {
                            telasPai = new Tela().Get_alltelas(connectionString, fltrTelas);
                        }
                        else
                        {
                            telasPai = new Tela().Get_alltelas(connectionString, fltrTelasUser);
                        }

                        string NomeTab = _utils.TrocaCaracter(m.NOME);
                        // cont++ gives this tab the current count as its TabIndex and leaves cont
                        // one higher, so the links below carry the tab's 1-based position. For
                        // example, the first tab shown has TabIndex 0 and links with t=1.
                        TabPanel t = new TabPanel() { ID = string.Format("tab_{0}", NomeTab), HeaderText = m.NOME, TabIndex = cont++ };
                        Menu menu = new Menu()
                        {
                            ID = string.Format("m{0}", NomeTab),
                            CssClass = "menu",
                            PathSeparator = '-',
                            EnableViewState = true,
                            RenderingMode = MenuRenderingMode.Table,
                            IncludeStyleBlock = true,
                            Orientation = System.Web.UI.WebControls.Orientation.Horizontal
                        };
                        
                        if (telasPai.Count > 0)
                        {
                            foreach (Tela tl in telasPai)
                            {
                                MenuItem mi = new MenuItem();
                                // Capitalizes the first letter and lowers the rest, e.g. CADASTRO
                                // DE CLIENTES becomes Cadastro de clientes; an empty name makes
                                // Substring throw into the catch.
                                mi.Text = tl.NOME.ToUpper().Substring(0, 1) + tl.NOME.ToLower().Substring(1, tl.NOME.Length - 1);
                                // TIPO_TELA 1 links to the master form and 2 to the master-detail
                                // form; any other type leaves the item without a link.
                                if (tl.TIPO_TELA.Equals(1))
                                {
                                    mi.NavigateUrl = string.Format("~/CadastroMestreA.aspx?tela={0}&t={1}", tl.COD,cont);
                                }
                                else if (tl.TIPO_TELA.Equals(2))
                                {
                                    mi.NavigateUrl = string.Format("~/CadastroMestreDetalheA.aspx?tela={0}&t={1}", tl.COD,cont);
                                }
                                mi.Value = tl.NOME;
                                mi.ToolTip = string.Format("{0}", tl.NOME.ToUpper().Substring(0, 1) + tl.NOME.ToLower().Substring(1, tl.NOME.Length - 1));

                                menu.Items.Add(mi);
                                // Marks the entry whose COD equals the tela query value.
                                if (telaAtual == tl.COD)
                                {
                                    mi.Selected = true;
                                }
                            }
                        }
                        // RPT and HTML reports are listed here with no per-user filter, and each
                        // opens in a new window.
                        List<RelatorioRPT> relatorios = new RelatorioRPT().Get_RelatorioRPT(connectionString, string.Format("MENU={0}", m.COD));
                        foreach (RelatorioRPT r in relatorios)
                        {
                            MenuItem mi = new MenuItem();
                            string nomemi = r.DESCRICAO.ToUpper().Substring(0, 1) + r.DESCRICAO.ToLower().Substring(1, r.DESCRICAO.Length - 1);
                            mi.Text = nomemi;
                            mi.NavigateUrl = string.Format("~/relatorio.aspx?rpt={0}", r.COD);
                            mi.Value = r.DESCRICAO;
                            mi.ToolTip = nomemi;
                            mi.Target = "_blank";
                            menu.Items.Add(mi);
                        }

                        List<RelatorioHtml> relatoriosHtml = new RelatorioHtml().GetRelatorios(connectionString, string.Format("R.MENU={0}", m.COD));
                        foreach (RelatorioHtml r in relatoriosHtml)
                        {
                            MenuItem mi = new MenuItem();
                            string nomemi = r.NOME.ToUpper().Substring(0, 1) + r.NOME.ToLower().Substring(1, r.NOME.Length - 1);
                            mi.Text = nomemi;
                            mi.NavigateUrl = string.Format("~/RelatorioTela.aspx?rpt={0}", r.COD);
                            mi.Value = r.NOME;
                            mi.ToolTip = nomemi;
                            mi.Target = "_blank";
                            menu.Items.Add(mi);
                        }

                        List<menuItem> itensmenu = new List<menuItem>();
                        // ADMIN passes 0 as the user code to Get_allMenuItens; other users pass
                        // their own COD.
                        if (USUARIOINFO.USUARIO.Equals("ADMIN"))
                        {
                            itensmenu = new menuItem().Get_allMenuItens(0, connectionString, string.Format("MENU_PAI={0}", m.COD));
                        }
                        else
                        {
                            itensmenu = new menuItem().Get_allMenuItens(USUARIOINFO.COD, connectionString, string.Format("MENU_PAI={0}", m.COD));
                        }
                        if (itensmenu.Count > 0)
                        {
                            foreach (menuItem mi in itensmenu)
                            {
                                MenuItem mt = new MenuItem();
                                mt.Text = mi.NOME.ToUpper().Substring(0, 1) + mi.NOME.ToLower().Substring(1, mi.NOME.Length - 1);
                                // Menu items go through Default.aspx, with their CONTROLE value
                                // passed as item.
                                mt.NavigateUrl = string.Format("~/Default.aspx?item={0}&t={1}", mi.CONTROLE, cont);
                                mt.Value = mi.NOME;
                                mt.ToolTip = string.Format("{0}", mi.NOME.ToUpper().Substring(0, 1) + mi.NOME.ToLower().Substring(1, mi.NOME.Length - 1));

                                menu.Items.Add(mt);
                                if (telaAtual == mi.COD)
                                {
                                    mt.Selected = true;
                                }
                            }
                        }
                        // Menus with nothing visible to this user get no tab, and give their position back.
                        if (telasPai.Count > 0 || relatorios.Count > 0 || relatoriosHtml.Count > 0 || itensmenu.Count > 0)
                        {
                            t.Controls.Add(menu);
                            TabMenu.Tabs.Add(t);
                        }
                        else
                        {
                            cont--;
                        }
                    }
                }
                // A t value of 1 or more selects tab t-1, matching the 1-based numbers written
                // into the links; when t is absent or 0, the current tab is kept.
                short tabIndex = string.IsNullOrEmpty(this.Request["t"]) ? (short)0 : short.Parse(this.Request["t"]);
                if (tabIndex > 0)
                {
                    TabMenu.ActiveTabIndex = Convert.ToInt16(tabIndex - 1);
                }
            }
            catch (Exception erro)
            {
                BaseMaster bm = new BaseMaster() { Page = this.Page };
                bm.HandlerMessage(erro.Message);
            }
        }
        /// <summary>
        /// Builds the same navigation as CarregaMenu, but as AccordionMenu panes, each holding a
        /// vertical Menu under a label header; Page_Load calls this version. Here HTML reports are
        /// filtered per user, their links carry t, and a menu item may use a custom URL instead of
        /// Default.aspx.
        /// </summary>
        void CarregaMenuAccordionPane()
        {
            try
            {
                WebUtil _utils = new WebUtil();
                // As with the tabs, panes are built on the first request or whenever the accordion
                // arrives empty on a postback.
                if (!this.IsPostBack || AccordionMenu.Panes.Count == 0)
                {
                    MENUSPAI = (List<menu>)this.Session["MENUSPAI"];
                    if (MENUSPAI == null || this.Page.AppRelativeVirtualPath.Contains("Default"))
                    {
                        MENUSPAI = new menu().Get_allMenus(connectionString, "MENU_PAI IS NULL");
                        this.Session["MENUSPAI"] = MENUSPAI;
                    }

                    short cont = 0;
                    int telaAtual = string.IsNullOrEmpty(this.Request["tela"]) ? 0 : int.Parse(this.Request["tela"]);
                    foreach (menu m in MENUSPAI)
                    {
                        string fltrTelas = string.Format("MENU = {0}", m.COD);
                        string fltrTelasUser = string.Format(@"COD IN(SELECT COD_TELA FROM ZCONTROLE_ACESSO 
                                                    WHERE COD_USUARIO = {0} AND {1})", USUARIOINFO.COD, fltrTelas);

                        List<Tela> telasPai;
                        if (USUARIOINFO.USUARIO.Equals("ADMIN"))
                        {
                            telasPai = new Tela().Get_alltelas(connectionString, fltrTelas);
                        }
                        else
                        {
                            telasPai = new Tela().Get_alltelas(connectionString, fltrTelasUser);
                        }

                        string NomeTab = _utils.TrocaCaracter(m.NOME);
                        // Same numbering as the tabs: the pane takes the count before the
                        // increment, and its links carry the count after it.
                        AccordionPane t = new AccordionPane() { ID = string.Format("tab_{0}", NomeTab), TabIndex = cont++ };
                        // Scroll bars on the content area keep long menus inside the pane.
                        t.ContentContainer.ScrollBars = ScrollBars.Both;

                        Label lbl = new Label()
                        {
                            Text = m.NOME
                        };
                        t.HeaderContainer.Controls.Add(lbl);

                        Menu menu = new Menu()
                        {
                            ID = string.Format("m{0}", NomeTab),
                            CssClass = "menu",
                            PathSeparator = '-',
                            EnableViewState = true,
                            RenderingMode = MenuRenderingMode.Table,
                            IncludeStyleBlock = true,
                            Orientation = System.Web.UI.WebControls.Orientation.Vertical
                        };

                        if (telasPai.Count > 0)
                        {
                            foreach (Tela tl in telasPai)
                            {
                                MenuItem mi = new MenuItem();
                                mi.Text = tl.NOME.ToUpper().Substring(0, 1) + tl.NOME.ToLower().Substring(1, tl.NOME.Length - 1);
                                if (tl.TIPO_TELA.Equals(1))
                                {
                                    mi.NavigateUrl = string.Format("~/CadastroMestreA.aspx?tela={0}&t={1}", tl.COD, cont);
                                }
                                else if (tl.TIPO_TELA.Equals(2))
                                {
                                    mi.NavigateUrl = string.Format("~/CadastroMestreDetalheA.aspx?tela={0}&t={1}", tl.COD, cont);
                                }
                                mi.Value = tl.NOME;
                                mi.ToolTip = string.Format("{0}", tl.NOME.ToUpper().Substring(0, 1) + tl.NOME.ToLower().Substring(1, tl.NOME.Length - 1));

                                menu.Items.Add(mi);
                                if (telaAtual == tl.COD)
                                {
                                    mi.Selected = true;
                                }
                            }
                        }
                        List<RelatorioRPT> relatorios = new RelatorioRPT().Get_RelatorioRPT(connectionString, string.Format("MENU={0}", m.COD));
                        foreach (RelatorioRPT r in relatorios)
                        {
                            MenuItem mi = new MenuItem();
                            string nomemi = r.DESCRICAO.ToUpper().Substring(0, 1) + r.DESCRICAO.ToLower().Substring(1, r.DESCRICAO.Length - 1);
                            mi.Text = nomemi;
                            mi.NavigateUrl = string.Format("~/relatorio.aspx?rpt={0}", r.COD);
                            mi.Value = r.DESCRICAO;
                            mi.ToolTip = nomemi;
                            mi.Target = "_blank";
                            menu.Items.Add(mi);
                        }

                        // Non-admin users see only the HTML reports that GetRelatoriosUsuario
                        // returns for their code; ADMIN gets every HTML report of the menu.
                        List<RelatorioHtml> relatoriosHtml = null;
                        if (USUARIOINFO.USUARIO.Equals("ADMIN"))
                        {
                            relatoriosHtml = new RelatorioHtml().GetRelatorios(connectionString, string.Format("R.MENU={0}", m.COD));
                        }
                        else
                        {
                            relatoriosHtml = new RelatorioHtml().GetRelatoriosUsuario(USUARIOINFO.COD, connectionString, string.Format("R.MENU={0}", m.COD));
                        }
                        foreach (RelatorioHtml r in relatoriosHtml)
                        {
                            MenuItem mi = new MenuItem();
                            string nomemi = r.NOME.ToUpper().Substring(0, 1) + r.NOME.ToLower().Substring(1, r.NOME.Length - 1);
                            mi.Text = nomemi;
                            // These links carry t, so a page that opens under this master selects
                            // the same pane.
                            mi.NavigateUrl = string.Format("~/RelatorioTela.aspx?rpt={0}&t={1}", r.COD,cont);
                            mi.Value = r.NOME;
                            mi.ToolTip = nomemi;
                            mi.Target = "_blank";
                            menu.Items.Add(mi);
                        }

                        List<menuItem> itensmenu = new List<menuItem>();
                        if (USUARIOINFO.USUARIO.Equals("ADMIN"))
                        {
                            itensmenu = new menuItem().Get_allMenuItens(0, connectionString, string.Format("MENU_PAI={0}", m.COD));
                        }
                        else
                        {
                            itensmenu = new menuItem().Get_allMenuItens(USUARIOINFO.COD, connectionString, string.Format("MENU_PAI={0}", m.COD));
                        }
                        if (itensmenu.Count > 0)
                        {
                            foreach (menuItem mi in itensmenu)
                            {
                                MenuItem mt = new MenuItem();
                                mt.Text = mi.NOME.ToUpper().Substring(0, 1) + mi.NOME.ToLower().Substring(1, mi.NOME.Length - 1);
                                // CONTROLE takes precedence over URL_CUSTOM; an item with neither
                                // gets no link.
                                if (!string.IsNullOrEmpty(mi.CONTROLE))
                                {
                                    mt.NavigateUrl = string.Format("~/Default.aspx?item={0}&t={1}", mi.CONTROLE, cont);
                                }
                                else if (!string.IsNullOrEmpty(mi.URL_CUSTOM))
                                {
                                    // URL_CUSTOM is used as given, with no t value, so no pane is
                                    // preselected on arrival.
                                    mt.NavigateUrl = mi.URL_CUSTOM;
                                }
                                mt.Value = mi.NOME;
                                mt.ToolTip = string.Format("{0}", mi.NOME.ToUpper().Substring(0, 1) + mi.NOME.ToLower().Substring(1, mi.NOME.Length - 1));

                                menu.Items.Add(mt);
                                if (telaAtual == mi.COD)
                                {
                                    mt.Selected = true;
                                }
                            }
                        }
                        // Menus with nothing visible to this user get no pane, and give their position back.
                        if (telasPai.Count > 0 || relatorios.Count > 0 || relatoriosHtml.Count > 0 || itensmenu.Count > 0)
                        {
                            t.ContentContainer.Controls.Add(menu);
                            AccordionMenu.Panes.Add(t);
                        }
                        else
                        {
                            cont--;
                        }
                    }
                }
                // The same 1-based rule as the tabs applies: t=2 opens the pane at index 1.
                short selectedIndex = string.IsNullOrEmpty(this.Request["t"]) ? (short)0 : short.Parse(this.Request["t"]);
                if (selectedIndex > 0)
                {
                    AccordionMenu.SelectedIndex = (selectedIndex - 1);
                }
            }
            catch (Exception erro)
            {
                BaseMaster bm = new BaseMaster() { Page = this.Page };
                bm.HandlerMessage(erro.Message);
            }
        }
        /// <summary>
        /// Returns the link to the screen flagged TELA_DEFAULT=1, or an empty string, and looks
        /// only when the TELA_DEFAULT lookup on ZTELA yields a non-null NOME_CAMPO. A found result
        /// is cached in Session["TELADEFAULT"]. When no screen has a COD above 0, nothing is
        /// cached, so the query runs again on later requests.
        /// </summary>
        string GetTelaDefault()
        {
            string retorno = "";
            if (new campo_tela().Get_campoByNome("TELA_DEFAULT","ZTELA", connectionString).NOME_CAMPO != null)
            {
                if (this.Session["TELADEFAULT"] == null)
                {
                    Tela t = new Classes.Tela().Get_tela(0, connectionString, "TELA_DEFAULT=1");
                    if (t.COD > 0)
                    {
                        // A default screen whose TIPO_TELA is neither 1 nor 2 caches an empty
                        // string, which later requests reuse.
                        if (t.TIPO_TELA.Equals(1))
                        {
                            retorno = string.Format("~/CadastroMestreA.aspx?tela={0}", t.COD);
                        }
                        else if (t.TIPO_TELA.Equals(2))
                        {
                            retorno = string.Format("~/CadastroMestreDetalheA.aspx?tela={0}", t.COD);
                        }
                        this.Session["TELADEFAULT"] = retorno;
                    }
                }
                else
                {
                    retorno = (string)this.Session["TELADEFAULT"];
                }
            }
            return retorno;
        }
        protected void TabMenu_ActiveTabChanged(object sender, EventArgs e)
        {

        }
    }
}
