/*
 * Maps one PersonAddress row tying a contact record to an Address; the Address setter copies the
 * address id into AddressId, and SaveOrUpdate persists the link.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Links an address to a contact record (PersonId is the ContactablePerson's id).
    /// </summary>
    [Table(Name = "PersonAddress")]
    public partial class PersonAddress : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Address> _Address;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PersonId { get; set; }

        [Column]
        public int AddressId { get; set; }

        [Association(Storage = "_Address", ThisKey = "AddressId", OtherKey = "Id", IsForeignKey = true)]
        public Address Address
        {
            get { return _Address.Entity; }
            // A null Address leaves AddressId unchanged; only a non-null value updates the key.
            set { _Address.Entity = value; if (value != null) AddressId = value.Id; }
        }

        public static void SaveOrUpdate(PersonAddress personAddress)
        {
            // Delegates entirely to the inherited Save of the row itself.
            personAddress.Save();
        }
    }
}
