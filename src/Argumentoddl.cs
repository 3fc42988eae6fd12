/*
 * Event arguments that hand one settable string, CampoAFiltrar, from the code raising an event to
 * its handlers; it starts out null.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Gestor
{
	public class Argumentoddl : EventArgs
	{
        private string campoAFiltrar;

        public string CampoAFiltrar
        {
            get { return campoAFiltrar; }
            set { campoAFiltrar = value; }
        }
    }
}
