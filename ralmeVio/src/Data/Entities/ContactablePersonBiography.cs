/*
 * Maps one biography of a contact record: its type and an optional Remark holding the text, found
 * from ContactablePerson through ContactablePersonId.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// One biography text (a Remark) of a contact record, by type.
    /// </summary>
    [Table(Name = "ContactablePersonBiography")]
    public partial class ContactablePersonBiography : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Remark> _Remark;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ContactablePersonId { get; set; }

        [Column]
        public BiographyType BiographyType { get; set; }

        [Column]
        public int? RemarkId { get; set; }

        [Association(Storage = "_Remark", ThisKey = "RemarkId", OtherKey = "Id", IsForeignKey = true)]
        public Remark Remark
        {
            get { return _Remark.Entity; }
            // Assigning null also clears RemarkId, so the biography loses its text link when
            // saved.
            set { _Remark.Entity = value; RemarkId = value != null ? (int?)value.Id : null; }
        }
    }
}
