/*
 * Modal upload box for one field of one table. Tabela and Campo form the session key
 * "file{Tabela}{Campo}", under which the upload completion handler stores the AsyncFileUpload and
 * from which the finish button reads it back. For the WEB type, the bytes become a JPEG data URI
 * on the page's matching image. Otherwise the file name goes into the matching text box and the
 * file is written under ~/Arquivos.
 */
using AjaxControlToolkit;
using BoletoNet;
using Gestor.Classes;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Gestor.User_Controls {
    public partial class UcUpload : BaseUserControl {
        private string tabela;

        private string campo;
        
        private string tipoUpload;

        public string TipoUpload {
            get { return tipoUpload; }
            set { tipoUpload = value; }
        }
        public string Tabela {
            get { return tabela; }
            set { tabela = value; }
        }

        public string Campo {
            get { return campo; }
            set { campo = value; }
        }
        protected void Page_Load(object sender, EventArgs e) {
        }

        public void Show() {
            mpeUpload.Show();
            pnlContentUp.Update();
        }

        protected void btntConcluido_Click(object sender, EventArgs e) {
            
            AsyncFileUpload _Up= (AsyncFileUpload)Session[string.Format("file{0}{1}", Tabela, Campo)];
            Button _Btn = (Button)sender;
            Base _Principal = new Base();
            if (_Principal != null && _Up != null) {
                // TipoUpload must be set, since Equals is called on it. Example: the control ID
                // "fupCLIENTEFOTO" targets the image "imgupCLIENTEFOTO", whose ValorSalvo
                // attribute is emptied.
                if (TipoUpload.Equals(tipo_upload.WEB.ToString())) {
                    byte[] _ImgStream = _Up.FileBytes;
                    Image _Img = (Image)_Principal.FindCtr(_Btn.Page.Controls, "imgup" + this.ID.Replace("fup", ""), new Image(), false);
                    _Img.ImageUrl = "data:image/jpeg;base64," + Convert.ToBase64String(_ImgStream);
                    _Img.Attributes["ValorSalvo"] = "";
                } else {
                    TextBox txt = (TextBox)_Principal.FindCtr(_Btn.Page.Controls, string.Format("txt{0}{1}", Tabela, Campo), new TextBox(), false);
                    txt.Text = _Up.FileName;
                    System.IO.File.WriteAllBytes(Server.MapPath("~/Arquivos/" + _Up.FileName), _Up.FileBytes);
                }                
            }
            // The modal is hidden whether or not a file was found in session.
            mpeUpload.Hide();
        }

        protected void UpFile_UploadedCompleteFile(object sender, AsyncFileUploadEventArgs e) {
            try {
                Session[string.Format("file{0}{1}", Tabela, Campo)] = this.UpFile;
                System.Threading.Thread.Sleep(5000);
                // Here the popup is hidden only when the control reports a file.
                if (UpFile.HasFile) {
                    mpeUpload.Hide();
                }
            } catch (Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        protected void UpFile_UploadedFileError(object sender, AsyncFileUploadEventArgs e) {
        }

    }
}
