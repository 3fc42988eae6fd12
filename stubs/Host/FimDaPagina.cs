// Glue for the stand-in host, not part of Gestor. Response.Redirect and Response.End stop a page by
// aborting its thread; where a page's catch block takes that abort, Mono at times leaves the thread
// AbortRequested without raising the abort again at the end of the block, so the page went on to
// render (and failed) after its redirect. This ends such a page after its Load and postback events,
// and again after PreRender, as the abort would have.
using System;
using System.Threading;
using System.Web;
using System.Web.UI;

namespace Host
{
    public class FimDaPagina : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.PreRequestHandlerExecute += (s, e) =>
            {
                var page = app.Context.Handler as Page;
                if (page == null) return;
                page.LoadComplete += Termina;
                page.PreRenderComplete += Termina;
            };
        }

        static bool Pendente
        {
            get { return (Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0; }
        }

        static void Termina(object sender, EventArgs e)
        {
            if (!Pendente) return;
            Thread.ResetAbort();
            HttpContext.Current.Response.End();
        }

        public void Dispose() { }
    }
}
