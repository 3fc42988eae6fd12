/*
 * Pop-up form for editing one detail record of a table, shown through a modal extender around an
 * update panel that the host fills with field controls via addControl. The host sets NOMETABELA,
 * IDTABELA, connectionString and FICHASDETALHES. IDTABELA selects the web services that run on
 * first load, after a save or after a delete, each flagged by EXEC_ABRIR_TELA,
 * EXEC_SALVAR_REGISTRO or EXEC_EXCLUIR_REGISTRO. Save and delete are handed to the page: a
 * CadastroMestreDetalheA page saves with its user code and reloads, while any other page saves
 * through a Base helper and writes the new code back into the form.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;

namespace Gestor.User_Controls
{
    public partial class Detalhes : BaseUserControl
    {
        
        private string titulo;
        private int idTabela;
        private string nomeTabela;
        private List<Classes.ficha_tab_campos> fichasDetalhes;
        /// <summary>
        /// Public field read in Page_Load on first load, so it must be set before this control
        /// loads. Like the other fields it is not kept across postbacks.
        /// </summary>
        public string connectionString;       

      
        public string NOMETABELA
        {
            get { return nomeTabela; }
            set { nomeTabela = value; }
        }

        public int IDTABELA
        {
            get { return idTabela; }
            set { idTabela = value; }
        }

        public string TITULO
        {
            get { return titulo; }
            set { titulo = value; }
        }

        /// <summary>
        /// Read by the grid control to find the combo boxes whose item lists depend on other
        /// fields.
        /// </summary>
        public List<Classes.ficha_tab_campos> FICHASDETALHES
        {
            get { return fichasDetalhes; }
            set { fichasDetalhes = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(titulo))
                lbl_tituloDetalhe.Text = titulo;
            // Grouping by table keeps several detail forms on one page from validating each other.
            // For NOMETABELA ITENS, both the save button and the summary use salvarDetalheITENS.
            btnSalvarDetalhe.ValidationGroup   = string.Format("salvarDetalhe{0}",NOMETABELA);
            ValidationSummary1.ValidationGroup = string.Format("salvarDetalhe{0}",NOMETABELA);

            //Metodo Carga ao Abrir a tela
            if (!this.IsPostBack)
            {
                //PREENCHE CAMPOS COM WS ABRIRTELA
                List<Classes.WsTela> lstWsTela = new Classes.WsTela().GetServicosTabela(connectionString, idTabela.ToString());
                Base objBase = new Base();

                foreach (Classes.WsTela objWsTela in lstWsTela)
                {
                    if (objWsTela.EXEC_ABRIR_TELA)
                    {
                        // Each matching service gets the whole page control tree plus the panel
                        // name pnlContentDetalhe to work in.
                        objBase.ExecutaProcessoWs("", objWsTela, Page.Controls, "pnlContentDetalhe");
                    }
                }
            }
        }

        public void addControl(System.Web.UI.Control obj)
        {
            this.pnlContentDetalhe.ContentTemplateContainer.Controls.Add(obj);
        }

        public void Show()
        {
            // The page type is matched by a substring of its uppercased full name, so any page
            // class whose name contains CadastroMestreDetalheA takes this branch.
            if (this.Page.GetType().FullName.ToUpper().Contains("CADASTROMESTREDETALHEA"))
            {
                CadastroMestreDetalheA telaPai = (CadastroMestreDetalheA)this.Page;
                if (telaPai != null)
                {
                    TabContainer tab = (TabContainer)telaPai.FindCtr(pnlContentDetalhe.Controls, String.Format("tbDetalhes{0}", this.NOMETABELA), new TabContainer());
                    // A null ID means FindCtr found no tab container and returned the blank
                    // fallback, so the tab reset is skipped.
                    if ((tab.ID != null))
                    {
                        tab.ActiveTabIndex = 0;
                    }

                    mpeDadosDetalhes.Show();
                    // Update pushes the panel contents back in a partial postback, so fields
                    // filled before Show reach the browser.
                    pnlContentDetalhe.Update();
                }
            }
            else
            {
                mpeDadosDetalhes.Show();
                pnlContentDetalhe.Update();
            }
        }

        protected void btnSalvarDetalhe_Click(object sender, EventArgs e)
        {
            try
            {
                int cod = 0;
                if (this.Page.GetType().FullName.ToUpper().Contains("CADASTROMESTREDETALHEA"))
                {
                    CadastroMestreDetalheA telaPai = (CadastroMestreDetalheA)this.Page;
                    if (telaPai != null)
                    {
                        // The returned code is the saved record's key, and zero takes the branch
                        // that reopens the form. SelectRegistro reloads the page first either way.
                        cod = telaPai.SalvaValoresV2(ref pnlContentDetalhe, NOMETABELA, telaPai.USUARIOINFO.COD, connectionString);                      
                        telaPai.SelectRegistro(0, false);
                        if (cod == 0)
                        {
                            // Reopening the modal keeps the user's entries in front of them after
                            // a zero result.
                            mpeDadosDetalhes.Show();
                        }
                        else
                        {
                            //EXEC POS SALVAR REGISTRO WS
                            List<Classes.WsTela> lstWsTela = new Classes.WsTela().GetServicosTabela(connectionString, idTabela.ToString());
                            Base objBase = new Base();
                            foreach (Classes.WsTela objWsTela in lstWsTela)
                            {
                                if (objWsTela.EXEC_SALVAR_REGISTRO)
                                {
                                    objBase.ExecutaProcessoWs("", objWsTela, Page.Controls, "pnlContentDetalhe");                                   
                                }
                            }                            
                        }
                    }
                }
                else
                {
                    Base telaPai = new Base()
                    {
                        Page = this.Page
                    };
                    if (telaPai != null)
                    {
                        // Outside the master-detail page, the user code passed here is always
                        // zero.
                        cod = telaPai.SalvaValoresV2(ref pnlContentDetalhe, NOMETABELA, 0, connectionString);
                        TextBox txtCodReg = (TextBox)telaPai.FindCtr(pnlContentDetalhe.Controls, String.Format("txt{0}COD", NOMETABELA), new TextBox());
                        // Both a positive code and an existing txt<TABELA>COD box are needed.
                        // Otherwise the modal is reopened and no post-save services run.
                        if ((cod > 0) && (txtCodReg.ID != null))
                        {
                            txtCodReg.Text = cod.ToString();
                            pnlContentDetalhe.Update();
                            //EXEC POS SALVAR REGISTRO WS                          
                            List<Classes.WsTela> lstWsTela = new Classes.WsTela().GetServicosTabela(connectionString, idTabela.ToString());
                            Base objBase = new Base();
                            foreach (Classes.WsTela objWsTela in lstWsTela)
                            {
                                if (objWsTela.EXEC_SALVAR_REGISTRO)
                                {
                                    objBase.ExecutaProcessoWs("", objWsTela, Page.Controls, "pnlContentDetalhe"); 
                                }
                            }
                        }
                        else
                            mpeDadosDetalhes.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                BaseMaster telaPai = new BaseMaster()
                {
                    Page = this.Page
                };
                telaPai.HandlerMessage(ex.Message);
            }
        }

        protected void btnExcluirDetalhe_Click(object sender, EventArgs e)
        {
            // Only opens the confirmation pop-up; the delete itself happens in
            // btnExcluirSim_Click.
            mpeEcluirDetalhe.Show();
        }

        protected void btnExcluirSim_Click(object sender, EventArgs e)
        {
            // On any other page type, the confirmation does nothing.
            if (this.Page.GetType().FullName.ToUpper().Contains("CADASTROMESTREDETALHEA"))
            {
                CadastroMestreDetalheA telaPai = (CadastroMestreDetalheA)this.Page;
                if (telaPai != null)
                {
                    // A false result leaves the form open and runs no post-delete services.
                    if (telaPai.ExcluirRegistroV2(ref pnlContentDetalhe, NOMETABELA, connectionString))
                    {
                        mpeDadosDetalhes.Hide();
                        telaPai.SelectRegistro(0, false);
                        //EXEC POS EXCLUIR REGISTRO WS
                        List<Classes.WsTela> lstWsTela = new Classes.WsTela().GetServicosTabela(connectionString, idTabela.ToString());
                        Base objBase = new Base();
                        foreach (Classes.WsTela objWsTela in lstWsTela)
                        {
                            if (objWsTela.EXEC_EXCLUIR_REGISTRO)
                            {
                                objBase.ExecutaProcessoWs("", objWsTela, Page.Controls, "pnlContentDetalhe");
                            }
                        }
                    }
                }
            }
        }
    }
}
