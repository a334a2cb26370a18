using System.Web.UI.WebControls;

namespace ralmeVio.Data
{
    /// <summary>
    /// A text box for a price, written with the culture's group separators ("250,000.00").
    /// </summary>
    public class PriceBox : TextBox
    {
    }
}
