/*
 * Redirects the response of the request that HttpContext.Current holds, so it needs a live
 * request.
 */
using System.Web;

namespace ralmeVio.Web
{
    /// <summary>
    /// Redirects the current response.
    /// </summary>
    public static class ResponseRedirectUtils
    {
        public static void ResponseRedirect(string url, bool endResponse)
        {
            // With endResponse true, ASP.NET ends the request by throwing ThreadAbortException.
            HttpContext.Current.Response.Redirect(url, endResponse);
        }
    }
}
