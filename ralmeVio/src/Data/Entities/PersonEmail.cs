/*
 * Maps one PersonEmail row tying a ContactablePerson to an Email through two foreign-key
 * associations; each setter copies the assigned object's Id into its key column, and SaveOrUpdate
 * persists the row.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Links an e-mail address to a contact record (PersonId is the ContactablePerson's id).
    /// </summary>
    [Table(Name = "PersonEmail")]
    public partial class PersonEmail : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<ContactablePerson> _Person;
        private EntityRef<Email> _Email;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// Holds a ContactablePerson id, matching the Person association below, not a Person id.
        /// </summary>
        [Column]
        public int PersonId { get; set; }

        [Column]
        public int EmailId { get; set; }

        [Association(Storage = "_Person", ThisKey = "PersonId", OtherKey = "Id", IsForeignKey = true)]
        public ContactablePerson Person
        {
            get { return _Person.Entity; }
            // Assigning null clears the loaded contact but keeps PersonId; the same holds for
            // Email and EmailId.
            set { _Person.Entity = value; if (value != null) PersonId = value.Id; }
        }

        [Association(Storage = "_Email", ThisKey = "EmailId", OtherKey = "Id", IsForeignKey = true)]
        public Email Email
        {
            get { return _Email.Entity; }
            set { _Email.Entity = value; if (value != null) EmailId = value.Id; }
        }

        public static void SaveOrUpdate(PersonEmail personEmail)
        {
            personEmail.Save();
        }
    }
}
