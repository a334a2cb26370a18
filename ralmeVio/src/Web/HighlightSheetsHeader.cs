namespace ralmeVio.Web
{
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using ralmeVio.Data.DataContext;

    /// <summary>
    /// Summary description for HighlightSheetsHeader
    /// </summary>
    public class HighlightSheetsHeader : HighlightSheetsItemBase
    {
        
    }
}
