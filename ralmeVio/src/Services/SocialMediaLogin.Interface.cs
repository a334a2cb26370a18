/*
 * Social media login contract: build a login URL from a site id, URLs and an action, or build one
 * from a query string.
 */
using ralmeVio.Web;
using System.Web.Services;

namespace ralmeVio.Services
{
    public interface ISocialMediaLogin
    {
        string LoginWithSocialMediaUrl(int siteId, string baseUrl, string redirectUrl, string action);
        string FetchUserSocialDetailAndGetLoginUrl(string queryString);
    }
}
