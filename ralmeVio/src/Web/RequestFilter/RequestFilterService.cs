/*
 * Decides whether an HTTP request passes the configured filters. ValidRequest returns true
 * whenever the FilterRequests.EnableFiltering appSetting is not exactly "On". Otherwise it loads
 * every rule and rejects the request if any rule judges it invalid. IsValid checks one rule, and
 * IsBetween compares the current local time of day with that rule's window.
 */
namespace ralmeVio.Web.RequestFilter
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;

    public class RequestFilterService : IRequestFilterService
    {
        protected IRequestFilters requestFilters;

        public RequestFilterService(IRequestFilters requestFilters) 
        {
            this.requestFilters = requestFilters;
        }

        public bool ValidRequest(HttpRequest request)
        {
            DateTime currentTime = DateTime.Now;        
            bool isValid = true;
            if (!EnableFiltering)
                isValid = true;
            else if (requestFilters.Load().Any(rf => !this.IsValid(rf, request)))
                isValid = false;

            return isValid;
        }

        static bool EnableFiltering 
        {
            get { return "On".Equals(ConfigurationManager.AppSettings["FilterRequests.EnableFiltering"]); }
        }

        /// <summary>
        /// A URL regex match or an exact user agent match rejects the request at once unless the
        /// status is Allowed. After that, an Allowed rule passes. For any other status, the request
        /// passes when its agent lacks UserAgentIdentifier; when the agent contains it, Denied
        /// rejects and TimeAllowed passes only inside the window. Example: status Denied with
        /// identifier "bot" matches agent "MyBot/1.0" case-insensitively, so the request is
        /// rejected.
        /// </summary>
        public bool IsValid(RequestFilter requestFilter, HttpRequest request)
        {
            var currentTime = DateTime.Now;
            
            // A null agent becomes empty so that IndexOf below can run.
            string userAgent = request.UserAgent ?? "";

            var isValid = true;

            if (!string.IsNullOrEmpty(requestFilter.RequestToBlock))
            {
                // If the request pattern matches URL, evaluate for status
                Regex regex = new Regex(requestFilter.RequestToBlock);
                // Unless the pattern is anchored, the regex can match anywhere in the full URL,
                // query string included.
                if (regex.IsMatch(string.Format("{0}", request.Url)))
                {
                    isValid = requestFilter.Status == RequestStatus.Allowed;
                }
            }

            if (isValid && !string.IsNullOrEmpty(requestFilter.UserAgentToBlock))
            {
                // If the full user agent is defined and equals the request's user agent, evaluate for status
                if (requestFilter.UserAgentToBlock == request.UserAgent)
                {
                    isValid = requestFilter.Status == RequestStatus.Allowed;
                }
            }

            // If the flag is still valid, continue with the algorithm
            if (isValid)
            {
                // Check for allow request status immediately
                isValid = requestFilter.Status == RequestStatus.Allowed;
                if (!isValid)
                {
                    // Check if the agent identifier is found in the user agent string
                    isValid = userAgent.IndexOf(requestFilter.UserAgentIdentifier, StringComparison.CurrentCultureIgnoreCase) == -1;
                    // Evaluate for denied and time given allowances.
                    if (!isValid)
                    {
                        switch (requestFilter.Status)
                        {
                            case RequestStatus.Denied:
                                isValid = false;
                                break;

                            // If either bound is missing, isValid stays false and the request is
                            // rejected.
                            case RequestStatus.TimeAllowed:
                                if (requestFilter.AllowFrom.HasValue && requestFilter.AllowTo.HasValue)
                                    isValid = IsBetween(currentTime, requestFilter.AllowFrom.Value, requestFilter.AllowTo.Value);
                                break;

                            // Any other status lets a matching agent through.
                            default:
                                isValid = true;
                                break;
                        }
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Inclusive time-of-day window. When start &lt; end it is a same-day range; otherwise it
        /// wraps past midnight. For example, start 22:00 and end 06:00 accept 23:30 and 05:00 but
        /// not 12:00. Equal bounds accept every time.
        /// </summary>
        static bool IsBetween(DateTime datetime, TimeSpan start, TimeSpan end)
        {
            TimeSpan given = datetime.TimeOfDay;

            if (start < end)
                return start <= given && given <= end;

            return !(end < given) || !(given < start);
        }
    }
}
