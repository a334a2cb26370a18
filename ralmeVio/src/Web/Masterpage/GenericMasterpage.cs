/*
 * Base master page that post-processes its rendered HTML and gives derived pages flags from site
 * settings and the query string, cached in ViewState. Render draws the page into a buffer, inserts
 * a hidden noscript image after the body tag, then writes the result. The agent properties depend
 * on EnableAgentCustomPOC: while it is false, IsAgentSubsite and CustomAgentPOC return false and 0
 * whatever the query string says. SearchesPage picks the agent page type only when IsAgentSubsite
 * is true on its first read.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Web.CacheManager;
using ralmeVio.Web.Components;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;

namespace ralmeVio.Web.Masterpage
{
    public class GenericMasterpage : MasterPage
    {
        protected void Page_PreInit(object sender, EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// Override of Render. 
        /// Captures the HTML output and, if it holds no img link to /NoScript.aspx yet,
        /// writes a hidden img link to /NoScript.aspx inside a noscript block right after the body tag.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            var html = new StringBuilder(1024);
            var hw = new StringWriter(html);
            var hr = new HtmlTextWriter(hw);

            // The whole page is buffered as one string before anything is written to the real
            // writer.
            base.Render(hr);

            var htmlText = hw.ToString();
            // Skips the insertion when the marker text is already present, so a second image is
            // never added.
            if (htmlText.IndexOf("/NoScript.aspx' style='display:none' />") == -1)
            {
                var bodyStart = string.Format("<body>\r\n    <noscript>\r\n        <img src='{0}/NoScript.aspx' style='display:none' />\r\n    </noscript>", RewriterUrlUtil.GetFullBasePath());
                // Only an exact "<body>" tag matches, so a body tag with attributes gets no image.
                // Every exact occurrence is replaced.
                htmlText = htmlText.Replace("<body>", bodyStart);

            }

            hr.Close();
            hw.Close();
            writer.Write(htmlText);
        }



        protected virtual bool IsAgentSubsite
        {
            get
            {
                bool isAgentSite = false;
                if (EnableAgentCustomPOC)
                {

                    // A value stored through the setter wins over the query string. A query value
                    // that does not parse as bool leaves the result false.
                    if (ViewState["IsAgentSubsite"] != null)
                        isAgentSite = (bool)ViewState["IsAgentSubsite"];
                    else
                    {
                        if (!string.IsNullOrEmpty(Request.QueryString["IsAgentSubsite"]))
                            bool.TryParse(Request.QueryString["IsAgentSubsite"], out isAgentSite);

                    }

                }
                return isAgentSite;
            }

            set
            {
                ViewState["IsAgentSubsite"] = value;
            }
        }

        protected virtual bool EnableAgentCustomPOC
        {
            get
            {
                // The setting is parsed once and kept in ViewState. A missing or non-boolean value
                // is stored as false; for example, "yes" gives false.
                if (ViewState["EnableAgentCustomPOC"] == null)
                {
                    bool val;
                    string settingsValue = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("EnableAgentCustomPOC");
                    if (!string.IsNullOrEmpty(settingsValue) && bool.TryParse(settingsValue, out val))
                    {
                        ViewState["EnableAgentCustomPOC"] = val;
                    }
                }

                if (ViewState["EnableAgentCustomPOC"] == null)
                    ViewState["EnableAgentCustomPOC"] = false;

                return (bool)ViewState["EnableAgentCustomPOC"];

            }

            set { ViewState["EnableAgentCustomPOC"] = value; }
        }

        protected virtual int CustomAgentPOC
        {

            get
            {
                Int32 CustomAgentPOC = 0;
                if (EnableAgentCustomPOC)
                {
                    if (ViewState["CustomAgentPOC"] != null)
                        CustomAgentPOC = Int32.Parse(ViewState["CustomAgentPOC"].ToString());
                    else
                    {
                        // A query value that is not an integer leaves the result 0; for example,
                        // "abc" gives 0.
                        if (!string.IsNullOrEmpty(Request.QueryString["CustomAgentPOC"]))
                            Int32.TryParse(Request.QueryString["CustomAgentPOC"], out CustomAgentPOC);
                    }
                }
                return CustomAgentPOC;
            }
             

            set { ViewState["CustomAgentPOC"] = value; }
        }
        protected virtual PageType SearchesPage
        {
            get
            {
                // Cached on first read, so later changes to IsAgentSubsite do not change the page
                // type unless this setter is used.
                if (ViewState["PageType.Searches"] == null)
                    ViewState["PageType.Searches"] = IsAgentSubsite ? PageType.SearchesDetailsPageAgent : PageType.SearchesDetailsPage;

                return (PageType)ViewState["PageType.Searches"];
            }
            set { ViewState["PageType.Searches"] = value; }
        }


        protected virtual Dictionary<string, string> MasterSettings
        {
            get
            {

                // Keeps only settings whose keys start with "SS:" and removes every "SS:" from the
                // key, so "SS:Footer" becomes "Footer". Two keys that reduce to the same name make
                // ToDictionary throw.
                if (ViewState["SS:SiteSettings"] == null)
                    ViewState["SS:SiteSettings"] = Setting.SiteSettings(RewriteUrlHelper.SiteID).Where(b => b.Key.StartsWith("SS:")).Select(b => new { Key = b.Key.Replace("SS:", ""), Value = b.Value }).ToDictionary(b => b.Key, b => b.Value);
                return (Dictionary<string, string>)ViewState["SS:SiteSettings"];
            }
            set { ViewState["SS:SiteSettings"] = value; }
        }
    }
}
