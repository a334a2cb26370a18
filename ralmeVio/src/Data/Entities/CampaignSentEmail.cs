/*
 * Records one campaign mail as one contact got it: the scheduled mail's id, the contact's id and
 * its own Subject and Body columns.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A campaign mail as one contact got it.
    /// </summary>
    [Table(Name = "CampaignSentEmail")]
    public partial class CampaignSentEmail : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Holds the CampaignScheduledEmail id by value only, since no association is mapped here.
        /// </summary>
        [Column]
        public int ScheduledEmailId { get; set; }

        [Column]
        public int ContactId { get; set; }

        [Column]
        public string Subject { get; set; }

        [Column]
        public string Body { get; set; }
    }
}
