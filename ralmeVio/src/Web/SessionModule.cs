/*
 * Registers three request-pipeline handlers that carry per-request data into log4net's thread
 * context and release data contexts when each request ends. BeginRequest clears any session id
 * left on the thread. When the EnableLogging setting is "On", it also records site id 0, the
 * requested URL, the client address and the referrer. PreRequestHandlerExecute adds the session id
 * once session state exists. EndRequest saves the current DAO transaction, closes the sessions of
 * five data contexts, then clears the transaction. Exceptions in the first two handlers are caught
 * and dropped, so a failure there does not stop the request.
 */
using System;
using System.Web;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;
using ralmeVio.eResourceManager.DataContext;
using ralmeVio.Files.DataContext;
using ralmeVio.Log.Data.DataContext;
using ralmeVio.Log.DAO;
using log4net;
using System.Configuration;

namespace ralmeVio.Web
{
    public class SessionModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(context_BeginRequest);

            context.EndRequest += new EventHandler(context_EndRequest);

            context.PreRequestHandlerExecute += new EventHandler(context_PreRequestHandlerExecute);
        }

        void context_BeginRequest(object sender, EventArgs e)
        {
            try
            {
                // The session id is known once the handler is about to run: until then an entry tells none, not
                // the session of the request this thread served before.
                ThreadContext.Properties.Remove("SessionID");

                // The comparison is exact and case-sensitive; a missing key reads as null and
                // skips every property below.
                if (ConfigurationManager.AppSettings["EnableLogging"] == "On")
                { 
                ThreadContext.Properties["siteId"] = 0;

                ThreadContext.Properties["currentPage"] = HttpContext.Current.Request.Url.ToString();

                ThreadContext.Properties["ip"] = HttpContext.Current.Request.UserHostAddress;

                ThreadContext.Properties["UrlReferrer"] = HttpContext.Current.Request.UrlReferrer;
                }
            }
            catch
            {

            }
        }

        void context_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            try
            {
                // Session is null for handlers that do not use session state, so SessionID stays
                // removed for those requests.
                if (HttpContext.Current.Session != null)
                    ThreadContext.Properties["SessionID"] = HttpContext.Current.Session.SessionID;
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
            
        }

        private void context_EndRequest(object sender, EventArgs e)
        {
            // The save runs first, while every data-context session below is still open.
            DAO.SaveTransaction(DAO.CurrentTransaction);

            // Each data-context type has its own session manager instance, and each is closed in
            // turn.
            SessionManager<calviNoDataContext>.Instance.CloseSession();

            SessionManager<DataCMSDataContext>.Instance.CloseSession();

            SessionManager<FilesDataContext>.Instance.CloseSession();

            SessionManager<ResourceManagerDataContext>.Instance.CloseSession();

            SessionManager<LogDataContext>.Instance.CloseSession();

            // The transaction is reset only after it has been saved and every session has been
            // closed.
            DAO.CurrentTransaction = null;
        }

        public void Dispose()
        {
        }
    }
}
