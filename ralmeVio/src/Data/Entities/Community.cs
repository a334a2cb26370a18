/*
 * Maps a community row and its schools, which are reached through an EntitySet joined on
 * CommunitySchool.CommunityId. It also gives a list of communities sorted by name.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A community (development, village) a property belongs to, with its schools.
    /// </summary>
    [Table(Name = "Community")]
    public partial class Community : Entity<calviNoDataContext>, IIdentifier<int>
    {
        /// <summary>
        /// Created with the object, so CommunitySchools is never null, even on a new Community.
        /// </summary>
        private EntitySet<CommunitySchool> _CommunitySchools = new EntitySet<CommunitySchool>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string CommunityName { get; set; }

        [Column]
        public bool? SeniorCommunityPresent { get; set; }

        [Association(Storage = "_CommunitySchools", ThisKey = "Id", OtherKey = "CommunityId")]
        public EntitySet<CommunitySchool> CommunitySchools
        {
            get { return _CommunitySchools; }
            // Assign replaces the set's contents rather than the set object, so the mapped storage
            // field stays the same instance.
            set { _CommunitySchools.Assign(value); }
        }

        public static List<T> List<T>() where T : Community
        {
            // Generic, so a subtype mapped to this table can be listed as its own type; rows come
            // back ordered by CommunityName, ascending.
            return Factory<calviNoDataContext>.GetTable<T>().OrderBy(c => c.CommunityName).ToList();
        }
    }
}
