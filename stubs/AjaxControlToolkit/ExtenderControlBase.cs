// Stands in for AjaxControlToolkit's extender base (the toolkit is not served by any registry): an extender adds
// client behaviour to a target control through a small startup script.
using System;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// Base of the extenders: the target control and the script that gives it its behaviour.
    /// </summary>
    public abstract class ExtenderControlBase : Control
    {
        /// <summary>
        /// Id of the control the extender works on (in the same naming container).
        /// </summary>
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? string.Empty; }
            set { ViewState["TargetControlID"] = value; }
        }

        /// <summary>
        /// The script run when the page (or the update panel holding the extender) loads.
        /// </summary>
        protected abstract string GetStartupScript();

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            RegisterScript("init", GetStartupScript());
        }

        /// <summary>
        /// Runs the script in the browser after this response, full or partial.
        /// </summary>
        protected void RegisterScript(string key, string script)
        {
            ScriptManager.RegisterStartupScript(this, GetType(), ClientID + "_" + key, script, true);
        }

        /// <summary>
        /// The client id of a control named by id next to the extender; the id itself when there is no such control.
        /// </summary>
        protected string ClientIdOf(string controlId)
        {
            if (string.IsNullOrEmpty(controlId))
                return string.Empty;
            Control control = NamingContainer.FindControl(controlId) ?? Page.FindControl(controlId);
            return control != null ? control.ClientID : controlId;
        }

        /// <summary>
        /// A client id as a quoted script string.
        /// </summary>
        protected static string Quote(string clientId)
        {
            return "'" + System.Web.HttpUtility.JavaScriptStringEncode(clientId) + "'";
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
