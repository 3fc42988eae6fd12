// Stands in for the AjaxControlToolkit: Accordion / AccordionPane. Panes are added in code
// (Panes.Add) and, like any control added in code, are not there again after a postback. Clicking a
// pane's header opens its content and closes the others; the open pane is posted back in the hidden
// field {ClientID}_ClientState (name = UniqueID) and kept in SelectedIndex.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    /// <summary>The header or content part of a pane.</summary>
    public class AccordionContentPanel : Panel { }

    public class AccordionPane : WebControl
    {
        public AccordionPane() : base(HtmlTextWriterTag.Div)
        {
            HeaderContainer = new AccordionContentPanel();
            ContentContainer = new AccordionContentPanel();
            Controls.Add(HeaderContainer);
            Controls.Add(ContentContainer);
        }

        public AccordionContentPanel HeaderContainer { get; private set; }

        public AccordionContentPanel ContentContainer { get; private set; }
    }

    public sealed class AccordionPaneCollection : IEnumerable<AccordionPane>
    {
        readonly Accordion _owner;

        internal AccordionPaneCollection(Accordion owner) { _owner = owner; }

        List<AccordionPane> Items()
        {
            var l = new List<AccordionPane>();
            foreach (Control c in _owner.Controls) if (c is AccordionPane) l.Add((AccordionPane)c);
            return l;
        }

        public int Count { get { return Items().Count; } }

        public AccordionPane this[int index] { get { return Items()[index]; } }

        public void Add(AccordionPane item) { _owner.Controls.Add(item); }

        public IEnumerator<AccordionPane> GetEnumerator() { return Items().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class Accordion : WebControl, IPostBackDataHandler
    {
        public Accordion() : base(HtmlTextWriterTag.Div) { Panes = new AccordionPaneCollection(this); }

        public AccordionPaneCollection Panes { get; private set; }

        public int SelectedIndex
        {
            get { return (int?)ViewState["SelectedIndex"] ?? 0; }
            set { ViewState["SelectedIndex"] = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Act.Startup(this, "lib", "");
        }

        // Runs after the view state is saved, so the classes and styles set here are not kept.
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_ClientState");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedIndex.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            int i = 0;
            foreach (Control c in Controls)
            {
                var pane = c as AccordionPane;
                if (pane == null) { c.RenderControl(writer); continue; }
                bool open = i == SelectedIndex;
                pane.Attributes["data-i"] = i.ToString();
                pane.HeaderContainer.Attributes["onclick"] = "Act.acc(" + Act.Str(ClientID) + "," + i + ")";
                pane.HeaderContainer.Style[HtmlTextWriterStyle.Cursor] = "pointer";
                ExtenderControlBase.SetStyle(pane.ContentContainer, "display", open ? "" : "none");
                pane.RenderControl(writer);
                i++;
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int v;
            if (int.TryParse(postCollection[postDataKey], out v)) SelectedIndex = v;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }
}
