using System.Web.UI;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// The base of the office screens' user controls.
    /// </summary>
    public class MetroAjaxControlBase : UserControl
    {
    }
}
