namespace ralmeVio.Web
{
    /// <summary>
    /// "Default.aspx?SiteId=..&amp;PageId=.." addresses written as their SEO form (RewriterUrlUtil.ToSeoUrl).
    /// </summary>
    public static class SeoUrlExtensions
    {
        public static string ToSeoUrl(this string path)
        {
            return RewriterUrlUtil.ToSeoUrl(path);
        }

        /// <summary>
        /// Without the application path, the address starts with the site's home URL (for e-mails).
        /// </summary>
        public static string ToSeoUrl(this string path, bool useApplicationPath)
        {
            return RewriterUrlUtil.ToSeoUrl(path, useApplicationPath);
        }
    }
}
