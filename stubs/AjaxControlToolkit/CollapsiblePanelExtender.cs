// Stands in for AjaxControlToolkit's CollapsiblePanelExtender (the toolkit is not served by any registry): folds
// the target panel in and out when its header is clicked; Collapsed sets the state the page opens with.
namespace AjaxControlToolkit
{
    /// <summary>
    /// Collapses and expands the target panel.
    /// </summary>
    public class CollapsiblePanelExtender : ExtenderControlBase
    {
        /// <summary>
        /// Whether the panel is folded in when the page opens.
        /// </summary>
        public bool Collapsed
        {
            get { return (bool?)ViewState["Collapsed"] ?? false; }
            set { ViewState["Collapsed"] = value; }
        }

        /// <summary>
        /// Id of the control whose click folds the panel in (may be the same as <see cref="ExpandControlID"/>: it
        /// then toggles).
        /// </summary>
        public string CollapseControlID
        {
            get { return (string)ViewState["CollapseControlID"] ?? string.Empty; }
            set { ViewState["CollapseControlID"] = value; }
        }

        /// <summary>
        /// Id of the control whose click folds the panel out.
        /// </summary>
        public string ExpandControlID
        {
            get { return (string)ViewState["ExpandControlID"] ?? string.Empty; }
            set { ViewState["ExpandControlID"] = value; }
        }

        protected override string GetStartupScript()
        {
            return string.Format(
                "(function (panel, collapse, expand, collapsed) {{" +
                " var p = document.getElementById(panel); if (!p) return;" +
                " p.style.display = collapsed ? 'none' : '';" +
                " var c = document.getElementById(collapse), e = document.getElementById(expand);" +
                " if (c && c === e) {{ c.onclick = function () {{ p.style.display = p.style.display === 'none' ? '' : 'none'; return false; }}; return; }}" +
                " if (c) c.onclick = function () {{ p.style.display = 'none'; return false; }};" +
                " if (e) e.onclick = function () {{ p.style.display = ''; return false; }};" +
                "}})({0}, {1}, {2}, {3});",
                Quote(ClientIdOf(TargetControlID)), Quote(ClientIdOf(CollapseControlID)), Quote(ClientIdOf(ExpandControlID)),
                Collapsed ? "true" : "false");
        }
    }
}
