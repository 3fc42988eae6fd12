/*
 * Search popup for the table named in TABELA. Each request rebuilds two dynamic areas: a detail
 * form (a Detalhes control with one tab per field group) and a filter panel built from the table's
 * search fields. It then restores the last query from ViewState onto dsResultado. The search
 * button turns the filter into SELECT plus WHERE, binds gvDados and shows the modal, and picking a
 * row loads that record into the detail form. Export and download open Export.aspx in a new
 * window, passing the query or the file bytes through session, and Show resets everything for a
 * fresh search.
 */
using Gestor.Classes;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
namespace Gestor.User_Controls {
    public partial class Pesquisa : System.Web.UI.UserControl {
        private string select;

        /// <summary>
        /// Extra SQL condition set by the host page; btnPesquisar_Click joins it to the user's
        /// filter with AND.
        /// </summary>
        private string filtro;

        /// <summary>
        /// Table name that drives every lookup here; it must be set before Page_Load, since
        /// AddControls and CriaCampos both read it.
        /// </summary>
        private string tabela;

        private string titulo;



        public  string TITULO{
            get { return titulo; }
            set { titulo = value; }
        }

        public  string TABELA{
            get { return tabela; }
            set { tabela = value; }
        }

        public  string FILTRO {
            get { return filtro; }
            set { filtro = value; }
        }



        public  string SELECT{
            get { return select; }
            set { select = value; }
        }

        /// <summary>
        /// Both builders run on every request, postbacks included, because dynamically added
        /// controls must be recreated for ASP.NET to restore their state and raise their events.
        /// AddControls must also have run before gvDados_SelectedIndexChanged fills the form.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            try {
                AddControls();
                CriaCampos();
            } catch (Exception ex) {
                new BaseMaster(){Page=this.Page}.HandlerMessage(ex.Message);
            }
        }

        private void AddControls() {
            try {
                Base _Principal = (Base)Page;
                Classes.tabela _Tabela = new tabela().Get_tabelaByName(TABELA, _Principal.CONNECTIONSTRING);
                // Fields with RESTRITO = 1 are left out; a NULL RESTRITO counts as not restricted.
                List<Classes.ficha_tab_campos> _fichasCampos = new Classes.ficha_tab_campos().Get_allfichas(_Tabela.COD, _Principal.CONNECTIONSTRING, "AND (C.RESTRITO <>1 OR C.RESTRITO IS NULL)");
                TabContainer _tabContainer = new TabContainer();
                _tabContainer.ID = "tbGeralMestre";
                _tabContainer.Visible = true;
                _tabContainer.ActiveTabIndex = 0;
                

                foreach (Classes.ficha_tab_campos _ficha in _fichasCampos) {
                    // Groups with no fields get no tab. Panel and tab IDs come from TrocaCaracter
                    // applied to the group name, so they stay the same across requests.
                    if (_ficha.CAMPOS.Count > 0) {
                        Panel _Painel = _Principal.MontaPainel(_ficha.CAMPOS, "upcontet", _Tabela.NOME, "salvarMestre", _Principal.CONNECTIONSTRING, false);
                        _Painel.ID = string.Format("pnlMestre{0}", _Principal.TrocaCaracter(_ficha.NOME));
                        _Painel.CssClass = "";
                        _Painel.EnableViewState = true;
                        _Painel.ViewStateMode = ViewStateMode.Enabled;
                        TabPanel _Panel = new TabPanel();
                        _Panel.ID = string.Format("tbPnlMestre{0}", _Principal.TrocaCaracter(_ficha.NOME));
                        _Panel.HeaderText = _ficha.NOME;
                        _Panel.Controls.Add(_Painel);
                        _tabContainer.Controls.Add(_Panel);

                        // In the group named FOTOS, in any letter case, each field's upload button
                        // (ID fup{TABELA}{NOME_CAMPO}btn) is hidden. The ID check skips fields
                        // whose button FindCtr did not return with an ID.
                        if (_ficha.NOME.ToUpper().Equals("FOTOS")) {
                            foreach (campo_tela _Campos in _ficha.CAMPOS) {
                                Button _btnUpload = (Button)_Principal.FindCtr(_tabContainer.Controls,
                                    string.Format("fup{0}{1}btn", TABELA, _Campos.NOME_CAMPO), new Button(), false);
                                if (_btnUpload.ID != null) {
                                    _btnUpload.Visible = false;
                                }
                            }
                        }
                    }
                }
                
                // The detail form hosts the tab container, and its button panel and delete panel
                // are hidden, so here it only displays the selected record.
                ucDetalhe = (Detalhes)Page.LoadControl("~/User_Controls/Detalhes.ascx");
                ucDetalhe.TITULO = "CADASTRO";
                ucDetalhe.IDTABELA = _Tabela.COD;
                ucDetalhe.NOMETABELA=_Tabela.NOME;
                ucDetalhe.connectionString = _Principal.CONNECTIONSTRING;
                ucDetalhe.addControl(_tabContainer);
                Panel pnl = (Panel)_Principal.FindCtr(ucDetalhe.Controls, "pnlBotes", new Panel(), false);
                if (pnl.ID != null) {
                    pnl.Visible = false;
                }
                Panel _pnlExcluirDetalhe = (Panel)_Principal.FindCtr(ucDetalhe.Controls, "pnlExcluirDetalhe", new Panel(), false);
                if (_pnlExcluirDetalhe.ID != null) {
                    _pnlExcluirDetalhe.Visible = false;
                }
                upCadastro.ContentTemplateContainer.Controls.Add(ucDetalhe);
                upCadastro.Update();
            } catch (Exception ex) {
                new BaseMaster(){Page=this.Page}.HandlerMessage(ex.Message);
            }
        }

        protected void gvDados_SelectedIndexChanged(object sender, EventArgs e) {
            try {
                Base _Principal = (Base)Page;
                Classes.tabela _Tabela = new tabela().Get_tabelaByName(TABELA, _Principal.CONNECTIONSTRING);
                // The clicked row's COD is read from the grid's DataKeys, so gvDados must list COD
                // among its key names. SetaValoresV2 then fills the controls inside upCadastro
                // that AddControls created.
                int _Cod = Convert.ToInt32(gvDados.DataKeys[gvDados.SelectedIndex].Values["COD"]);
                _Principal.SetaValoresV2(ref this.upCadastro, _Cod, _Tabela.NOME, _Principal.CONNECTIONSTRING);
                upCadastro.Update();
                ucDetalhe.Show();
            } catch (Exception ex) {
                new BaseMaster(){Page=this.Page}.HandlerMessage(ex.Message);
            }
        }

        protected void btnPesquisar_Click(object sender, EventArgs e) {
            try {
                upResultado.Visible = true;
                Base _Principal = (Base)Page;

                SELECT = _Principal.MontaSelectGrid(0, tipo_cadastro.pesquisa, _Principal.CONNECTIONSTRING, TABELA);

                string WHERE = _Principal.MontaPesquisa(ref this.upPesquisa, TABELA, _Principal.CONNECTIONSTRING);

                // Example: an empty WHERE with FILTRO "ATIVO=1" gives " WHERE ATIVO=1". A
                // non-blank WHERE gets "AND " and FILTRO appended before the prefix is added.
                if (!string.IsNullOrEmpty(FILTRO)) {
                    WHERE = WHERE + (!string.IsNullOrEmpty(WHERE.Trim()) ? "AND " : "") + FILTRO;
                }
                if (!string.IsNullOrEmpty(WHERE)) {
                    WHERE = " WHERE " + WHERE;
                }

                // Both parts go to ViewState so that CriaCampos can rebuild the data source on
                // later postbacks and btnExportar_Click can reuse the filter.
                ViewState["WHERE"] = WHERE;
                ViewState["PESQUISA"] = SELECT;
                dsResultado.SelectCommand = SELECT + WHERE;
                dsResultado.ConnectionString = _Principal.CONNECTIONSTRING;
                gvDados.DataBind();
                upResultado.Update();
                mpePesquisa.Show();
            } catch (Exception ex) {
                new BaseMaster(){Page=this.Page}.HandlerMessage(ex.Message);
            }
        }

        protected void btnExportar_Click(object sender, EventArgs e) {
            Base _Principal = (Base)Page;
            // The export query is built with different options from the grid query and then given
            // the last search's WHERE, or none if no search has run. It is handed over in session
            // as selectExport and rel to the window opened on Export.aspx.
            string select = _Principal.MontaSelectGrid(0, tipo_cadastro.pesquisa, _Principal.CONNECTIONSTRING, TABELA, "", true);
            string where = string.Empty;

            string _Url = "/Export.aspx";
            if (ViewState["WHERE"] != null) {
                where = ViewState["WHERE"].ToString();
            }
            select += where;
            Session["selectExport"] = select;
            Session["rel"] = TABELA;
            string script = String.Format("window.open('{0}','', 'resizable=no, menubar=no,scrollbars=no,width=20,heigth=20' );", _Url);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "", script, true);
        }

        protected void Download_Click(object sender, EventArgs e) {
            try {
                 Base _Principal = new Base();
                
                Button _Btn = (Button)sender;
                string _URl = "";
                // The paired control is found by replacing "dow" in the button ID with "txt" or
                // "imgup". TP "LOCAL" sends the text box's file name; any other TP sends an image
                // held as a data URI.
                if (_Btn.Attributes["TP"].Equals("LOCAL")) {
                    TextBox _TxtBox = (TextBox)_Principal.FindCtr(this.Controls, _Btn.ID.Replace("dow", "txt"), new TextBox(), false);
                    _URl = string.Format("/Export.aspx?dow=1&tp={0}&fl={1}", _Btn.Attributes["TP"], HttpUtility.UrlEncode(_TxtBox.Text));
                } else {
                    Image _Img = (Image)_Principal.FindCtr(this.Controls, _Btn.ID.Replace("dow", "imgup"), new Image(), false);
                    //Var
                    byte[] _imageBytes;
                    string _FileName;

                    if (_Img.ID != null && !string.IsNullOrEmpty(_Img.ImageUrl)) {                       

                        // Example: an ImageUrl of "data:image/jpeg;base64,..." splits on ';' into
                        // "data:image/jpeg" and "base64,...". The type after '/' is "jpeg", so
                        // image imgupX yields the file name "X.jpeg", and the decoded bytes go to
                        // Session["imageBytes"].
                        string[] _ImgB64 =  _Img.ImageUrl.Split(';');
                        string _Tipo = _ImgB64[0].Split('/')[1];
                        _FileName = _Img.ID.Replace("imgup", "") + "." + _Tipo;
                        _imageBytes = Convert.FromBase64String(_ImgB64[1].Replace("base64,", ""));
                        _URl = string.Format("/Export.aspx?dow=1&tp={0}&fl={1}", _Btn.Attributes["TP"], _FileName);
                        Session["imageBytes"] = _imageBytes;
                    }
                }
                string script2 = String.Format("window.open('{0}','', 'resizable=no, menubar=no,scrollbars=no,width=10,heigth=10' );", HttpUtility.JavaScriptStringEncode(_URl));
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "", script2, true);

            } catch (Exception ex) {
                new BaseMaster(){Page=this.Page}.HandlerMessage(ex.Message);
            }
        }

        public void CriaCampos() {
            try {
                lblTituloPesquisa.Text = TITULO;
                Base _Principal = (Base)Page;
                // The search field list is read from the database only on the first request and is
                // taken from ViewState afterwards.
                List<campo_tela> _Campos =ViewState["camposPesquisa"]!=null? (List<campo_tela>) ViewState["camposPesquisa"]: new campo_tela().Get_allcamposFiltro(this.TABELA, "PESQUISA", _Principal.CONNECTIONSTRING);
                ViewState["camposPesquisa"] = _Campos;
                Panel _pnlPesquisa = _Principal.MontaPainelPesquisa(_Campos, this.TABELA, "", _Principal.CONNECTIONSTRING);
                _pnlPesquisa.ID = "pnlPesquisa";
                _pnlPesquisa.CssClass = "";
                _pnlPesquisa.EnableViewState = true;
                _pnlPesquisa.ViewStateMode = ViewStateMode.Enabled;
                if (_pnlPesquisa != null && upPesquisa != null) {
                    upPesquisa.ContentTemplateContainer.Controls.Add(_pnlPesquisa);
                    upPesquisa.Update();
                }
                // After a search, its query is put back on the data source so the grid can rebind
                // after a postback. An empty SELECT, as left by Show, leaves the data source
                // untouched.
                SELECT = ViewState["PESQUISA"] as string;
                string WHERE = ViewState["WHERE"] as string;
                if (!string.IsNullOrEmpty(SELECT)) {
                    dsResultado.SelectCommand = SELECT + WHERE;
                    dsResultado.ConnectionString = _Principal.CONNECTIONSTRING;
                    
                }
            } catch (Exception ex) {
                new BaseMaster(){Page=this.Page}.HandlerMessage(ex.Message);
            }
        }

        public void Show() {
            Base _Principal = (Base)Page;
            // Clearing both ViewState entries makes later CriaCampos calls skip restoring the
            // query, so the popup shows no results until the user searches again.
            ViewState["WHERE"] = "";
            ViewState["PESQUISA"] = "";
            dsResultado.SelectCommand = "";
            dsResultado.ConnectionString = _Principal.CONNECTIONSTRING;
            gvDados.DataBind();
            upResultado.Visible = false;
            mpePesquisa.Show();
            upPesquisa.Update();
        }

    }
}
