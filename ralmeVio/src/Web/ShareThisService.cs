/*
 * Holds one share destination and builds its icon file name and a sharer link for it.
 */
using System.Web;

namespace ralmeVio.Web
{
    public class ShareThisService
    {
        public string name { get; set; }

        public string title { get; set; }

        public string type { get; set; }

        public string Image 
        { 
            get 
            {
                // For a name of "email", this gives "email_32.png".
                return name + "_32.png";
            }
        }

        public string ShareUrl
        {
            get
            {
                // The ShareThisUrl setting replaces the default base and needs a trailing slash;
                // the link ends at "url=", so callers append the shared address.
                return (System.Configuration.ConfigurationManager.AppSettings["ShareThisUrl"] ?? "http://wd.sharethis.com/") + "api/sharer.php?destination=" + name + "&url=";
            }
        }
    }
}
