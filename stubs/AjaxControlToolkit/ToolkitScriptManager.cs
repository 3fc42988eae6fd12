// Stands in for the AjaxControlToolkit: ToolkitScriptManager is the framework's ScriptManager
// (UpdatePanels, ScriptManager.RegisterStartupScript, partial rendering); it adds nothing.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ToolkitScriptManager : ScriptManager { }
}
