/*
 * Builds a master record form inside a modal popup. It loads the screen definition for CODTELA,
 * caches it in ViewState, and on every load rebuilds a tab container with one tab per field group,
 * placed in UpCadastroMestre. The controls are created dynamically in Page_Load, so they must be
 * recreated on every request for their values and events to survive postbacks. Change handlers
 * refresh dependent dropdowns and run configured events. SalvarMetre stores the values and runs
 * mail and web-service steps, and Show and Close open and close the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration;
using ComumWeb;
using AjaxControlToolkit;
using Gestor.Classes;

namespace Gestor.User_Controls
{
    public partial class Mestre : System.Web.UI.UserControl
    {
        /// <summary>
        /// Default connection; Page_Load replaces it when the session names a client connection.
        /// </summary>
        private string connectionString = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
        private int Codtela;
        /// <summary>
        /// Screen definition used by the handlers, saving and Show. It is set only by addControl,
        /// so those members rely on addControl having run earlier in the same request.
        /// </summary>
        private Classes.Tela TELA;
        
        public int CODTELA
        {
            get { return Codtela; }
            set { Codtela = value; }
        }

        protected void Page_Init(object sender, EventArgs e)
        {
            
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The session value is the name of a connection-string entry, not a connection
                // string.
                string ConnCliente = (string)Session["CLIENTE"];
                if (!string.IsNullOrEmpty(ConnCliente))
                {
                    connectionString = ConfigurationManager.ConnectionStrings[ConnCliente].ToString();
                }
                addControl();

            }
            catch (Exception ex)
            {                
                HandlerMessage(ex.Message);

            }
        }

        public void addControl()
        {
            Base b = new Base();
            
            string SessionTela = string.Format("TELA{0}", CODTELA);
            // On the first request the definition is read from the database, and only when CODTELA
            // is positive; later requests take it from ViewState.
            if (this.ViewState[SessionTela] == null)
            {
                if (CODTELA > 0)
                {
                    TELA = new Classes.Tela().Get_tela(CODTELA, connectionString);
                }

            }
            else
            {
                TELA = this.ViewState[SessionTela] != null ? (Classes.Tela)this.ViewState[SessionTela] : new Classes.Tela().Get_tela(CODTELA, connectionString);


            }
            // The field and table groupings are reloaded from the database on every load, even
            // when TELA came from ViewState, and the object is then stored back.
            if (TELA != null)
            {
                TELA.FICHASCAMPOSMESTRE = new Classes.ficha_tab_campos().Get_allfichas(TELA.TABELA_MESTRE, connectionString);
                TELA.FICHASTABELASMESTRE = new Classes.ficha_tab_tabelas().Get_allfichas(TELA.TABELA_MESTRE, connectionString);
                TELA.FICHASTABELASDETALHE = new Classes.ficha_tab_tabelas().Get_allfichas(TELA.TABELA_DETALHE, connectionString);
                this.ViewState[SessionTela] = TELA;
            }
            if (TELA == null) return;

            AjaxControlToolkit.TabContainer tb = new AjaxControlToolkit.TabContainer();
            tb.ID = "tbGeralMestre";
            tb.Visible = true;
            tb.ActiveTabIndex = 0;

            // Handlers passed to MontaPainel in this order for the controls it creates.
            List<EventHandler> eventosControles = new List<EventHandler>();
            eventosControles.Add(new EventHandler(TextBox_TextChanged));
            eventosControles.Add(new EventHandler(ddl_SelectedIndexChanged));
            foreach (Classes.ficha_tab_campos c in TELA.FICHASCAMPOSMESTRE)
            {
                // Groups without fields get no tab.
                if (c.CAMPOS.Count > 0)
                {
                    Panel p = b.MontaPainel(c.CAMPOS, "UpCadastroMestre", TELA.NOME_TB_MESTRE, "salvarMestre", connectionString, true, eventosControles, "CamposLogin");
                    // IDs are derived from the group name, so they stay the same across requests
                    // as long as the names do not change.
                    p.ID = string.Format("pnlMestre{0}", b.TrocaCaracter(c.NOME));
                    p.CssClass = "content";
                    p.EnableViewState = true;
                    p.ViewStateMode = System.Web.UI.ViewStateMode.Enabled;
                    AjaxControlToolkit.TabPanel tabP = new AjaxControlToolkit.TabPanel();
                    tabP.ID = string.Format("tbPnlMestre{0}", b.TrocaCaracter(c.NOME));
                    tabP.HeaderText = c.NOME;
                    tabP.Controls.Add(p);
                    tb.Controls.Add(tabP);
                }

            }

            UpCadastroMestre.ContentTemplateContainer.Controls.Add(tb);

            //Executa WS

            if (!(IsPostBack))
            {

                // Web services flagged to run on opening run only on the first request. Services
                // tied to a field get TextBox_TextChanged attached to that field's text box.
                List<WsTela> servicos = new Classes.WsTela().GetServicosTela(connectionString, TELA.COD.ToString());

                Base b1 = new Base();

                List<campo_tela> campos = new Classes.campo_tela().Get_allcampos(TELA.TABELA_MESTRE, connectionString);

                foreach (var item in servicos)
                {
                    if (item.EXEC_ABRIR_TELA)
                    {
                        b1.ExecutaProcessoWs("", item, this.Page.Controls, "UpCadastroMestre");
                    }
                    if (item.EXEC_CAMPO > 0)
                    {
                        campo_tela CampoTabela = campos.Where(c => c.COD.Equals(item.EXEC_CAMPO)).FirstOrDefault();
                        if (CampoTabela.TIPO_CAMPO == (int)tipo_campo.CaixaTexto)
                        {
                            string formatid = string.Format("txt{0}{0}", TELA.NOME_TB_MESTRE, CampoTabela.NOME_CAMPO);
                            TextBox txtF = (TextBox)b1.FindCtr(UpCadastroMestre.Controls, CampoTabela.NOME_CAMPO, new TextBox(), false);
                            txtF.TextChanged += new EventHandler(this.TextBox_TextChanged);
                        }


                    }


                }
            }
        }

        /// <summary>
        /// Evento que chama os eventos do servidor configurados para o campo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void TextBox_TextChanged(object sender, EventArgs e)
        {
            // The sender must be a TextBox. Its CODCAMPO attribute selects the events to run, and
            // TELA is passed to Base along with it.
            TextBox t = (TextBox)sender;
            string codCampoOrigem = t.Attributes["CODCAMPO"];
            Base b = new Base();
            b.TELA = this.TELA;
            if (!string.IsNullOrEmpty(codCampoOrigem))
            {
                b.ExecutaEvento(codCampoOrigem, ref UpCadastroMestre);
            }
        }

        protected void ddl_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Base b = new Base();
                string where = string.Empty;
                DropDownList d = (DropDownList)sender;
                string m_campof = d.Attributes["CAMPOF"];
                string m_campoa = d.Attributes["CAMPOA"];
                string m_tabela = d.Attributes["TABELA"];
                int vrAtual = 0;
                // An empty or non-numeric selection leaves vrAtual at 0.
                if (d != null) int.TryParse(d.SelectedValue, out vrAtual);
                string formatid = String.Format("ddl{0}{1}", m_tabela, m_campoa);
                //Pega o Id do campo a ser alterado
                DropDownList ddlAfter = (DropDownList)b.FindCtr(UpCadastroMestre.Controls, formatid, new DropDownList(), false);
                // When the dependent dropdown has PARAMETRO_FILTRO, its FILTRO is used and each
                // "name=control" item is resolved to that control's value; an empty value aborts
                // with a message.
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
                        valorCampo = b.GetValueCampo(UpCadastroMestre.Controls, valorParametro);
                        if (string.IsNullOrEmpty(valorCampo))
                        {
                            throw new Exception(string.Format("O parâmetro {0} está vazio", textParametro));
                        }
                        valores.Add(textParametro);
                        valores.Add(valorCampo);
                    }
                    b.FiltraDrop(UpCadastroMestre.Controls, m_campoa, m_tabela, where, true, connectionString, valores.ToArray());
                }
                else
                    if (!string.IsNullOrEmpty(m_campof) && !string.IsNullOrEmpty(m_campoa) && !string.IsNullOrEmpty(m_tabela))
                    {
                        //Muda vlaue para quando mudar campo para add,update e delete manter
                        if (vrAtual > 0) { where = string.Format("{0} = {1}", m_campof, vrAtual); }

                        // Example: CAMPOF "COD_PAI" and selection 7 give "COD_PAI = 7". With
                        // vrAtual 0, where stays empty.
                        b.FiltraDrop(UpCadastroMestre.Controls, m_campoa, m_tabela, where, true, connectionString);
                    }

                // Configured events run after the dependent dropdown has been refreshed.
                string codCampo = d.Attributes["CODCAMPO"];
                if (!string.IsNullOrEmpty(codCampo))
                {
                    b.ExecutaEvento(codCampo, ref UpCadastroMestre);
                }
            }
            catch (Exception ex)
            {
                new BaseMaster { Page = this.Page }.HandlerMessage(ex.Message);
            }
        }
          
        protected void btnSalvar_Click(object sender, EventArgs e)
        {
            SalvarMetre(true);
        }
        
        /// <summary>
        /// Only a positive code from SalvaValoresV2 counts as saved. It triggers mails, the
        /// message, web services and closing. On an exception the popup is shown again with the
        /// error, so the user keeps the form.
        /// </summary>
        void SalvarMetre(bool ExibirMsg = true)
        {
            Base b = new Base();
            b.CONNECTIONSTRING = connectionString;
            try
            { 


                int CodLastAdd = b.SalvaValoresV2(ref UpCadastroMestre, TELA.NOME_TB_MESTRE, 0, connectionString, false, false);
                if (CodLastAdd > 0)
                {

                    List<Classes.EventoTela> evts = new Classes.EventoTela().Get_EventosByAcao(CODTELA, (int)TIPO_EVENTO.ENVIAR_EMAIL, connectionString);
                    foreach (Classes.EventoTela evt in evts)
                    {
                        string strEvento = evt.NOME_EVENTO.Split(new char[] { ',' })[0].Replace('[', ' ').Replace(']', ' ').Trim();
                        if (evt.USAREG)
                        {
                            // Adds the new record code as one more bracketed item: "[a],[b]" with
                            // code 42 becomes "[a],[b],[42]".
                            evt.PARAMETROS += string.Format(",[{0}]", CodLastAdd.ToString());
                        }
                        // Brackets become spaces and only the outer ends are trimmed, so
                        // "[a],[b],[42]" splits into "a ", " b " and " 42". Only the first two
                        // items reach SendMail.
                        object[] parametros = evt.PARAMETROS.Replace('[', ' ').Replace(']', ' ').Trim().Split(new char[] { ',' });

                        b.SendMail(parametros[0].ToString(), parametros[1].ToString());
                        if (!string.IsNullOrEmpty(evt.MENSAGEM))
                        {
                            // An event's own message replaces the default success message.
                            ExibirMsg = false;
                            HandlerMessage(evt.MENSAGEM);
                        }


                    }
                    if (ExibirMsg)
                    {
                        HandlerMessage("Informação salva com sucesso!");
                    }
                    List<WsTela> servicos = new Classes.WsTela().GetServicosTela(connectionString, TELA.COD.ToString());
                    Base objBase = new Base();
                    foreach (var item in servicos)
                    {
                        if (item.EXEC_SALVAR_REGISTRO)
                        {
                            objBase.ExecutaProcessoWs("", item, this.Page.Controls, "UpCadastroMestre");
                        }
                    }
                    mpeCadastro.Hide();
                   

                }
            }
            catch (Exception ex)
            {
                mpeCadastro.Show();
                HandlerMessage(ex.Message);

            }
        }

        /// <summary>
        /// Runs the services flagged for inserting a record before opening the popup; TELA must
        /// already be loaded.
        /// </summary>
        public void Show()
        {
            List<WsTela> servicos = new Classes.WsTela().GetServicosTela(connectionString, TELA.COD.ToString());
            Base objBase = new Base();
            foreach (var item in servicos)
            {
                if (item.EXEC_INSERIR_REGISTRO)
                {
                    objBase.ExecutaProcessoWs("", item, this.Page.Controls, "UpCadastroMestre");
                }
            }

            mpeCadastro.Show();
        }

        public void Close()
        {
            mpeCadastro.Hide();
        }
        /// <summary>
        /// Exibe mensagem para o usuario
        /// </summary>
        /// <param name="message"></param>
        public void HandlerMessage(string message)
        {
            ComumWeb.HandlerMessager.MessageBox(this.Page, message);
        }
        /// <summary>
        /// Função para limpar campos da tela de cadastro
        /// </summary>
        public void limparCampos()
        {
            try
            {
                Base b = new Base();
                // Clearing covers the controls inside the master panel for the master table.
                b.LimpaCamposTelaV2(ref UpCadastroMestre,TELA.NOME_TB_MESTRE, connectionString);
            }
            catch (Exception ex)
            {

                mpeCadastro.Show();
                HandlerMessage(ex.Message);
            }
        }
    }
} 
