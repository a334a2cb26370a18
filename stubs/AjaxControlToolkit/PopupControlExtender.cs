// Stands in for AjaxControlToolkit's PopupControlExtender (the toolkit is not served by any registry): opens a
// panel under the target when it is clicked; Cancel() closes it from the server.
namespace AjaxControlToolkit
{
    /// <summary>
    /// Shows the popup panel under the target control.
    /// </summary>
    public class PopupControlExtender : ExtenderControlBase
    {
        /// <summary>
        /// Id of the panel shown under the target.
        /// </summary>
        public string PopupControlID
        {
            get { return (string)ViewState["PopupControlID"] ?? string.Empty; }
            set { ViewState["PopupControlID"] = value; }
        }

        /// <summary>
        /// Closes the popup in the browser once this response arrives, without changing the target.
        /// </summary>
        public void Cancel()
        {
            RegisterScript("cancel", string.Format(
                "(function (popup) {{ var p = document.getElementById(popup); if (p) p.style.display = 'none'; }})({0});",
                Quote(ClientIdOf(PopupControlID))));
        }

        protected override string GetStartupScript()
        {
            return string.Format(
                "(function (target, popup) {{" +
                " var t = document.getElementById(target), p = document.getElementById(popup); if (!t || !p) return;" +
                " p.style.display = 'none'; p.style.position = 'absolute'; p.style.zIndex = 10000;" +
                " t.onclick = function () {{ var r = t.getBoundingClientRect();" +
                "  p.style.left = (r.left + window.pageXOffset) + 'px'; p.style.top = (r.bottom + window.pageYOffset) + 'px';" +
                "  p.style.display = 'block'; }};" +
                "}})({0}, {1});",
                Quote(ClientIdOf(TargetControlID)), Quote(ClientIdOf(PopupControlID)));
        }
    }
}
