/*
 * Adds a do-nothing LoadPage, optional debug logging, and a page title and section id kept in
 * ViewState to the agent website module base.
 */
using System;
using System.Configuration;
using ralmeVio.DataCore;
using ralmeVio.Web.CacheManager;
using Newtonsoft.Json.Linq;

namespace ralmeVio.Web
{
    public class syriVoAgentWebsiteModuleBase : syriVoAgentWebsiteModuleBaseRoot,ITitlePage,ISection
    {
        protected DateTime startDate = DateTime.Now;
        
        protected override void LoadPage()
        {
            
        }
        protected void Log(string message)
        {
            // SaveLoadingTime is true for any non-empty SaveLoadingTime app setting, even "false";
            // otherwise Log writes nothing.
            if (SaveLoadingTime)
                ObjectDumper.Debug(message);   
        }

        public static bool SaveLoadingTime
        {
            get { return !string.IsNullOrEmpty(ConfigurationManager.AppSettings["SaveLoadingTime"]); }
        }

        /// <summary>
        /// Fetch or set the page title
        /// </summary>
        public string PageTitle
        {
            get { return ViewState["PageTitle"] != null ? (string)ViewState["PageTitle"] : null; }
            set { ViewState["PageTitle"] = value; }
        }

        public int SectionId
        {
            // Reads 0 until a SectionId is stored; a stored value must be an int or the cast
            // throws.
            get { return ViewState["SectionId"] != null ? (int)ViewState["SectionId"] : 0; }
            set { ViewState["SectionId"] = value; }
        }
    }
}
