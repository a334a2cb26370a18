/*
 * Contract with a readable, writable PageIdForSubPage string.
 */
namespace ralmeVio.Web
{
    public interface IPageIdForSubPage
    {
        string PageIdForSubPage
        {
            get;
            set;
        }
    }
}
