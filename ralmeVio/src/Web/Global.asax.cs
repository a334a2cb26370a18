using System;
using System.Web;

namespace ralmeVio.Web
{
    /// <summary>
    /// The web program's start (web/Global.asax inherits it).
    /// </summary>
    public partial class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            log4net.Config.XmlConfigurator.Configure();
        }
    }
}
