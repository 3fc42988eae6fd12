/*
 * Handles application events. Every request whose URL contains PIE is redirected to the lowercase
 * PIE.htc behavior file. Unhandled errors send the user to Erro.aspx with the message in the query
 * string, and each new session is sent to Home.aspx.
 */
using Gestor;
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Resources;

namespace Gestor
{
public class Global : HttpApplication
{
    protected void Application_BeginRequest(object sender, EventArgs e) {

        /* simulação resposta http/s apenas para IE6 à 8*/

        var url = (Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.Url.AbsolutePath);

        // The match is case-sensitive and covers scheme, host and path but not the query. The
        // target is lowercased to scripts/pie.htc, which no longer contains PIE, so following the
        // redirect does not match again.
        if (Regex.IsMatch(url, "PIE"))
        {
            Response.Clear();

            Response.Status = "301 Moved Permanently";

            string behaviorVirtual = VirtualPathUtility.ToAbsolute("~/Scripts/PIE.htc".ToLower());

            Response.AddHeader("Location", behaviorVirtual);

            Response.End();

        }
    }

	void Application_Start(object sender, EventArgs e)
	{

	}

	void Application_End(object sender, EventArgs e)
	{
		//  Código executado na conclusão do aplicativo

	}

	void Application_Error(object sender, EventArgs e)
	{



        var error = Server.GetLastError().GetBaseException();

        // Line breaks become spaces before encoding, so the message arrives as a single line in
        // Erro.aspx's query string.
        string redirect = string.Format("~/Erro.aspx?erro={0}", HttpUtility.UrlEncode(error.Message.Replace("\r"," ").Replace("\n"," ")));


        if (error != null)
        {

            Response.Redirect(redirect);
        }

	}

	void Session_Start(object sender, EventArgs e)
	{

        // Every first request of a session lands on Home.aspx, whatever page was asked for.
        Response.Redirect("~/Home.aspx");
        
	}

	void Session_End(object sender, EventArgs e)
	{
        Response.Redirect("~/Home.aspx");
	}



}
}
