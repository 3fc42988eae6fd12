// Stands in for the AjaxControlToolkit: TabContainer / TabPanel. A header per visible panel, the
// ActiveTabIndex panel shown, the user's choice posted back in the hidden field {ClientID}_ClientState
// (name = UniqueID). Neither control is a naming container, so FindControl from above reaches the
// controls inside the panels.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class TabPanelCollection : ControlCollection
    {
        public TabPanelCollection(Control owner) : base(owner) { }

        public new TabPanel this[int index] { get { return (TabPanel)base[index]; } }
    }

    [ParseChildren(false), PersistChildren(true)]
    public class TabContainer : WebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        static readonly object ActiveTabChangedKey = new object();

        public TabContainer() : base(HtmlTextWriterTag.Div) { }

        public int ActiveTabIndex
        {
            get { return (int?)ViewState["ActiveTabIndex"] ?? 0; }
            set { ViewState["ActiveTabIndex"] = value; }
        }

        /// <summary>Posts back (through the enclosing UpdatePanel, if any) when the user changes tab.</summary>
        public bool AutoPostBack
        {
            get { return (bool?)ViewState["AutoPostBack"] ?? false; }
            set { ViewState["AutoPostBack"] = value; }
        }

        public TabPanelCollection Tabs { get { return (TabPanelCollection)Controls; } }

        public event EventHandler ActiveTabChanged
        {
            add { Events.AddHandler(ActiveTabChangedKey, value); }
            remove { Events.RemoveHandler(ActiveTabChangedKey, value); }
        }

        protected virtual void OnActiveTabChanged(EventArgs e)
        {
            var h = (EventHandler)Events[ActiveTabChangedKey];
            if (h != null) h(this, e);
        }

        protected override ControlCollection CreateControlCollection() { return new TabPanelCollection(this); }

        protected override void AddParsedSubObject(object obj)
        {
            if (obj is TabPanel) Controls.Add((TabPanel)obj);
            else if (!(obj is LiteralControl)) throw new HttpException("TabContainer holds only TabPanel controls.");
        }

        /// <summary>The index that is shown: ActiveTabIndex, or the first visible tab when that one is
        /// missing or hidden.</summary>
        int Shown()
        {
            int n = Tabs.Count, a = ActiveTabIndex;
            if (a >= 0 && a < n && Tabs[a].Visible) return a;
            for (int i = 0; i < n; i++) if (Tabs[i].Visible) return i;
            return -1;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Act.Startup(this, "lib", "");
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(CssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_xp");
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int shown = Shown();
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_ClientState");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, shown.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            string postBack = AutoPostBack && Page != null ? Page.ClientScript.GetPostBackEventReference(this, "") + ";" : "";
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_header");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_header");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < Tabs.Count; i++)
            {
                TabPanel t = Tabs[i];
                if (!t.Visible) continue;
                writer.AddAttribute(HtmlTextWriterAttribute.Class, i == shown ? "ajax__tab_active" : "ajax__tab");
                writer.AddAttribute("data-i", i.ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.AddAttribute(HtmlTextWriterAttribute.Id, t.ClientID + "_tab");
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
                    "if(Act.tab(" + Act.Str(ClientID) + "," + i + ")){" + postBack + "}return false;");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(t.HeaderText ?? "");
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_body");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_body");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < Tabs.Count; i++)
            {
                Tabs[i].Index = i;
                Tabs[i].Active = i == shown;
                Tabs[i].RenderControl(writer);
            }
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int v;
            // Only a bare index is read here. The toolkit's TabContainer keeps a JSON object in
            // its client state field, so a post in that form is taken as no change by this stub.
            if (!int.TryParse(postCollection[postDataKey], out v) || v < 0) return false;
            if (v == (Tabs.Count > 0 ? Shown() : ActiveTabIndex)) return false;
            ActiveTabIndex = v;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { OnActiveTabChanged(EventArgs.Empty); }

        /// <summary>The AutoPostBack target; the change itself arrives through the hidden field.</summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument) { }
    }

    /// <summary>One tab: HeaderText in the strip, its controls (added in code or declared in
    /// &lt;ContentTemplate&gt;) in the body.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class TabPanel : WebControl
    {
        ITemplate _content;
        bool _instantiated;
        internal int Index;
        internal bool Active;

        public TabPanel() : base(HtmlTextWriterTag.Div) { }

        public string HeaderText
        {
            get { return (string)ViewState["HeaderText"] ?? ""; }
            set { ViewState["HeaderText"] = value; }
        }

        [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
        public ITemplate ContentTemplate
        {
            get { return _content; }
            set { _content = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            if (_content != null && !_instantiated)
            {
                _instantiated = true;
                _content.InstantiateIn(this);
            }
            base.OnInit(e);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute("data-i", Index.ToString());
            if (string.IsNullOrEmpty(CssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_panel");
            if (!Active) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            base.AddAttributesToRender(writer);
        }
    }
}
