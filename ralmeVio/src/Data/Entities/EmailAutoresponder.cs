using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// The reply a contact gets after a form of a given activity type: the site's own (SiteId), or the
    /// general one all sites share (SiteId 0), whose body marks the parts a site's own text and the signature
    /// replace (&lt;!--AUTORESPONDER--&gt;, &lt;!--SIGNATURE--&gt;).
    /// </summary>
    [Table(Name = "EmailAutoresponder")]
    public partial class EmailAutoresponder : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public ContactActivityType? ActivityType { get; set; }

        /// <summary>
        /// The site's reply for activity types that have none of their own.
        /// </summary>
        [Column]
        public bool IsDefault { get; set; }

        [Column]
        public string Subject { get; set; }

        [Column]
        public string Body { get; set; }

        public static EmailAutoresponder GetEmailAutoresponder(ContactActivityType activityType, int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<EmailAutoresponder>().FirstOrDefault(a => a.SiteId == siteId && a.ActivityType == activityType);
        }

        public static EmailAutoresponder GetDefaultAutoresponder(int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<EmailAutoresponder>().FirstOrDefault(a => a.SiteId == siteId && a.IsDefault);
        }
    }
}
