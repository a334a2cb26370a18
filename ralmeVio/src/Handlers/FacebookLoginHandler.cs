/*
 * Handles the Facebook login callback by passing the request's query string to
 * FacebookLoginService and redirecting the browser to the address it returns.
 */
using System.Web;
using System.Web.SessionState;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Services;

namespace ralmeVio.Handlers
{
    public class FacebookLoginHandler : IHttpHandler, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            var facebookLoginService = new FacebookLoginService();

            // The query string is decoded and prefixed with '?' so the service can look up its
            // parameters.
            context.Response.Redirect(HttpUtility.UrlDecode(facebookLoginService.FetchUserSocialDetailAndGetLoginUrl("?" + HttpUtility.UrlDecode(context.Request.QueryString.ToString()))), true);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
