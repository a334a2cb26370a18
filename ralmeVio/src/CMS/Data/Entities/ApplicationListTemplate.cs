/*
 * Maps the ApplicationListTemplate table, which links a site and its design version to listing
 * templates for each kind of list. ListNoCache reads those links for one site and version.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A listing template a site uses for a kind of list (ListTemplateType), in the order of Weight.
    /// </summary>
    [Table(Name = "ApplicationListTemplate")]
    public partial class ApplicationListTemplate : Entity<DataCMSDataContext>, IIdentifier<Guid>
    {
        private EntityRef<ListTemplate> _ListingTemplate;

        [Column(IsPrimaryKey = true)]
        public Guid Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public SiteVersion SiteVersion { get; set; }

        [Column]
        public Guid ListingTemplateId { get; set; }

        [Column]
        public ListTemplateType ListTemplateType { get; set; }

        [Column]
        public int? Weight { get; set; }

        /// <summary>
        /// Setting the template also copies its Id into ListingTemplateId; setting null keeps the
        /// old key.
        /// </summary>
        [Association(Storage = "_ListingTemplate", ThisKey = "ListingTemplateId", OtherKey = "Id", IsForeignKey = true)]
        public ListTemplate ListingTemplate
        {
            get { return _ListingTemplate.Entity; }
            set { _ListingTemplate.Entity = value; if (value != null) ListingTemplateId = value.Id; }
        }

        /// <summary>
        /// Returns the rows of every list kind for the site and version, in the order the query
        /// yields them, with no sorting by Weight here.
        /// </summary>
        public static List<ApplicationListTemplate> ListNoCache(int siteId, SiteVersion siteVersion)
        {
            return Factory<DataCMSDataContext>.GetEntities<ApplicationListTemplate>(t => t.SiteId == siteId && t.SiteVersion == siteVersion);
        }
    }
}
