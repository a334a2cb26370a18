using System.Web.UI.WebControls;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A required-field validator of a field on one tab of the listing editor.
    /// </summary>
    public class TabRequiredFieldValidator : RequiredFieldValidator
    {
    }
}
