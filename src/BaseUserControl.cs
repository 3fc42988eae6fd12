/*
 * Empty shared base type for the application's user controls.
 */
using System.Web.UI;

namespace Gestor
{
    public class BaseUserControl : UserControl
    {
    }
}
