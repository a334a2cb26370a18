using System.Web.UI;

namespace ralmeVio.Web
{
    /// <summary>
    /// Control lookups called as methods of a control.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// The control of that id anywhere below root (Helper.FindControlRecursive), or null.
        /// </summary>
        public static Control FindControlRecursive(this Control root, string id)
        {
            return Helper.FindControlRecursive(root, id);
        }
    }
}
