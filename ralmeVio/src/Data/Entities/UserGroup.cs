/*
 * Maps UserGroup rows of the CMS data context, linking an account's UserSite to a rights Group;
 * the two static lookups query that table through Factory.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Puts a CMS account on a site (its UserSite) in a rights group.
    /// </summary>
    [Table(Name = "UserGroup")]
    public partial class UserGroup : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        /// <summary>
        /// Backing store that the Association attribute on Group names as its Storage.
        /// </summary>
        private EntityRef<Group> _Group;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int UserSiteId { get; set; }

        [Column]
        public int GroupId { get; set; }

        [Column]
        public DateTime InsertDate { get; set; }

        [Column]
        public DateTime LastUpdated { get; set; }

        [Association(Storage = "_Group", ThisKey = "GroupId", OtherKey = "Id", IsForeignKey = true)]
        public Group Group
        {
            get { return _Group.Entity; }
            // Setting Group also copies its Id into GroupId so the foreign key column matches the
            // reference; assigning null clears the reference but leaves GroupId unchanged.
            set { _Group.Entity = value; if (value != null) GroupId = value.Id; }
        }

        public static UserGroup GetByUserIdGroupId(int userSiteId, int groupId)
        {
            // Returns null when the account has no row for that group; if duplicate rows exist,
            // one of them is returned.
            return Factory<DataCMSDataContext>.GetTable<UserGroup>().FirstOrDefault(ug => ug.UserSiteId == userSiteId && ug.GroupId == groupId);
        }

        public static List<UserGroup> GetUserGroupByUserSite(int userSiteId)
        {
            // Returns an empty list, not null, when the account is in no group.
            return Factory<DataCMSDataContext>.GetTable<UserGroup>().Where(ug => ug.UserSiteId == userSiteId).ToList();
        }
    }
}
