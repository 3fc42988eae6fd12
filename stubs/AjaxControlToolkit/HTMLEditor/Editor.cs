// Stands in for the AjaxControlToolkit: HTMLEditor.Editor, as a plain <textarea id=ClientID> whose
// text is the HTML in Content. The text travels in the hidden field {ClientID}_Content (name =
// UniqueID) as encodeURIComponent(text), so request validation never sees raw markup; the server
// decodes it (a value without %-escapes is taken as is). Content is kept in view state, so it also
// survives a postback in which the box is disabled; a RequiredFieldValidator can target the editor.
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit.HTMLEditor
{
    [ValidationProperty("Content")]
    public class Editor : WebControl, IPostBackDataHandler
    {
        public Editor() : base(HtmlTextWriterTag.Textarea) { }

        public string Content
        {
            get { return (string)ViewState["Content"] ?? ""; }
            set { ViewState["Content"] = value; }
        }

        public bool AutoFocus { get; set; }

        public bool TopToolbarPreservePlace { get; set; }

        public bool NoUnicode { get; set; }

        /// <summary>What the browser's encodeURIComponent gives for <paramref name="s"/>.</summary>
        static string Escape(string s)
        {
            var b = new StringBuilder();
            foreach (byte c in Encoding.UTF8.GetBytes(s))
            {
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!~*'()".IndexOf((char)c) >= 0)
                    b.Append((char)c);
                else
                    b.Append('%').Append(c.ToString("X2"));
            }
            return b.ToString();
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Rows, "10");
            writer.AddAttribute(HtmlTextWriterAttribute.Cols, "80");
            string sync = "document.getElementById(this.id+'_Content').value=encodeURIComponent(this.value)";
            writer.AddAttribute("oninput", sync);
            writer.AddAttribute("onchange", sync);
            if (AutoFocus) writer.AddAttribute("autofocus", "autofocus");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            // A newline right after <textarea> is dropped by browsers, so one is written first.
            writer.Write("\n");
            writer.WriteEncodedText(Content);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_Content");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Escape(Content));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string v = postCollection[postDataKey];
            if (v == null || !Enabled) return false;
            v = Uri.UnescapeDataString(v);
            if (v == Content) return false;
            Content = v;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }
}
