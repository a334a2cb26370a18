// Stands in for AjaxControlToolkit's ModalPopupExtender (the toolkit is not served by any registry): shows a panel
// over a shaded page when the target is clicked; Show() and Hide() open and close it from the server.
namespace AjaxControlToolkit
{
    /// <summary>
    /// Opens the popup panel in front of the page, modally.
    /// </summary>
    public class ModalPopupExtender : ExtenderControlBase
    {
        /// <summary>
        /// Id of the panel shown as the popup.
        /// </summary>
        public string PopupControlID
        {
            get { return (string)ViewState["PopupControlID"] ?? string.Empty; }
            set { ViewState["PopupControlID"] = value; }
        }

        /// <summary>
        /// Id of a control in the popup whose click closes it (optional).
        /// </summary>
        public string CancelControlID
        {
            get { return (string)ViewState["CancelControlID"] ?? string.Empty; }
            set { ViewState["CancelControlID"] = value; }
        }

        /// <summary>
        /// Css class of the shade laid over the page.
        /// </summary>
        public string BackgroundCssClass
        {
            get { return (string)ViewState["BackgroundCssClass"] ?? string.Empty; }
            set { ViewState["BackgroundCssClass"] = value; }
        }

        /// <summary>
        /// Whether the popup is open when this response reaches the browser.
        /// </summary>
        private bool Shown
        {
            get { return (bool?)ViewState["Shown"] ?? false; }
            set { ViewState["Shown"] = value; }
        }

        public void Show()
        {
            Shown = true;
        }

        public void Hide()
        {
            Shown = false;
        }

        protected override string GetStartupScript()
        {
            return string.Format(
                "(function (target, popup, cancel, shadeClass, shown) {{" +
                " var p = document.getElementById(popup); if (!p) return;" +
                " var shade = document.getElementById(popup + '_shade');" +
                " if (!shade) {{ shade = document.createElement('div'); shade.id = popup + '_shade'; shade.className = shadeClass;" +
                "  shade.style.cssText = 'position:fixed;left:0;top:0;width:100%;height:100%;z-index:10000;background:rgba(0,0,0,.4)';" +
                "  document.body.appendChild(shade); }}" +
                " p.style.position = 'fixed'; p.style.left = '50%'; p.style.top = '50%'; p.style.transform = 'translate(-50%,-50%)'; p.style.zIndex = 10001;" +
                " function set(open) {{ p.style.display = open ? 'block' : 'none'; shade.style.display = open ? 'block' : 'none'; return false; }}" +
                " var t = document.getElementById(target); if (t) t.onclick = function () {{ return set(true); }};" +
                " var c = document.getElementById(cancel); if (c) c.onclick = function () {{ return set(false); }};" +
                " set(shown);" +
                "}})({0}, {1}, {2}, {3}, {4});",
                Quote(ClientIdOf(TargetControlID)), Quote(ClientIdOf(PopupControlID)), Quote(ClientIdOf(CancelControlID)),
                Quote(BackgroundCssClass), Shown ? "true" : "false");
        }
    }
}
