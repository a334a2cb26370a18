using System.Web.UI.WebControls;

namespace ralmeVio.Components
{
    /// <summary>
    /// A repeater of choices (buttons) of which one is selected: its index and value are kept across postbacks.
    /// </summary>
    public class RepeaterSelectedItem : Repeater
    {
        public int SelectedIndex
        {
            get { return (int?)ViewState["SelectedIndex"] ?? -1; }
            set { ViewState["SelectedIndex"] = value; }
        }

        public object SelectedValue
        {
            get { return ViewState["SelectedValue"]; }
            set { ViewState["SelectedValue"] = value; }
        }
    }
}
