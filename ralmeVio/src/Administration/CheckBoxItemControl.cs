/*
 * Defines a user control that raises SelectItem through OnSelectItem, and a template that loads
 * such a control from a stored path and adds it to each container.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq.Expressions;
using System.Web.UI;

namespace ralmeVio.Administration
{  
    public class CheckBoxItemControl : System.Web.UI.UserControl
    {
        private bool ItemSelected { get; set; }

        public event EventHandler SelectItem;

        public void OnSelectItem(EventArgs e)
        {
            // With no subscribers, the call does nothing.
            if (SelectItem != null)
            {
                SelectItem(this, e);
            }
        }
    }

    public class CheckBoxItemTemplate : CheckBoxItemControl, ITemplate
    {
        private string listItemTemplateControl;
      
        public CheckBoxItemTemplate(string listItemTemplateControl)
        {
            this.listItemTemplateControl = listItemTemplateControl;
        }
        public void InstantiateIn(Control container)
        {
            // A control at the path that is not a CheckBoxItemControl comes back from the cast as
            // null.
            CheckBoxItemControl listItem = new Page().LoadControl(listItemTemplateControl)as CheckBoxItemControl;
            container.Controls.Add(listItem);
        }
    }
}
