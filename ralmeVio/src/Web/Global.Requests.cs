using System;
using System.Web;
using ralmeVio.Log.Data.Entities;

namespace ralmeVio.Web
{
    public partial class Global
    {
        /// <summary>
        /// Every request first meets the redirect rules (a changed address is answered with a permanent redirect);
        /// static files are served as they are; any other address is rewritten from its SEO form to the page that
        /// serves it (Default.aspx?SiteId=..&amp;CurrentSiteAliasId=..&amp;PageId=.., or the administration's).
        /// </summary>
        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            string requestedUrl = Request.RawUrl;
            string redirectTo = RedirectUtils.CheckRequestedURL(requestedUrl);
            if (redirectTo != requestedUrl)
            {
                // Ended without Response.End: Mono answers the ThreadAbortException that End throws with a 500 at times.
                Response.RedirectPermanent(redirectTo, false);
                CompleteRequest();
                return;
            }

            if (RewriterUrlUtil.IsStaticFile(requestedUrl))
                return;

            Context.RewritePath(RewriterUrlUtil.FromSeoUrl(Request));
        }

        /// <summary>
        /// A new session is a new visit: it is recorded from the request that starts it.
        /// </summary>
        protected void Session_Start(object sender, EventArgs e)
        {
            Visitor.Save(Visitor.CurrentVisitor, string.Empty);
        }
    }
}
