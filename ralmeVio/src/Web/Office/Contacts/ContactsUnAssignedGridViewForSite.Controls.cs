using System.Web.UI.WebControls;

namespace ralmeVio.Web.Office.Contacts
{
    public partial class ContactsUnAssignedGridViewForSite
    {
        /// <summary>
        /// The hidden field of the markup that keeps the chosen site.
        /// </summary>
        protected HiddenField hdfSiteId;
    }
}
