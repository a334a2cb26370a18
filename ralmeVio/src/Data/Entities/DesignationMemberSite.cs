/*
 * Maps the designations an agent holds on a site, one row per member site and designation id. Save
 * checks for an existing pair before inserting. GetByMemberSiteId lists the agent's designations,
 * and Delete removes a row.
 */
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A designation an agent holds on a site.
    /// </summary>
    [Table(Name = "DesignationMemberSite")]
    public partial class DesignationMemberSite : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int MemberSiteId { get; set; }

        [Column]
        public int DesignationId { get; set; }

        /// <summary>
        /// Returns an empty list when the agent holds none.
        /// </summary>
        public static List<DesignationMemberSite> GetByMemberSiteId(int memberSiteId)
        {
            return Factory<calviNoDataContext>.GetTable<DesignationMemberSite>().Where(d => d.MemberSiteId == memberSiteId).ToList();
        }

        public static DesignationMemberSite GetByMemberSiteIdDesignationId(int memberSiteId, int designationId)
        {
            return Factory<calviNoDataContext>.GetTable<DesignationMemberSite>().FirstOrDefault(d => d.MemberSiteId == memberSiteId && d.DesignationId == designationId);
        }

        /// <summary>
        /// Gives the agent the designation unless it has it already.
        /// </summary>
        public static void Save(int memberSiteId, int designationId)
        {
            // Check, then insert: a later call with the same pair finds the first row and does
            // nothing.
            if (GetByMemberSiteIdDesignationId(memberSiteId, designationId) == null)
                new DesignationMemberSite { MemberSiteId = memberSiteId, DesignationId = designationId }.Save();
        }

        public static void Delete(DesignationMemberSite designationMemberSite)
        {
            // Deletes through the entity's own Delete.
            designationMemberSite.Delete();
        }
    }
}
