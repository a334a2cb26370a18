/*
 * Tests small web helpers on their own, outside the site host: the two encryption helpers, the
 * per-request cache and the request filter's rules. NewContext builds a bare HttpContext from a
 * URL, with the query taken from the URL and a response written to a string.
 */
using System;
using System.IO;
using System.Web;
using ralmeVio.Web;
using ralmeVio.Web.CacheManager;
using ralmeVio.Web.RequestFilter;
using Xunit;

namespace ralmeVio.Tests
{
    public class WebHelpersTests
    {
        static HttpContext NewContext(string url = "http://127.0.0.1/")
        {
            // The query string is the URL's query without its leading '?', so "?x=wp-login"
            // becomes "x=wp-login".
            var request = new HttpRequest("", url, new Uri(url).Query.TrimStart('?'));
            var context = new HttpContext(request, new HttpResponse(new StringWriter()));
            return context;
        }

        [Fact]
        public void EncryptedValuesComeBackWithBothHelpers()
        {
            // Each helper must decrypt its own output back to the plain text.
            Assert.Equal("ContactId=12", EncryptDecrypt.Decrypt(EncryptDecrypt.Encrypt("ContactId=12", true), true));
            Assert.Equal("ContactId=12", Encryptor.Decrypt(Encryptor.Encrypt("ContactId=12")));
        }

        [Fact]
        public void PerRequestCacheAcquiresOnceAndRemovesByPattern()
        {
            var cache = new PerRequestCacheManager(NewContext());
            int calls = 0;
            Assert.Equal("agent", cache.Get("Member_7", () => { calls++; return "agent"; }));
            // The second Get finds the cached value, returns "agent" and never runs its acquire
            // function, so calls stays at 1.
            Assert.Equal("agent", cache.Get("Member_7", () => { calls++; return "other"; }));
            Assert.Equal(1, calls);
            // The lowercase pattern still removes "Member_7", so matching ignores case.
            cache.RemoveByPattern("member_");
            Assert.False(cache.IsSet("Member_7"));
        }

        [Fact]
        public void RequestFilterRules()
        {
            // The filter service is built with null and used only for IsValid.
            var service = new RequestFilterService(null);
            var request = NewContext("http://127.0.0.1/property/1?x=wp-login").Request;
            // A matching URL pattern rejects unless the filter allows it.
            Assert.False(service.IsValid(new RequestFilter { RequestToBlock = "wp-login", Status = RequestStatus.Denied, UserAgentIdentifier = "" }, request));
            Assert.True(service.IsValid(new RequestFilter { RequestToBlock = "wp-login", Status = RequestStatus.Allowed }, request));
            // With no pattern match, the agent identifier decides; an empty one matches every agent.
            Assert.True(service.IsValid(new RequestFilter { RequestToBlock = "admin", Status = RequestStatus.Denied, UserAgentIdentifier = "bot" }, request));
            Assert.False(service.IsValid(new RequestFilter { Status = RequestStatus.Denied, UserAgentIdentifier = "" }, request));
            // A time window that wraps midnight and covers the whole day lets the request through.
            Assert.True(service.IsValid(new RequestFilter { Status = RequestStatus.TimeAllowed, UserAgentIdentifier = "", AllowFrom = TimeSpan.Zero, AllowTo = TimeSpan.Zero }, request));
        }
    }
}
