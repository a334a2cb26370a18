/*
 * Declares an abstract, otherwise empty base for contact box modules on top of
 * AdministrationContactsModule.
 */
using System.Data.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;

namespace ralmeVio.Administration
{
    public abstract class ContactsBoxModule : AdministrationContactsModule
    {
        protected ContactsBoxModule()
        {
        }
    }
}
