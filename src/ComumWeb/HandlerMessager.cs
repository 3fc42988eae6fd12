using System;
using System.Web;
using System.Web.UI;

namespace ComumWeb
{
    public static class HandlerMessager
    {
        /// <summary>
        /// Shows the message as a client alert once the response (full or partial) is rendered.
        /// Never throws: it is called from catch blocks, also with a page that is not being served.
        /// </summary>
        public static void MessageBox(Page page, string message)
        {
            try
            {
                if (page == null)
                    return;

                string script = string.Format("alert('{0}');", HttpUtility.JavaScriptStringEncode(message ?? ""));
                // A key per message, so two messages in one request are both shown.
                string chave = "msg" + Guid.NewGuid().ToString("N");

                if (ScriptManager.GetCurrent(page) != null)
                    ScriptManager.RegisterStartupScript(page, page.GetType(), chave, script, true);
                else
                    page.ClientScript.RegisterStartupScript(page.GetType(), chave, script, true);
            }
            catch
            {
            }
        }
    }
}
