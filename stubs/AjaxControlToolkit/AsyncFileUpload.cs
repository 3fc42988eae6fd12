// Stands in for the AjaxControlToolkit: AsyncFileUpload. A plain <input type=file name=UniqueID>.
// Choosing a file submits the whole form as multipart into a hidden iframe (a full postback that
// leaves the page as it is, as the toolkit's did); that request fills FileBytes, FileName and HasFile
// and raises UploadedComplete (UploadedFileError when the file is empty or unreadable). The values
// live in fields, so an instance kept in Session still has them in a later request.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class AsyncFileUploadEventArgs : EventArgs { }

    public class AsyncFileUpload : WebControl, IPostBackDataHandler
    {
        byte[] _bytes;
        string _name;
        bool _failed;

        public AsyncFileUpload() : base(HtmlTextWriterTag.Input) { }

        public byte[] FileBytes { get { return _bytes; } }

        public string FileName { get { return _name ?? ""; } }

        public bool HasFile { get { return _bytes != null && _bytes.Length > 0; } }

        public event EventHandler<AsyncFileUploadEventArgs> UploadedComplete;

        public event EventHandler<AsyncFileUploadEventArgs> UploadedFileError;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A file field is not in Request.Form, so the page is asked to call LoadPostData anyway.
            Page.RegisterRequiresPostBack(this);
            if (Page.Form != null) Page.Form.Enctype = "multipart/form-data";
            Act.Startup(this, "lib", "");
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "file");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute("onchange", "Act.up(this," + Act.Str(UniqueID) + ")");
            base.AddAttributesToRender(writer);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            HttpPostedFile file = Context.Request.Files[UniqueID];
            if (file == null || string.IsNullOrEmpty(file.FileName)) return false;
            _name = Path.GetFileName(file.FileName);
            try
            {
                var ms = new MemoryStream();
                file.InputStream.CopyTo(ms);
                _bytes = ms.ToArray();
                _failed = _bytes.Length == 0;
            }
            catch (IOException)
            {
                _bytes = null;
                _failed = true;
            }
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            EventHandler<AsyncFileUploadEventArgs> h = _failed ? UploadedFileError : UploadedComplete;
            if (h != null) h(this, new AsyncFileUploadEventArgs());
        }
    }
}
