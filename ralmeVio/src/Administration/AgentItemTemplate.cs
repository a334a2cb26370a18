/*
 * Acts as an ITemplate: each time it is instantiated, it loads the user control at the stored
 * path, wires that control's Delete event to this module's DeleteAgent handler and adds the
 * control to the container.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Data.Entities;

namespace ralmeVio.Administration
{
    public class AgentItemTemplate : AdministrationAgentsModule, ITemplate
    {
        private string templateControl;

        public override CMS.PermissionLevel Role
        {
            get
            {
                return CMS.PermissionLevel.None;
            }
        }

        public AgentItemTemplate(string templateControl)
        {
            this.templateControl = templateControl;
        }

        public void InstantiateIn(Control container)
        {
            // The control at the stored path must derive from AdministrationAgentsModule;
            // otherwise the cast gives null and the subscription below throws.
            AdministrationAgentsModule listItem = new Page().LoadControl(templateControl) as AdministrationAgentsModule;
            listItem.Delete += DeleteAgent;

            container.Controls.Add(listItem);
        }
    }
}
