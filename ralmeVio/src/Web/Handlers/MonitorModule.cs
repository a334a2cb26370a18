/*
 * Runs every request through RequestFilterService once session state has been acquired. Rejected
 * requests get 304 Not Modified and are ended, so no handler runs. IsValid also writes a
 * diagnostic dump of the request when the MonitorEnabled app setting is exactly On, for both
 * accepted and rejected requests.
 */
using ralmeVio.DataCore;
using ralmeVio.Web.RequestFilter;
using System;
using System.Configuration;
using System.Text;
using System.Web;

namespace ralmeVio.Web.Handlers
{
    public class MonitorModule : IHttpModule
    {
        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.PostAcquireRequestState += new EventHandler(Context_PostAcquireRequestState);
        }

        private void Context_PostAcquireRequestState(object sender, EventArgs e)
        {
            if (IsValid(HttpContext.Current))
                return;
            HttpContext.Current.Response.StatusCode = 304;
            HttpContext.Current.Response.Status = "304 Not Modified";
            // Response.End stops all further processing of this request once the 304 status is
            // set.
            HttpContext.Current.Response.End();
        }

        private bool IsValid(HttpContext context)
        {
            var request = context.Request;
            var filters = new RequestFilters(context);
            var filtersService = new RequestFilterService(filters);

            //Verifica si paso la validacion...
            var isValid = filtersService.ValidRequest(request);

            // Any other value, including a missing setting, skips the dump.
            if("On".Equals(ConfigurationManager.AppSettings["MonitorEnabled"]))
            {
                var sb = new StringBuilder();

                sb.Append(string.Format("Valid Request: {0}", isValid));
                sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);

                sb.Append("UserAgent: " + request.UserAgent);
                sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);

                sb.Append(string.Format("Path: {0}", request.Url));
                sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);

                sb.Append(string.Format("QueryString: {0}", request.QueryString));
                sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);

                sb.Append(string.Format("Form: {0}", request.Form));
                sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);

                sb.Append(string.Format("ServerVariables: {0}", request.ServerVariables));
                sb.Append(Environment.NewLine); sb.Append(Environment.NewLine);

                // The dump holds validity, user agent, URL, query string, form and server
                // variables, each followed by a blank line. It is passed to the monitor together
                // with the user agent.
                ObjectDumper.Monitor(sb.ToString(), request.UserAgent);
            }

            return isValid;
        }
    }
}
