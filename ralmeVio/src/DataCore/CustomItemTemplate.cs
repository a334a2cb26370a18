using System.Web.UI;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// A row template of a MultiTemplateRepeater, used for the rows that match its criteria text (Expression).
    /// </summary>
    public class CustomItemTemplate
    {
        public string Expression { get; set; }

        public ITemplate ItemTemplate { get; set; }

        public ITemplate AlternatingItemTemplate { get; set; }
    }
}
