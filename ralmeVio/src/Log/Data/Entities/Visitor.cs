using System;
using System.Data.Linq.Mapping;
using System.Web;
using ralmeVio.DataCore;
using ralmeVio.Log.Data.DataContext;
using ralmeVio.Web;

namespace ralmeVio.Log.Data.Entities
{
    /// <summary>
    /// A visit (a session) to a site: the visitor's address, browser and system, the first page and its referrer,
    /// and whether scripts were off. One row per session, kept current as the session goes on.
    /// </summary>
    [Table(Name = "Visitor")]
    public partial class Visitor : Entity<LogDataContext>, IIdentifier<int>
    {
        private const string SessionKey = "Visitor";

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public DateTime DateOfVisit { get; set; }

        [Column]
        public string VisitorIP { get; set; }

        [Column]
        public string OS { get; set; }

        [Column]
        public string Platform { get; set; }

        [Column]
        public string BrowserName { get; set; }

        [Column]
        public string BrowserVersion { get; set; }

        [Column]
        public string JavascriptVersion { get; set; }

        [Column]
        public string JavascriptDisabled { get; set; }

        [Column]
        public string UserAgentString { get; set; }

        [Column]
        public bool IsMobile { get; set; }

        [Column]
        public bool IsCrawler { get; set; }

        [Column]
        public bool IsAOL { get; set; }

        [Column]
        public bool SupportsCookies { get; set; }

        [Column]
        public string URL { get; set; }

        [Column]
        public string URLReferrer { get; set; }

        /// <summary>
        /// The visit of the current session (a new one when the session has none yet).
        /// </summary>
        public static Visitor CurrentVisitor
        {
            get
            {
                var session = HttpContext.Current.Session;
                var visitor = session[SessionKey] as Visitor;
                if (visitor == null)
                    session[SessionKey] = visitor = new Visitor();
                return visitor;
            }
        }

        /// <summary>
        /// Fills the visit from the current request (VisitorTracking) and stores it.
        /// </summary>
        public static void Save(Visitor visitor, string isJavascriptDisabled)
        {
            if (VisitorTracking.GetVisitorDetails(visitor, HttpContext.Current, isJavascriptDisabled) != null)
                visitor.Save();
        }
    }
}
