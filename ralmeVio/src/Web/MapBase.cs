/*
 * Resolves the site alias for the current request's base path. If no alias matches, a new empty
 * SiteAlias is returned rather than null.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ralmeVio.CMS.Data.Entities;

namespace ralmeVio.Web
{
  public abstract class MapBase: UserControl
  {
    /// <summary>
    /// Current Site Alias for Sub land re-point
    /// </summary>
    protected SiteAlias CurrentSiteAlias
    {
      get
      {
        var fullBasePath = RewriterUrlUtil.GetFullBasePath();
        Log(fullBasePath);
        var siteAliases = SiteAlias.SitesAliasObjectsCollection();
        // The lookup key is the full base path in upper case.
        if (siteAliases[fullBasePath.ToUpper()] != null)
          return (SiteAlias)siteAliases[fullBasePath.ToUpper()];

        return new SiteAlias();
      }
    }

    private void Log(string message)
    {
    }
  }
}
