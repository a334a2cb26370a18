using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A named group of contacts of a site, the site's own or one agent's (MemberSiteId).
    /// </summary>
    [Table(Name = "ContactGroup")]
    public partial class ContactGroup : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public int? MemberSiteId { get; set; }

        [Column]
        public DateTime? DateCreated { get; set; }

        /// <summary>
        /// The groups of the site: all of them without an agent, else the agent's own.
        /// </summary>
        public static List<ContactGroup> List(int siteId, MemberSite memberSite)
        {
            return Factory<calviNoDataContext>.GetEntities<ContactGroup>(g => g.SiteId == siteId && (memberSite == null || g.MemberSiteId == memberSite.Id));
        }

        /// <summary>
        /// The site-wide group of that name (one no agent owns), or null.
        /// </summary>
        public static ContactGroup GetByName(string name, int siteId)
        {
            return Factory<calviNoDataContext>.GetTable<ContactGroup>().FirstOrDefault(g => g.Name == name && g.SiteId == siteId && g.MemberSiteId == null);
        }

        /// <summary>
        /// The agent's group of that name on the site, or null.
        /// </summary>
        public static ContactGroup GetByName(string name, int siteId, int memberSiteId)
        {
            return Factory<calviNoDataContext>.GetTable<ContactGroup>().FirstOrDefault(g => g.Name == name && g.SiteId == siteId && g.MemberSiteId == memberSiteId);
        }
    }
}
