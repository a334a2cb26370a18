/*
 * Records a message a contact sent, with its text, extra content and send time. The record is
 * linked to the contact and, when EmailId is set, to the address the message went to. Save stores
 * one record.
 */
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
        private EntityRef<Email> _Email;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ContactId { get; set; }

        /// <summary>
        /// Nullable, so a record can exist without any address linked.
        /// </summary>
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
            // Assigning the contact copies its Id into ContactId; assigning null keeps the old id.
            set { _Contact.Entity = value; if (value != null) ContactId = value.Id; }
        }

        /// <summary>
        /// The address the message went to.
        /// </summary>
        [Association(Storage = "_Email", ThisKey = "EmailId", OtherKey = "Id", IsForeignKey = true)]
        public Email Email
        {
            get { return _Email.Entity; }
            // Assigning null leaves EmailId as it was, unlike the Media setter in
            // ContactablePerson.
            set { _Email.Entity = value; if (value != null) EmailId = value.Id; }
        }

        public static void Save(ContactSentEmail sentEmail)
        {
            sentEmail.Save();
        }
    }
}
