// Stands in for AjaxControlToolkit's ToolkitScriptManager (the toolkit is not served by any registry): a
// ScriptManager that writes the page's composite scripts, each named script from ScriptFolder/<name>.js.
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace AjaxControlToolkit
{
    /// <summary>
    /// A ScriptManager whose composite script is the list of named scripts the page and its modules add, written
    /// in the order added.
    /// </summary>
    public class ToolkitScriptManager : ScriptManager
    {
        private readonly List<string> _written = new List<string>();

        /// <summary>
        /// Folder of the named scripts: the script "jQuery" is ScriptFolder/jQuery.js.
        /// </summary>
        public string ScriptFolder
        {
            get { return (string)ViewState["ScriptFolder"] ?? "~/Scripts"; }
            set { ViewState["ScriptFolder"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Modules add scripts up to their own PreRender, after this control's: the list is taken when the whole
            // page has pre-rendered.
            Page.PreRenderComplete += (sender, args) => TakeCompositeScripts();
        }

        protected override void OnPreRender(EventArgs e)
        {
            TakeCompositeScripts();
            base.OnPreRender(e);
        }

        /// <summary>
        /// Moves the named scripts out of the composite script (which would look for them as resources of an
        /// assembly) into the page's script includes, each name once.
        /// </summary>
        private void TakeCompositeScripts()
        {
            foreach (ScriptReference script in CompositeScript.Scripts)
            {
                string path = !string.IsNullOrEmpty(script.Path) ? script.Path : ScriptFolder.TrimEnd('/') + "/" + script.Name + ".js";
                if (_written.Contains(path))
                    continue;
                _written.Add(path);
                ScriptManager.RegisterClientScriptInclude(this, typeof(ToolkitScriptManager), path, ResolveUrl(path));
            }
            CompositeScript.Scripts.Clear();
        }
    }
}
