// Stands in for Google's GoogleApiException (Google.Apis.Urlshortener.v1 is not served by any registry).
using System;

namespace Google
{
    /// <summary>
    /// A call to a Google API that failed: the service refused it or could not be reached.
    /// </summary>
    public class GoogleApiException : Exception
    {
        public GoogleApiException(string serviceName, string message, Exception inner = null)
            : base(message, inner)
        {
            ServiceName = serviceName;
        }

        /// <summary>
        /// The service that was called.
        /// </summary>
        public string ServiceName { get; private set; }
    }
}
