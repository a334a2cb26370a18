/*
 * Maps a requested URL to a redirect target using rules read from an XML file whose path comes
 * from the RedirectRules app setting. RedirectRules loads every RedirectRule element into
 * RequestFrom/RedirectTo pairs through CacheUtil. CheckRequestedURL runs each RequestFrom as a
 * case-insensitive regular expression and returns the first matching rule's substitution, or the
 * input unchanged. Paths and requests resolve through HttpContext.Current, so the rule loading
 * needs a live request. ReplaceEx is a separate case-insensitive literal replace.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;

using ralmeVio.DataCore;

namespace ralmeVio.Web
{
    /// <summary>
    /// Provide Utils for handling 301/302 Redirect
    /// </summary>
    public class RedirectUtils
    {
        /// <summary>
        /// One rule pair. RequestFrom is a regex pattern and RedirectTo is its replacement text,
        /// which Regex.Replace lets refer to groups such as $1.
        /// </summary>
        private class RedirectRule
        {
            /// <summary>
            /// Initialize rule
            /// </summary>
            /// <param name="requestFrom">Old url</param>
            /// <param name="redirectTo">New url</param>
            public RedirectRule(string requestFrom, string redirectTo)
            {
                this.RequestFrom = requestFrom;
                this.RedirectTo = redirectTo;
            }

            public string RequestFrom
            {
                get;
                private set;
            }
            public string RedirectTo
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Replace <paramref name="pattern" /> with <paramref name="replacement" /> in <paramref name="original" />, ignoring case.
        /// </summary>
        /// <param name="original">String to replace in</param>
        /// <param name="pattern">String to be replaced</param>
        /// <param name="replacement">Replacement string</param>
        /// <returns>Resulted string</returns>
        static string ReplaceEx(string original, string pattern, string replacement)
        {
            // Copies the text between matches, plus the replacement, into a preallocated buffer.
            // inc is the most occurrences that fit times the growth per occurrence: with a 10-char
            // original, a 2-char pattern and a 5-char replacement, the buffer is 10 + 5*3 = 25
            // chars.
            int count, position0, position1;
            count = position0 = position1 = 0;
            string upperString = original.ToUpper();
            string upperPattern = pattern.ToUpper();
            int inc = (original.Length / pattern.Length) *
                      (replacement.Length - pattern.Length);
            char[] chars = new char[original.Length + System.Math.Max(0, inc)];
            // Matching uses the upper-cased copies, but characters are copied from original, so
            // text outside the matches keeps its case.
            while ((position1 = upperString.IndexOf(upperPattern,
                                              position0)) != -1)
            {
                for (int i = position0; i < position1; ++i)
                    chars[count++] = original[i];
                for (int i = 0; i < replacement.Length; ++i)
                    chars[count++] = replacement[i];
                position0 = position1 + pattern.Length;
            }
            // position0 stays 0 only when nothing matched, in which case the input string itself
            // is returned.
            if (position0 == 0) return original;
            for (int i = position0; i < original.Length; ++i)
                chars[count++] = original[i];
            return new string(chars, 0, count);
        }

        private static string StorageFile
        {
            get
            {
                // Maps the configured virtual path to a physical file path on the server.
                return CurrentContext.Server.MapPath(ConfigurationManager.AppSettings["RedirectRules"]);
            }
        }

        private static HttpRequest CurrentRequest
        {
            get
            {
                return CurrentContext.Request;
            }
        }

        private static HttpContext CurrentContext
        {
            get
            {
                return HttpContext.Current;
            }
        }

        private static System.Collections.Generic.List<RedirectRule> RedirectRules
        {
            get
            {
                System.Collections.Generic.List<RedirectRule> retVal;

                // CacheUtil is built with the rule file path, and the lambda is what reads that
                // file. The key is the list type's full name, so the whole rule list sits under
                // one entry.
                var cache = new CacheUtil(StorageFile);
                var cacheKey = string.Format("{0}", typeof(System.Collections.Generic.List<RedirectRule>).FullName);
                retVal = cache.GetFromCache(cacheKey, () =>
                {
                    retVal = new System.Collections.Generic.List<RedirectRule>();
                    var xRoot = XElement.Load(StorageFile);
                    foreach (var xRedirectRule in xRoot.Descendants("RedirectRule"))
                    {
                        // The explicit string casts on XElement turn a missing RequestFrom or
                        // RedirectTo element into null.
                        var rr = new RedirectRule((string)xRedirectRule.Element("RequestFrom"), (string)xRedirectRule.Element("RedirectTo"));
                        retVal.Add(rr);
                    }
                    return retVal;
                });

                return retVal;
            }
        }

        private static string NewUrl
        {
            get;
            set;
        }

        /// <param name="requestedUrl">Current relative Url in Root</param>
        /// <returns>New url if available. Otherwise, the orginal url will be returned.</returns>
        public static string CheckRequestedURL(string requestedUrl)
        {
            //For more specific urls, you can modify and use URL from HttpContext.Context.Request
            string retVal = requestedUrl;

            // take in to account the second parameter of Replace. Ex: requestedUrl="/css/testabc.css", "testabc" will be replaced by "xxxxxx" rule.RedirectTo = "/css/xxxxxx.css")
            var url = (from b in (from rule in RedirectRules
                                  select new
                                              {
                                                  // The query is lazy, so regexes are built rule by
                                                  // rule in file order until FirstOrDefault finds a
                                                  // match. For example, the rule ^/old/(.*)$ → /new/$1
                                                  // turns /OLD/a.aspx into /new/a.aspx, because of
                                                  // IgnoreCase.
                                                  rule,
                                                  regexObject = new Regex(rule.RequestFrom, RegexOptions.IgnoreCase)
                                              })
                       where b.regexObject.IsMatch(requestedUrl)
                       select b.regexObject.Replace(requestedUrl, b.rule.RedirectTo)).FirstOrDefault();
            if (url != null)
            {
                retVal = url;
            }
            return retVal;
        }
    }
}
