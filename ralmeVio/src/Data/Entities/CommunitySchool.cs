/*
 * Maps a school row that belongs to one community, with its SchoolCategory, its name and an
 * optional district number.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A school serving a community.
    /// </summary>
    [Table(Name = "CommunitySchool")]
    public partial class CommunitySchool : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Community> _Community;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int CommunityId { get; set; }

        [Column]
        public SchoolCategory SchoolCategory { get; set; }

        [Column]
        public string SchoolName { get; set; }

        /// <summary>
        /// Nullable, so a school without a district number stores null rather than 0.
        /// </summary>
        [Column]
        public int? DistrictNumber { get; set; }

        /// <summary>
        /// Setting a Community copies its Id into CommunityId. Setting null clears the reference
        /// but leaves CommunityId unchanged.
        /// </summary>
        [Association(Storage = "_Community", ThisKey = "CommunityId", OtherKey = "Id", IsForeignKey = true)]
        public Community Community { get { return _Community.Entity; } set { _Community.Entity = value; if (value != null) CommunityId = value.Id; } }
    }
}
