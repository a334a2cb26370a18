using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// One mail of a campaign and when it goes out. Its subject and body may hold [[contact_name]] and
    /// [[signature]].
    /// </summary>
    [Table(Name = "CampaignScheduledEmail")]
    public partial class CampaignScheduledEmail : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Campaign> _Campaign;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int CampaignId { get; set; }

        [Column]
        public DateTime ScheduledDate { get; set; }

        [Column]
        public string Subject { get; set; }

        [Column]
        public string Body { get; set; }

        [Column]
        public bool Sent { get; set; }

        [Association(Storage = "_Campaign", ThisKey = "CampaignId", OtherKey = "Id", IsForeignKey = true)]
        public Campaign Campaign
        {
            get { return _Campaign.Entity; }
            set { _Campaign.Entity = value; if (value != null) CampaignId = value.Id; }
        }

        /// <summary>
        /// The mails of active campaigns that are due at that time and not sent yet.
        /// </summary>
        public static List<CampaignScheduledEmail> List(DateTime dueBy)
        {
            return Factory<calviNoDataContext>.GetEntities<CampaignScheduledEmail>(e => !e.Sent && e.ScheduledDate <= dueBy && e.Campaign != null && e.Campaign.Active);
        }

        /// <summary>
        /// All mails of the campaign.
        /// </summary>
        public static List<CampaignScheduledEmail> List(int campaignId)
        {
            return Factory<calviNoDataContext>.GetEntities<CampaignScheduledEmail>(e => e.CampaignId == campaignId);
        }
    }
}
