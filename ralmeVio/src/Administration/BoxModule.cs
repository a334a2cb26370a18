/*
 * Provides an abstract administration base whose AgentId maps the logged-in user to a member id.
 */
using System.Data.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;

namespace ralmeVio.Administration
{
    public abstract class BoxModule : AdministrationModule
    {
        public BoxModule()
        {
        }
        protected int AgentId
        {
            get
            {
                int agentId = 0;

                // Any exception from the member lookup is swallowed, so callers get 0 on failure.
                try
                {
                    agentId = MemberUser.GetMemberId(LoggedUser.Id);
                }
                catch
                { 
                    //ignore
                }

                return agentId;
            }

        }
    }
}
