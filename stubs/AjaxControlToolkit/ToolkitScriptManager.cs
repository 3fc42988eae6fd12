// Stands in for the AjaxControlToolkit: ToolkitScriptManager is the framework's ScriptManager
// (UpdatePanels, ScriptManager.RegisterStartupScript, partial rendering). Mono renders a refreshed
// UpdatePanel only inside refreshed panels, so on a partial postback it refreshes the panels around it.
using System;
using System.Reflection;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ToolkitScriptManager : ScriptManager
    {
        static readonly PropertyInfo RequiresUpdate = typeof(UpdatePanel).GetProperty("RequiresUpdate", BindingFlags.Instance | BindingFlags.NonPublic);

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (IsInAsyncPostBack)
                Page.PreRenderComplete += delegate { RefreshAround(Page, (Page.Request.Form[UniqueID] ?? "").Split('|')[0]); };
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
