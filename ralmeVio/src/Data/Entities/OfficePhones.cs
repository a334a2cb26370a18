/*
 * Maps one OfficePhones row pairing an office id with a Phone row; OfficeId is a plain column,
 * while the Phone association's setter keeps PhoneId in step.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Links a phone number to an office.
    /// </summary>
    [Table(Name = "OfficePhones")]
    public partial class OfficePhones : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Phone> _Phone;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int OfficeId { get; set; }

        [Column]
        public int PhoneId { get; set; }

        [Association(Storage = "_Phone", ThisKey = "PhoneId", OtherKey = "Id", IsForeignKey = true)]
        public Phone Phone
        {
            get { return _Phone.Entity; }
            // Only a non-null Phone rewrites PhoneId; assigning null drops the loaded object but
            // leaves the old key.
            set { _Phone.Entity = value; if (value != null) PhoneId = value.Id; }
        }
    }
}
