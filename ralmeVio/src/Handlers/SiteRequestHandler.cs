/*
 * Signs a site user in from an encrypted k value holding userId, siteId and redirectUrl, then
 * redirects to that address or to the account home page. The redirect happens whether or not
 * LoginUser succeeds. LoginUser logs and swallows exceptions and returns false.
 */
using System;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using ralmeVio.DataCore;
using ralmeVio.Web;

namespace ralmeVio.Handlers
{
	public class SiteRequestHandler : IHttpHandler, IRequiresSessionState
	{
		private const string QueryStringKey = "k";

		public void ProcessRequest(HttpContext context)
		{
			string querystring = context.Request.QueryString["k"];
			if (!string.IsNullOrEmpty(querystring))
			{
				// Spaces go back to '+' because query-string decoding turns '+' into a space, and
				// the leading '?' lets GetQueryString parse the decrypted pairs.
				var returnUrlQueryString = "?" + EncryptDecrypt.Decrypt(querystring.Replace(" ", "+"), true);
				int userId;
				int.TryParse(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "userId"), out userId);

				int siteId;
				int.TryParse(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "siteId"), out siteId);

				var redirectTo = RewriteUrlHelper.GetQueryString(returnUrlQueryString, "redirectUrl");
				if (string.IsNullOrEmpty(redirectTo)) redirectTo = "~/myaccounthome";

				if (LoginUser(userId, siteId))
				{
					ObjectDumper.Debug("SiteRequestHandler Redirect: " + redirectTo);
				}
				// redirectUrl is URL-decoded only once, here.
				context.Response.Redirect(HttpUtility.UrlDecode(redirectTo), true);
			}
		}

		protected bool LoginUser(int userId, int siteId)
		{
			ObjectDumper.Debug(string.Format("SiteRequestHandler LoginUser: {0}", userId));
			try
			{
				var account = new MyAccount();
				return MyAccount.UserLogin(userId, siteId);
			}
			catch (ThreadAbortException exception)
			{
				ObjectDumper.Error(exception);
			}
			catch (Exception exception)
			{
				ObjectDumper.Error(exception);
			}

			ObjectDumper.Debug(string.Format("Success SiteRequestHandler LoginUser: {0}", userId));

			return false;
		}

		public bool IsReusable
		{
			get { return false; }
		}

	}
}
