/*
 * Returns the PathTo_wkhtmltopdf appSetting as is, or null when it is absent.
 */
using System.Configuration;

namespace ralmeVio.Web.Pdf
{
   internal class OSUtil
    { 
       public static string GetPathTo_wkhtmltopdf() { 

           return ConfigurationManager.AppSettings["PathTo_wkhtmltopdf"];
       
       }
    }
}
