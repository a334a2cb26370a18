/*
 * Signs a user in from an encrypted fub query value and redirects them, by default to the
 * administration area. The value decrypts to a userSiteId and an optional redirectUrl. LoginUser
 * wraps Authentication.AuthenticateUser and turns exceptions into false.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using ralmeVio.Administration;
using ralmeVio.DataCore;
using ralmeVio.Web;

namespace ralmeVio.Handlers
{
	public class FubRequestHandler : IHttpHandler, IRequiresSessionState
	{
		private const string QueryStringKey = "fub";

		public void ProcessRequest(HttpContext context)
		{
			string querystring = context.Request.QueryString[QueryStringKey];
			if (!string.IsNullOrEmpty(querystring))
			{
				var returnUrlQueryString = "?" + EncryptDecrypt.Decrypt(querystring.Replace(" ", "+"), true);
				int userSiteId;
				// An unparseable userSiteId becomes 0 and is still passed to AuthenticateUser.
				int.TryParse(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "userSiteId"), out userSiteId);

				var redirectTo = RewriteUrlHelper.GetQueryString(returnUrlQueryString, "redirectUrl");
				if (string.IsNullOrEmpty(redirectTo))
					redirectTo = "~/administration";

				if (LoginUser(userSiteId))
				{
					ObjectDumper.Debug("FubRequestHandler Redirect: " + redirectTo);
					// The redirect only follows a successful sign-in; otherwise, or when the key
					// is missing, the handler writes nothing and the response ends empty.
					context.Response.Redirect(HttpUtility.UrlDecode(redirectTo), true);
				}
			}
		}

		protected bool LoginUser(int userSiteId)
		{
			ObjectDumper.Debug(string.Format("FubRequestHandler LoginUser: {0}", userSiteId));
			try
			{
				return Authentication.AuthenticateUser(userSiteId);
			}
			catch (ThreadAbortException exception)
			{
				ObjectDumper.Error(exception);
			}
			catch (Exception exception)
			{
				ObjectDumper.Error(exception);
			}

			ObjectDumper.Debug(string.Format("Success FubRequestHandler LoginUser: {0}", userSiteId));

			return false;
		}

		public bool IsReusable
		{
			get { return false; }
		}
	}
}
