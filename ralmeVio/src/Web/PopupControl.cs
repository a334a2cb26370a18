/*
 * Holds a popup control's settings. TemplateArguments, InitialControlToLoad and InitialParams live
 * in ViewState and default to an empty string. The argument string, written as
 * key=value&key=value, is parsed into an in-memory Hashtable the first time GetValueByKey needs
 * it. SiteId is read lazily unless a caller presets it, and OnExit raises the Exit event for a
 * host to handle.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace ralmeVio.Web
{
    /// <summary>
    /// Summary description for PopupControl
    /// </summary>
    public class PopupControl : syriVoModuleBase, IPopupExtender
    {
        #region Member variables

        /// <summary>
        /// Holds the parsed TemplateArguments pairs. It is an instance field, not ViewState, so
        /// each control instance rebuilds it. It is not refreshed if TemplateArguments changes
        /// after it has been filled.
        /// </summary>
        Hashtable hash = new Hashtable();
        private int? siteId;

        #endregion

        #region Methods
        /// <summary>
        /// Splits on '&amp;' and then at the first '=', so "a=1&amp;b=x=y&amp;c" gives a→1 and
        /// b→x=y. The piece c has no '=' and is skipped, as are empty pieces. For duplicate keys
        /// the first one wins, and empty keys are dropped.
        /// </summary>
        private void FillHashTable()
        {

            char[] charsToTrim = { '&' };
            string[] arguments = TemplateArguments.Split(charsToTrim);
            foreach (string line in arguments)
            {
                if (!line.Equals(string.Empty))
                {
                    int separatorIndex = line.IndexOf("=");
                    if (separatorIndex < 0)
                        continue;
                    string tmpKey = string.Empty;
                    string tmpValue = string.Empty;
                    tmpKey = line.Substring(0, separatorIndex);
                    tmpValue = line.Substring(separatorIndex + 1);
                    if (!hash.ContainsKey(tmpKey) && !string.IsNullOrEmpty(tmpKey))
                        hash.Add(tmpKey, tmpValue);
                }
            }

        }

        protected string GetValueByKey(string key)
        {

            string returnValue = string.Empty;
            // Parsing happens only while the table is empty, so an argument string with no valid
            // pair is parsed again on every call.
            if (hash.Count == 0)
            {
                FillHashTable();
            }

            // A missing key yields an empty string rather than null.
            if (hash.ContainsKey(key))
                returnValue = hash[key].ToString();

            return returnValue;
        }

        #endregion

        #region Properties
        public int SiteId
        {
            get
            {
                // Falls back to RewriteUrlHelper.SiteID once and keeps it in the field; a value
                // assigned through the setter beforehand takes precedence.
                if (!this.siteId.HasValue)
                    this.siteId = RewriteUrlHelper.SiteID;
                //if overrden when is needed
                return this.siteId.Value;
            }
            set
            {
                //when you know the siteid already
                this.siteId = value;
            }
        }

        public string TemplateArguments
        {
            get
            {
                // Stores the empty default in ViewState so this and later reads return a string,
                // never null.
                if (this.ViewState["TemplateArguments"] == null)
                    this.ViewState["TemplateArguments"] = string.Empty;

                return (string)this.ViewState["TemplateArguments"];

            }
            set { this.ViewState["TemplateArguments"] = value; }
        }

        protected string InitialControlToLoad
        {
            get
            {
                if (this.ViewState["InitialControlToLoad"] == null)
                    this.ViewState["InitialControlToLoad"] = string.Empty;

                return (string)this.ViewState["InitialControlToLoad"];

            }
            set { this.ViewState["InitialControlToLoad"] = value; }
        }
        protected string InitialParams
        {
            get
            {
                if (this.ViewState["InitialParams"] == null)
                    this.ViewState["InitialParams"] = string.Empty;

                return (string)this.ViewState["InitialParams"];

            }
            set { this.ViewState["InitialParams"] = value; }
        }

        #endregion

        #region IPopupExtender Members

        public event EventHandler Exit;

        public virtual void OnExit(EventArgs e)
        {
            // Raises Exit only when at least one handler is attached.
            if (Exit != null)
                Exit(this, e);

        }

        #endregion
    }
}
