/*
 * Fills a caller-supplied Visitor record with details of the current request. These are an
 * operating-system label matched from the user-agent string, the client address, the visit time,
 * browser capabilities, URLs and the caller's JavaScript flag. It returns the same object it was
 * given, or null with the record untouched when there is no context or request.
 */
using System;
using System.Linq;
using System.Web;
using ralmeVio.Log.Data.Entities;
using System.Data.Linq;
using log4net;
using ralmeVio.Log.DAO;
using ralmeVio.Log.Data.DataContext;
#region base-using
using ralmeVio.DataCore;
using ralmeVio.Data;
#endregion

namespace ralmeVio.Web
{
    /// <summary>
    /// Summary description for VisitorTracking
    /// </summary>
    public class VisitorTracking
    {
        /// <summary>
        /// Every field listed below is overwritten on each call; OS keeps its earlier value when no
        /// label matches.
        /// </summary>
        public static Visitor GetVisitorDetails(Visitor visitorDetails, HttpContext visitorContext, string isJavascriptDisabled)
        {
            if (visitorContext == null)
                return null;

            if (visitorContext.Request == null)
                return null;


            HttpBrowserCapabilities browser = visitorContext.Request.Browser;

            string UserAgentString = visitorContext.Request.UserAgent;

            // Checks run in order and the first match wins. "Windows NT 5.01" must be tested
            // before "Windows NT 5.0", because an agent containing 5.01 also contains 5.0 and
            // would otherwise be labelled Win2000.
            if (!string.IsNullOrEmpty(UserAgentString))
            {
                if (UserAgentString.Contains("Windows NT 6.1"))
                    visitorDetails.OS = "Win7";

                else if (UserAgentString.Contains("Windows NT 6.0"))
                    visitorDetails.OS = "WinVista";

                else if (UserAgentString.Contains("Windows NT 5.2"))
                    visitorDetails.OS = "Win2003 Server/WinXP x64";

                else if (UserAgentString.Contains("Windows NT 5.1"))
                    visitorDetails.OS = "WinXP";

                else if (UserAgentString.Contains("Windows NT 5.01"))
                    visitorDetails.OS = "Win2000 SP1";

                else if (UserAgentString.Contains("Windows NT 5.0"))
                    visitorDetails.OS = "Win2000";

                else if (UserAgentString.Contains("Windows NT 4.0"))
                    visitorDetails.OS = "Win NT 4.0";

                else if (UserAgentString.Contains("Windows 98"))
                    visitorDetails.OS = "Win98/WinME";

                else if (UserAgentString.Contains("Windows 95"))
                    visitorDetails.OS = "Win95";

                else if (UserAgentString.Contains("Windows CE"))
                    visitorDetails.OS = "WinCE";
            }

            // An absent REMOTE_ADDR is stored as an empty string rather than null.
            visitorDetails.VisitorIP = visitorContext.Request.ServerVariables["REMOTE_ADDR"] != null ? visitorContext.Request.ServerVariables["REMOTE_ADDR"] : "";
            // DateTime.Now gives the server's local time, not UTC.
            visitorDetails.DateOfVisit = DateTime.Now;
            visitorDetails.BrowserName = browser.Browser != null ? browser.Browser : "";
            visitorDetails.BrowserVersion = browser.Version != null ? browser.Version : "";
            visitorDetails.Platform = browser.Platform != null ? browser.Platform : "";
            // EcmaScriptVersion is a Version object, so it is stored as its string form, for
            // example "1.2".
            visitorDetails.JavascriptVersion = browser.EcmaScriptVersion != null ? browser.EcmaScriptVersion.ToString() : "";
            // Stored as read, so it can be null or empty even though the other text fields fall
            // back to "".
            visitorDetails.UserAgentString = UserAgentString;
            visitorDetails.IsMobile = browser.IsMobileDevice;
            visitorDetails.IsCrawler = browser.Crawler;
            visitorDetails.IsAOL = browser.AOL;
            visitorDetails.SupportsCookies = browser.Cookies;
            visitorDetails.URL = visitorContext.Request.Url != null ? visitorContext.Request.Url.ToString() : "";
            visitorDetails.URLReferrer = visitorContext.Request.UrlReferrer != null ? visitorContext.Request.UrlReferrer.ToString() : "";
            visitorDetails.JavascriptDisabled = isJavascriptDisabled;

            return visitorDetails;
        }


    }
}
