using System.Web.UI;

namespace ralmeVio.Web
{
    /// <summary>
    /// Base for the controls of a listing's details template that go with its points of contact; a control
    /// names the contact template it loads (ListingDetailsPictures loads none).
    /// </summary>
    public class ControlPOCBase : UserControl
    {
        protected virtual string ContactTemplateToLoad
        {
            get { return string.Empty; }
        }
    }
}
