/*
 * Holds the regular expression patterns used for URL rewriting, exposed as static string
 * properties of a struct that has no instance state. Some patterns split request URLs, such as the
 * path before and after a ".aspx" segment, or the part before and after "?". Others match HTML
 * tags that carry href, src or action attributes, stylesheet links, scripts and images. The
 * anchored patterns recognise URL prefixes such as http, mailto, tel, ftp, javascript and "#".
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public struct RewriterRegexPattern
{
    public static string SesUrlPattern
    {
        // The dots here are unescaped, so each matches any character. For "/dir/page.aspx/extra",
        // group 1 is "/page.aspx" and group 2 is "/extra".
        get { return "([\\/].[^\\/]*.aspx)(.*)"; }
    }

    public static string QueryStringPattern
    {
        // For "page.aspx?a=1", group 1 is "page.aspx" and group 2 is "a=1".
        get { return "(.[^\\?]*)\\?(.*)"; }
    }

    public static string HrefPattern
    {
        // Group 1 is the tag name, group 2 the attribute name, groups 3 and 5 the optional quotes,
        // and group 4 the URL value.
        get { return "<(a|link|img|script|input|iframe).[^>]*(href|src|action)=(\"|'|)(.[^\"']*)(\"|'|)[^>]*>"; }
    }

    public static string FormPattern
    {
        get { return "<(form).[^>]*(action)=(\"|'|)(.[^\"']*)(\"|'|)[^>]*>"; }
    }

    public static string OverlibImg
    {
        get { return "<img.*?src=('|\")\\+.*?('|\").*>"; }
    }

    public static string ImgPattern
    {
        get { return "<img.[^>]*>"; }
    }

    public static string StaticFilePattern
    {
        // This pattern is not anchored, so a matching extension anywhere in the path counts.
        get { return @"[^.]+[.](jpg|bmp|gif|axd|swf|ashx|zip|rar)"; }
    }
    public static string IcoFilePattern
    {
        get { return @"[^.]+[.](ico)$"; }
    }

    public static string CssPattern
    {
        get { return "<link.[^>]*rel=(\"|'|)stylesheet(\"|'|).[^>]*>"; }
    }

    public static string ThemeCssPattern
    {
        get { return "<link.[^>]*App_Themes.[^>]*rel=(\"|'|)stylesheet(\"|'|).[^>]*>"; }
    }

    public static string ThemeImgPattern
    {
        get { return "<img.*?src=('|\").*App_Themes.*('|\").*>"; }
    }

    public static string ScriptPattern
    {
        get { return "<script.[^>]*src=.[^>]*>"; }
    }

    public static string AspxPattern
    {
        get { return @"\.aspx"; }
    }

    public static string HttpProtocolPattern
    {
        get { return "^http[s]*://"; }
    }

    public static string AbsolutePathPattern
    {
        get { return "^[\\/]"; }
    }

    public static string CurrentPathPattern
    {
        get { return "(.*[\\/]).*\\.aspx.*"; }
    }

    public static string JavascriptHtmlStatementPattern
    {
        get { return "^javascript:"; }
    }

    public static string MailToPattern
    {
        get { return "^mailto:"; }
    }

    public static string TelPattern
    {
        get { return "^tel:"; }
    }

    public static string FTPPattern
    {
        get { return "^ftp://"; }
    }

	public static string AnchorPattern
    {
        get { return "^#"; }
    }
}
