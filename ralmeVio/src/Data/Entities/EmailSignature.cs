using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A signature put under the mails of a site: an agent's own (MemberId) or the site's (no MemberId); the
    /// default one of each is used.
    /// </summary>
    [Table(Name = "EmailSignature")]
    public partial class EmailSignature : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public int? MemberId { get; set; }

        [Column]
        public bool? IsDefault { get; set; }

        [Column]
        public string Body { get; set; }

        /// <summary>
        /// All signatures of the site, the agents' and its own.
        /// </summary>
        public static List<EmailSignature> GetEmailSignatures(int siteId)
        {
            return Factory<calviNoDataContext>.GetEntities<EmailSignature>(s => s.SiteId == siteId);
        }

        /// <summary>
        /// The agent's signatures on the site.
        /// </summary>
        public static List<EmailSignature> GetEmailSignatures(int? memberId, int siteId)
        {
            return Factory<calviNoDataContext>.GetEntities<EmailSignature>(s => s.SiteId == siteId && s.MemberId == memberId);
        }

        public static EmailSignature GetDefaultSignatureByMemberID(int memberId, int siteId)
        {
            return GetEmailSignatures(memberId, siteId).FirstOrDefault(s => s.IsDefault == true);
        }

        public static EmailSignature GetSiteDefaultSignature(int siteId)
        {
            return GetEmailSignatures(null, siteId).FirstOrDefault(s => s.IsDefault == true);
        }
    }
}
