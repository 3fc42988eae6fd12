/*
 * Code-behind for a page that reads a CNAB 240 bank return file and marks the matching titles as
 * paid. Page_Init takes the master page, the connection string and the logged user from session.
 * Page_Load lets the ADMIN user through and checks every other user against the menu permissions.
 * The upload control's completion event parks the AsyncFileUpload in session. The finish button
 * later reads it back, parses it with BoletoNet, calls BaixaTituloRetorno for each detail and
 * binds the results to ListaRetorno.
 */
using AjaxControlToolkit;
using BoletoNet;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Threading;

namespace Gestor.Trans_Bancaria {


    
    public partial class RetornoRemessa : Base {

        //String Conexao
        private string CONNECTIONSTRING = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();

        private string tipoUpload;

        public string TipoUpload {
            get { return tipoUpload; }
            set { tipoUpload = value; }
        }

        protected void Page_Init(object sender, EventArgs e) {
            try {
                this.PRINCIPAL = (SiteMaster)Page.Master;
                this.CONNECTIONSTRING = ConfigurationManager.ConnectionStrings["BDGESTOR"].ToString();
                this.USUARIOINFO = (Classes.Usuario)Session["UsuarioInfo"];
            } catch (Exception ex) {
                PRINCIPAL.HandlerMessage(ex.Message);
            }
        }

        protected void Page_Load(object sender, EventArgs e) {
            try {

                // A missing session user leaves USUARIOINFO null, so this line throws and the
                // catch sends the visitor to Default.aspx. The permission check drops the leading
                // slash, e.g. "/Trans_Bancaria/RetornoRemessa.aspx" becomes
                // "Trans_Bancaria/RetornoRemessa.aspx".
                if (!this.USUARIOINFO.USUARIO.Equals("ADMIN")) {
                    if (!new Classes.menuItem().PermiteAcesso(this.USUARIOINFO.COD, this.Request.RawUrl.Remove(0, 1), this.CONNECTIONSTRING)) {
                        this.Response.Redirect("~/Default.aspx");
                    }
                }
            } catch (Exception ex) {
                new BaseMaster(){Page=this.Page}.HandlerMessage(ex.Message);
                this.Response.Redirect("~/Default.aspx");
            }
        }

        protected void btntConcluido_Click(object sender, EventArgs e) {
            try {
                string NomeNoAspx = "arquivo001";
                // The session key is "filearquivo001" and must match the one
                // UpFile_UploadedComplete writes; otherwise nothing is found and the "no file"
                // error is shown.
                AsyncFileUpload _Up = (AsyncFileUpload)Session[string.Format("file{0}", NomeNoAspx)];
                if (_Up == null) {
                    throw new Exception("Nenhum arquivo enviado!");
                }
                Base _Principal = (Base)Page;
                Stream fileStream = new MemoryStream(_Up.FileBytes);
                ArquivoRetornoCNAB240 cnab240 = new ArquivoRetornoCNAB240();
                IBanco banco = new Banco(104);                
                //Retorno Cnab 240
                cnab240.LinhaDeArquivoLida += new System.EventHandler<LinhaDeArquivoLidaArgs>(cnab240_LinhaDeArquivoLida);
                cnab240.LerArquivoRetorno(banco, fileStream);                
                if (cnab240 == null) {
                    throw new Exception("Arquivo não processado!");
                }
                
                //Carrega o grid
                ListaRetorno.Items.Clear();
                List<Classes.Retorno240> _Retornos = new List<Classes.Retorno240>();
                // Each detail pairs segment T (our number, due date) with segment U (credit date,
                // amount paid). The status text depends only on whether BaixaTituloRetorno returns
                // true.
                foreach (var _Retorno in cnab240.ListaDetalhes) {
                    Classes.Retorno240 _Ret = new Classes.Retorno240();
                    _Ret.NOSSONUMERO = _Retorno.SegmentoT.NossoNumero;
                    _Ret.VENCIMENTO = _Retorno.SegmentoT.DataVencimento;
                    _Ret.DATAPAGAMENTO = _Retorno.SegmentoU.DataCredito;
                    _Ret.VALORPAGO = _Retorno.SegmentoU.ValorPagoPeloSacado;

                    if (_Ret.BaixaTituloRetorno(this.CONNECTIONSTRING)) {
                        _Ret.STATUS = "Título Baixado";
                    } else {
                        _Ret.STATUS = "Título Não Encontrado";
                    }
                    _Retornos.Add(_Ret);
                }

                this.ListaRetorno.DataSource = _Retornos;
                this.ListaRetorno.DataBind();
            } catch (Exception ex) {
                // A failure while parsing happens before the list is cleared, so the previous rows
                // stay. Every failure is reported through HandlerMessage.
                new BaseMaster(){Page=this.Page}.HandlerMessage(ex.Message);
            }
        }

        private void cnab240_LinhaDeArquivoLida(object sender, LinhaDeArquivoLidaArgs e) { }

        protected void UpFile_UploadedComplete(object sender, AsyncFileUploadEventArgs e) {
            try {

                string NomeNoAspx = "arquivo001";
                // Stores the upload control itself, not its bytes, under the shared key, so the
                // finish button's later postback can read FileBytes from it.
                Session[string.Format("file{0}", NomeNoAspx)] = this.UpFile;

                System.Threading.Thread.Sleep(5000);

                System.Threading.Thread.Sleep(5000);
            } catch (Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        protected void UpFile_UploadedFileError(object sender, AsyncFileUploadEventArgs e) {
        }

        

    }
}
