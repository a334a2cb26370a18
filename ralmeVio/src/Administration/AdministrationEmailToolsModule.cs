/*
 * Base class for email tool pages. It provides the site's full base path, that path cut before the
 * running page, a placeholder for missing listing pictures, and a recursive control search that
 * starts from this control.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.Web;
using ralmeVio.Data.Entities;

namespace ralmeVio.Administration
{
    public abstract class AdministrationEmailToolsModule : AdministrationModule
    {
        protected string FullUrl
        {
            get
            {
                return RewriterUrlUtil.GetFullBasePath();
            }
        }
        protected string BaseUrl
        {
            get
            {
                // Keeps the text before the character that precedes RunningPage; if the page name
                // is not found, IndexOf returns -1 and Substring throws.
                return FullUrl.Substring(0, FullUrl.ToString().IndexOf(RewriteUrlHelper.RunningPage) - 1);
            }
        }

        protected string ListingPicture(string picturePath)
        {
            if (!string.IsNullOrEmpty(picturePath))
                return (string.Format("{0}", picturePath.ToString()));
            else
                return (string.Format("{0}", "images/white.jpg"));
        }

        protected Control FindControlRecursive(string id)
        {
            return Helper.FindControlRecursive(this, id);
        }
    }
}
