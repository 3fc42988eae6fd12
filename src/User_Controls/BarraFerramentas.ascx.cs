/*
 * Toolbar user control for a record page. It shows or hides its search, advanced filter, clear,
 * export and new buttons from flags that the host page sets, and it forwards each click to the
 * host page. Every handler picks the page class from TPCADASTRO: it casts the page to
 * CadastroMestreA for mestre and to CadastroMestreDetalheA for anything else, then calls the
 * matching page method. Any exception, including a failed cast when TPCADASTRO does not match the
 * page, is shown through BaseMaster.HandlerMessage on the current page and does not escape.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Gestor.User_Controls
{
    public partial class BarraFerramentas : System.Web.UI.UserControl
    {
        /// <summary>
        /// Chooses which page class the click handlers cast to. It is a plain field, so the host
        /// must set it on every request, not only on the first load.
        /// </summary>
        private Classes.tipo_cadastro TpCadastro;
        /// <summary>
        /// The hide flags are plain fields that default to false. Every button therefore shows
        /// unless the host sets its flag again on each request before Page_Load runs.
        /// </summary>
        private bool OcultaBtnNovo;
        private bool OcultaBtnExportar;
        private bool OcultaBtnLimparFiltro;
        private bool OcultaBtnFiltroAvancado;
        private bool OcultaBtnPesquisar;


        public Classes.tipo_cadastro TPCADASTRO
        {
            get { return TpCadastro; }
            set { TpCadastro = value; }
        }

        public bool OCULTABTNNOVO
        {
            get { return OcultaBtnNovo; }
            set { OcultaBtnNovo = value; }
        }

        public bool OCULTABTNEXPORTAR
        {
            get { return OcultaBtnExportar; }
            set { OcultaBtnExportar = value; }
        }

        public bool OCULTABTNLIMPARFILTRO
        {
            get { return OcultaBtnLimparFiltro; }
            set { OcultaBtnLimparFiltro = value; }
        }

        public bool OCULTABTNFILTROAVANCADO
        {
            get { return OcultaBtnFiltroAvancado; }
            set { OcultaBtnFiltroAvancado = value; }
        }

        public bool OCULTABTNPESQUISAR
        {
            get { return OcultaBtnPesquisar; }
            set { OcultaBtnPesquisar = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            //habitando componentes na tela

            btnNovoMestre.Visible  = !OcultaBtnNovo;
            btnExportar.Visible    = !OcultaBtnExportar;
            btnLimpar.Visible      = !OcultaBtnLimparFiltro;
            btnFiltro.Visible      = !OcultaBtnFiltroAvancado;
            btnPesquisar.Visible   = !OcultaBtnPesquisar;
            // The search text box follows the search button's flag, so OCULTABTNPESQUISAR hides
            // both together.
            txtPesquisa.Visible    = !OcultaBtnPesquisar;
        }

        

        protected void btnPesquisar_Click(object sender, EventArgs e)
        {
            // Built before the try so the catch can report errors. Pointing it at this.Page makes
            // the message appear on the hosting page.
            BaseMaster ObjBase = new BaseMaster();
            ObjBase.Page = this.Page;
            try
            {
                // Any value other than mestre routes to the master-detail page class.
                if (TPCADASTRO == Classes.tipo_cadastro.mestre)
                {
                    ((CadastroMestreA)this.Page).Busca(txtPesquisa.Text);
                }
                else
                {
                    ((CadastroMestreDetalheA)this.Page).Busca(txtPesquisa.Text);
                }
            }
            catch (Exception ex)
            {
                ObjBase.HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// Same dispatch as the search button, but BuscaAvancada takes no argument, so the search
        /// text box is ignored here.
        /// </summary>
        protected void btnFiltro_Click(object sender, EventArgs e)
        {
            BaseMaster ObjBase = new BaseMaster();
            ObjBase.Page = this.Page;
            try
            {
                if (TPCADASTRO == Classes.tipo_cadastro.mestre)
                {
                    ((CadastroMestreA)this.Page).BuscaAvancada();
                }
                else
                {
                    ((CadastroMestreDetalheA)this.Page).BuscaAvancada();
                }
            }
            catch (Exception ex)
            {
                ObjBase.HandlerMessage(ex.Message);
            }
        }

        protected void btnNovo_Click(object sender, EventArgs e)
        {
            BaseMaster objBase = new BaseMaster();
            objBase.Page = this.Page;
            try
            {
                if (TPCADASTRO == Classes.tipo_cadastro.mestre)
                {
                    ((CadastroMestreA)this.Page).NovoRegistro();
                }
                else
                {
                    ((CadastroMestreDetalheA)this.Page).NovoRegistro();
                }
            }
            catch (Exception ex)
            {
                objBase.HandlerMessage(ex.Message);
            }
        }

        protected void btnLimpar_Click(object sender, EventArgs e)
        {
            // The box is cleared before the page is told to reset, so the cleared text holds even
            // if LimpaBusca throws.
            txtPesquisa.Text = "";
            BaseMaster objBase = new BaseMaster();
            objBase.Page = this.Page;
            try
            {
                if (TPCADASTRO == Classes.tipo_cadastro.mestre)
                {
                    ((CadastroMestreA)this.Page).LimpaBusca();
                }
                else
                {
                    ((CadastroMestreDetalheA)this.Page).LimpaBusca();
                }
            }
            catch (Exception ex)
            {
                objBase.HandlerMessage(ex.Message);
            }
        }

        /// <summary>
        /// Virtual, so a derived toolbar can replace the export dispatch. The sender and e are
        /// handed on unchanged to ExportarDados.
        /// </summary>
        protected virtual void btnExportar_Click(object sender, EventArgs e)
        {
            BaseMaster objBase = new BaseMaster();
            objBase.Page = this.Page;
            try
            {
                if (TPCADASTRO == Classes.tipo_cadastro.mestre)
                {
                    ((CadastroMestreA)this.Page).ExportarDados(sender, e);
                }
                else
                {
                    ((CadastroMestreDetalheA)this.Page).ExportarDados(sender, e);
                }
            }
            catch (Exception ex)
            {
                objBase.HandlerMessage(ex.Message);
            }
        }
    }
}
