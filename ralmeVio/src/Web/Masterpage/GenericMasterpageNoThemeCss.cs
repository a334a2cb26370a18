/*
 * Renders the master page into a buffer, deletes every match of the theme CSS pattern from the
 * markup, and writes the result to the real output. It also exposes the site settings whose keys
 * begin with "SS:", with the prefix removed, cached in view state after the first read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text.RegularExpressions;
using ralmeVio.CMS.Data.Entities;

namespace ralmeVio.Web.Masterpage
{
    public class GenericMasterpageNoThemeCss : MasterPage
    {

        protected override void Render(HtmlTextWriter writer)
        {
            StringBuilder builder = new StringBuilder(1024);
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter textWriter = new HtmlTextWriter(stringWriter);

            // The base render goes to the in-memory writer so the complete markup can be rewritten
            // before anything reaches the response.
            base.Render(textWriter);
            string masterPageHtml = stringWriter.ToString();
            textWriter.Close();
            stringWriter.Close();

            writer.Write(RewriteHtml(masterPageHtml));
        }

        /// <summary>
        /// Match evaluator that always returns an empty string, so each matched piece of markup is
        /// removed.
        /// </summary>
        public string Rewrite(Match match)
        {
            return "";
        }

        private string RewriteHtml(string htmlToRewrite)
        {
            htmlToRewrite = Regex.Replace(htmlToRewrite, RewriterRegexPattern.ThemeCssPattern, new MatchEvaluator(Rewrite));

            return htmlToRewrite;
        }

        protected virtual Dictionary<string, string> MasterSettings
        {
            get
            {
                // Built once and then read back from view state. Replace strips "SS:" wherever it
                // appears in a key, and ToDictionary throws if two stripped keys end up equal.
                if (ViewState["SS:SiteSettings"] == null) 
                    ViewState["SS:SiteSettings"] =
                        Setting.SiteSettings(RewriteUrlHelper.SiteID)
                           .Where(b => b.Key.StartsWith("SS:"))
                           .Select(b => new {Key = b.Key.Replace("SS:", ""), Value = b.Value})
                           .ToDictionary(b => b.Key, b => b.Value);
                return (Dictionary<string, string>) ViewState["SS:SiteSettings"];
            }
            set { ViewState["SS:SiteSettings"] = value; }
        }
    }
}
