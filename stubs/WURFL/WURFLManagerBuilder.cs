// Stands in for WURFL's WURFLManagerBuilder (not served by any registry): builds the manager once, from the data
// file App_Data/wurfl.xml of the web root (or of the program's folder outside the web).
using System;
using System.IO;
using System.Web.Hosting;

namespace WURFL
{
    /// <summary>
    /// Holds the one device manager of the application.
    /// </summary>
    public static class WURFLManagerBuilder
    {
        private static readonly Lazy<IWURFLManager> _instance = new Lazy<IWURFLManager>(() => new WURFLManager(DataFile));

        /// <summary>
        /// The manager, loaded from the data file on first use.
        /// </summary>
        public static IWURFLManager Instance
        {
            get { return _instance.Value; }
        }

        private static string DataFile
        {
            get
            {
                return HostingEnvironment.IsHosted
                    ? HostingEnvironment.MapPath("~/App_Data/wurfl.xml")
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "wurfl.xml");
            }
        }
    }
}
