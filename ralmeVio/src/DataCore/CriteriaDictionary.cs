using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web.Hosting;
using System.Xml.Linq;

namespace ralmeVio.DataCore
{
    /// <summary>
    /// The criteria dictionary: the file the "CriteriaStructDictionaryLocation" setting names (app-relative "~/..."
    /// on the web, else relative to the program's folder), one &lt;CriteriaStruct AspControl QSValue DBObject
    /// Operand /&gt; element per search control. It is read once and again when the file changes.
    /// </summary>
    public static class CriteriaDictionary
    {
        /// <summary>
        /// What joins the values of an "In" criterion, in the query string as in the criteria text.
        /// </summary>
        public static string InSeparator
        {
            get { return ","; }
        }

        /// <summary>
        /// The entry of a search control, or a default CriteriaStruct when it has none.
        /// </summary>
        public static CriteriaStruct GetCriteriaStruct(string aspControl)
        {
            return Entries.FirstOrDefault(e => string.Equals(e.AspControl, aspControl, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The entry of a query-string name, or a default CriteriaStruct when it has none.
        /// </summary>
        internal static CriteriaStruct GetCriteriaStructByQueryString(string name)
        {
            return Entries.FirstOrDefault(e => string.Equals(e.QSValue, name, StringComparison.OrdinalIgnoreCase));
        }

        static string Location
        {
            get
            {
                string location = ConfigurationManager.AppSettings["CriteriaStructDictionaryLocation"] ?? "CriteriaStruct.xml";
                if (location.StartsWith("~") && HostingEnvironment.IsHosted)
                    return HostingEnvironment.MapPath(location);
                return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, location.TrimStart('~', '/')));
            }
        }

        static List<CriteriaStruct> Entries
        {
            get
            {
                string file = Location;
                return new CacheUtil(file).GetFromCache(typeof(CriteriaDictionary).FullName + file, () =>
                    XDocument.Load(file).Root.Elements().Select(e => new CriteriaStruct
                    {
                        AspControl = (string)e.Attribute("AspControl"),
                        QSValue = (string)e.Attribute("QSValue"),
                        DBObject = (string)e.Attribute("DBObject"),
                        Operand = (Operand)Enum.Parse(typeof(Operand), (string)e.Attribute("Operand") ?? "Equal", true)
                    }).ToList());
            }
        }
    }
}
