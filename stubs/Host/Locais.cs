// Glue for the stand-in host, not part of Gestor. Mono reads each <location> of Web.config on the first
// request that falls under it, and publishes the location's configuration before it has read the
// location's own sections: a request that comes in at that moment takes the root's
// <authorization> (deny "?") for the location and keeps it until the application restarts, so a
// visitor then got the sign-in page for Scripts or ScriptResource.axd. This reads every location,
// and its <authorization>, once, before the application's first request goes through its modules.
using System.Configuration;
using System.Web;
using System.Web.Configuration;

namespace Host
{
    public class Locais : IHttpModule
    {
        static readonly object trava = new object();
        static bool lidos;

        public void Init(HttpApplication app)
        {
            lock (trava)
            {
                if (lidos) return;
                foreach (ConfigurationLocation local in WebConfigurationManager.OpenWebConfiguration("/").Locations)
                    local.OpenConfiguration().GetSection("system.web/authorization");
                lidos = true;
            }
        }

        public void Dispose() { }
    }
}
