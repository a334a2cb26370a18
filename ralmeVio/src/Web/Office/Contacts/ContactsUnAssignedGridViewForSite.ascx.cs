/*
 * User control that keeps the selected site id in hdfSiteId through its TryGetValue and Set
 * helpers, so the id lasts across requests; Page_Load does nothing.
 */
namespace ralmeVio.Web.Office.Contacts
{
    using System;
    using ralmeVio.Data.Entities;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using ralmeVio.DataCore;
    using ralmeVio.Data.DataContext;

    public partial class ContactsUnAssignedGridViewForSite : MetroAjaxControlBase
    {
        public int SelectedSiteId
        {
            get { return hdfSiteId.TryGetValue<int>(); }
            set
            {
                hdfSiteId.Set<int>(value);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
