/*
 * Maps one PersonPhone row tying a ContactablePerson to a Phone; unlike the other link rows,
 * setting Person also registers the row in that contact's PersonPhones so both sides agree before
 * saving.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Links a phone number to a contact record (PersonId is the ContactablePerson's id).
    /// </summary>
    [Table(Name = "PersonPhone")]
    public partial class PersonPhone : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<ContactablePerson> _Person;
        private EntityRef<Phone> _Phone;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PersonId { get; set; }

        [Column]
        public int PhoneId { get; set; }

        [Association(Storage = "_Person", ThisKey = "PersonId", OtherKey = "Id", IsForeignKey = true)]
        public ContactablePerson Person
        {
            get { return _Person.Entity; }
            set
            {
                _Person.Entity = value;
                // With null, neither PersonId nor any PersonPhones collection is touched.
                if (value != null)
                {
                    PersonId = value.Id;
                    // The Contains check stops a repeated assignment of the same contact from
                    // adding this row to PersonPhones twice.
                    if (!value.PersonPhones.Contains(this))
                        value.PersonPhones.Add(this);
                }
            }
        }

        [Association(Storage = "_Phone", ThisKey = "PhoneId", OtherKey = "Id", IsForeignKey = true)]
        public Phone Phone
        {
            get { return _Phone.Entity; }
            // Phone keeps only the key in step; no collection on Phone is updated.
            set { _Phone.Entity = value; if (value != null) PhoneId = value.Id; }
        }

        public static void SaveOrUpdate(PersonPhone personPhone)
        {
            personPhone.Save();
        }
    }
}
