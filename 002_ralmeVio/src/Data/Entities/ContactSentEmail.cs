using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A copy of a message a contact sent through a site's form, kept with the contact.
    /// </summary>
    [Table(Name = "ContactSentEmail")]
    public partial class ContactSentEmail : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Contact> _Contact;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ContactId { get; set; }

        [Column]
        public int? EmailId { get; set; }

        [Column]
        public DateTime? DateSent { get; set; }

        [Column]
        public string Message { get; set; }

        [Column]
        public string ExtraContent { get; set; }

        [Association(Storage = "_Contact", ThisKey = "ContactId", OtherKey = "Id", IsForeignKey = true)]
        public Contact Contact
        {
            get { return _Contact.Entity; }
            set { _Contact.Entity = value; if (value != null) ContactId = value.Id; }
        }

        public static void Save(ContactSentEmail sentEmail)
        {
            sentEmail.Save();
        }
    }
}
