/*
 * Answers a request that carries an encrypted fub-buyer-account value. It decrypts the value to a
 * contact and a site, creates a buyers account, and writes a small JSON result. CreateBuyerAccount
 * turns every failure into false, so the caller writes Created true only on success.
 */
using System;
using System.Web;
using System.Web.SessionState;
using CsvHelper;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using NReco.PdfGenerator;
using Task = System.Threading.Tasks.Task;

namespace ralmeVio.Handlers
{
	public class FubCreateBuyerAccountRequestHandler : IHttpHandler, IRequiresSessionState
	{
		private const string QueryStringKey = "fub-buyer-account";

		public void ProcessRequest(HttpContext context)
		{
			context.Response.ContentType = "application/json";
			string queryString = context.Request.QueryString[QueryStringKey];
			if (!string.IsNullOrEmpty(queryString))
			{
				// Query-string decoding turns '+' into a space, so putting '+' back restores the
				// encrypted text before decrypting; the leading '?' lets GetQueryString read the
				// decrypted pairs.
				var returnUrlQueryString = "?" + EncryptDecrypt.Decrypt(queryString.Replace(" ", "+"), true);
				int contactId;
				// A missing or non-numeric value leaves the id at 0, and 0 is still passed on.
				int.TryParse(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "contactId"), out contactId);
				int siteId;
				int.TryParse(RewriteUrlHelper.GetQueryString(returnUrlQueryString, "siteId"), out siteId);

				if (CreateBuyerAccount(contactId, siteId))
				{
					ObjectDumper.Debug($"FubCreateBuyerAccountRequestHandler CreateBuyerAccount: {contactId}");
					context.Response.Write("{ \"Created\": \"true\"}");
					return;
				}
			}
			// Reached when the key is missing or account creation fails; the value is the string
			// "false", not a JSON boolean.
			context.Response.Write("{ \"Created\": \"false\"}");
		}

		protected bool CreateBuyerAccount(int contactId, int siteId)
		{
			ObjectDumper.Debug($"FubCreateBuyerAccountRequestHandler CreateBuyerAccount: {contactId}");
			bool isSuccess = false;
			try
			{
				// Success means SaveBuyersAccount returned exactly 1; any other number, or an
				// exception, gives false, and the exception is logged rather than rethrown.
				isSuccess = ContactBase.SaveBuyersAccount(contactId, siteId, 0) == 1;
			}
			catch (System.Threading.ThreadAbortException exception)
			{
				ObjectDumper.Error(exception);
			}
			catch (Exception exception)
			{
				ObjectDumper.Error(exception);
			}

			ObjectDumper.Debug($"{(isSuccess? "Success" : "Failed")} FubCreateBuyerAccountRequestHandler CreateBuyerAccount: {contactId}");

			return isSuccess;
		}

		public bool IsReusable
		{
			get { return false; }
		}
	}
}
