/*
 * Holds a pair of strings, a name and a value, through plain get/set properties with no checks, so
 * either may be null.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Gestor.Trans_Bancaria {
    public class ListaRet {
        string name, valor;

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public string Valor {
            get { return valor; }
            set { valor = value; }
        }

    }
}
