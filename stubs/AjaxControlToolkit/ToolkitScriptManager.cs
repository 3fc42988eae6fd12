// Stands in for the AjaxControlToolkit: ToolkitScriptManager is the framework's ScriptManager
// (UpdatePanels, ScriptManager.RegisterStartupScript, partial rendering). Mono renders a refreshed
// UpdatePanel only inside refreshed panels, so on a partial postback it refreshes the panels around it.
// Mono also names every refreshed panel in the answer, where the page's script looks each one up before it
// updates any: a nested panel hidden before is not there yet, so only the outermost ones are named.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ToolkitScriptManager : ScriptManager
    {
        static readonly PropertyInfo RequiresUpdate = typeof(UpdatePanel).GetProperty("RequiresUpdate", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly FieldInfo PanelsToRefresh = typeof(ScriptManager).GetField("_panelsToRefresh", BindingFlags.Instance | BindingFlags.NonPublic);

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (IsInAsyncPostBack)
                Page.PreRenderComplete += delegate { RefreshAround(Page, (Page.Request.Form[UniqueID] ?? "").Split('|')[0]); };
        }

        // On a partial postback Mono renders the form, this control among it, after listing the refreshed panels
        // and before writing their IDs.
        protected override void Render(HtmlTextWriter writer)
        {
            var panels = IsInAsyncPostBack ? (List<UpdatePanel>)PanelsToRefresh.GetValue(this) : null;
            if (panels != null)
            {
                var refreshed = panels.ToArray();
                panels.RemoveAll(panel =>
                {
                    for (Control p = panel.Parent; p != null; p = p.Parent)
                        if (Array.IndexOf(refreshed, p) >= 0) return true;
                    return false;
                });
            }
            base.Render(writer);
        }

        static void RefreshAround(Control c, string target)
        {
            foreach (Control child in c.Controls)
            {
                var panel = child as UpdatePanel;
                if (panel != null && (panel.UniqueID == target || (bool)RequiresUpdate.GetValue(panel, null)))
                    for (Control p = panel.Parent; p != null; p = p.Parent)
                        if (p is UpdatePanel && ((UpdatePanel)p).UpdateMode == UpdatePanelUpdateMode.Conditional) ((UpdatePanel)p).Update();
                RefreshAround(child, target);
            }
        }
    }
}
