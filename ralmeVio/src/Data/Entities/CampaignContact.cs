/*
 * Links one contact to one campaign's list by ids alone, with no association properties, and reads
 * a campaign's list back as contact ids.
 */
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A contact on a campaign's list.
    /// </summary>
    [Table(Name = "CampaignContact")]
    public partial class CampaignContact : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int CampaignId { get; set; }

        [Column]
        public int ContactId { get; set; }

        public static List<int> ListContactIDs(int campaignId)
        {
            // The query filters and projects, so only ContactId values come back. An unknown
            // campaign gives an empty list, and a contact linked twice appears twice.
            return Factory<calviNoDataContext>.GetTable<CampaignContact>().Where(c => c.CampaignId == campaignId).Select(c => c.ContactId).ToList();
        }
    }
}
