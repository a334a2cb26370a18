/*
 * Completes an Instagram authorisation callback. The encrypted k value supplies siteId, sectionId
 * and the final redirectUrl, and InstagramRecentMediaService exchanges and stores the provider's
 * code. The browser is redirected to redirectUrl whether or not a code arrived.
 */
using System;
using System.Web;
using System.Web.SessionState;
using ralmeVio.DataCore;
using ralmeVio.Web;

namespace ralmeVio.Handlers
{
    public class InstagramTokenHandler : IHttpHandler, IRequiresSessionState
    {
        private const string QueryStringKey = "code";
        private const string ExtraQueryString = "k";

        public void ProcessRequest(HttpContext context)
        {
            string querystring = context.Request.QueryString[ExtraQueryString];
            var returnUrlQueryString = "?" + EncryptDecrypt.Decrypt(querystring.Replace(" ", "+"), true);
            int siteId;
            // A missing or non-numeric id parses to 0.
            int.TryParse(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "siteId"), out siteId);
            int sectionId;
            int.TryParse(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "sectionId"), out sectionId);
            var redirectTo = RewriteUrlHelper.GetQueryString(returnUrlQueryString, "redirectUrl");
            var instagramService = new InstagramRecentMediaService();

            string code = context.Request.QueryString[QueryStringKey];
            
            ObjectDumper.Debug("InstagramTokenHandler Site: " + RewriterUrlUtil.GetFullBasePath() + ", Code: " + code);

            if (!string.IsNullOrEmpty(code))
            {
                // The callback address is rebuilt with the same k value and passed along with the
                // code, together with the site and section the token belongs to.
                instagramService.GetAndUpdateToken(code, siteId, ("http://www.demosite.example/instagramtoken.ashx?k=" + querystring), sectionId);
            }
            
            context.Response.Redirect(redirectTo, true);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
