/*
 * One filter rule read from the JSON filter file: a URL regex, an exact user agent, an agent
 * substring, a status and an optional daily allowed window.
 */
namespace ralmeVio.Web.RequestFilter
{
    using System;

    public class RequestFilter
    {
        public string Name { get; set; }

        public string UserAgentIdentifier { get; set; }

        public string RequestToBlock { get; set; }

        public string UserAgentToBlock { get; set; }

        public RequestStatus Status { get; set; }

        public TimeSpan? AllowFrom { get; set; }

        public TimeSpan? AllowTo { get; set; }
    }
}
