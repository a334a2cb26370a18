using System.Web.UI.WebControls;

namespace ralmeVio.Data
{
    /// <summary>
    /// A text box for a date, written in the short date pattern of the request's culture.
    /// </summary>
    public class DateBox : TextBox
    {
    }
}
