using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A contact's place in a contact group. Setting Contact adds the link to the contact's groups, so a new
    /// link (and a new group) is stored with the contact.
    /// </summary>
    [Table(Name = "ContactGroupContact")]
    public partial class ContactGroupContact : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Contact> _Contact;
        private EntityRef<ContactGroup> _ContactGroup;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ContactId { get; set; }

        [Column]
        public int ContactGroupId { get; set; }

        [Association(Storage = "_Contact", ThisKey = "ContactId", OtherKey = "Id", IsForeignKey = true)]
        public Contact Contact
        {
            get { return _Contact.Entity; }
            set
            {
                _Contact.Entity = value;
                if (value != null)
                {
                    ContactId = value.Id;
                    if (!value.ContactGroupContacts.Contains(this))
                        value.ContactGroupContacts.Add(this);
                }
            }
        }

        [Association(Storage = "_ContactGroup", ThisKey = "ContactGroupId", OtherKey = "Id", IsForeignKey = true)]
        public ContactGroup ContactGroup
        {
            get { return _ContactGroup.Entity; }
            set { _ContactGroup.Entity = value; if (value != null) ContactGroupId = value.Id; }
        }
    }
}
