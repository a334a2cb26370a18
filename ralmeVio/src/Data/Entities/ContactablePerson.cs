/*
 * Maps a person's contact record for one site. It holds the photo link, the social and video
 * fields, and child sets of e-mail, phone, address and biography links. The sets are LINQ to SQL
 * EntitySets joined on this record's Id and loaded when first read. The two static delete methods
 * each remove one e-mail or phone link together with the row it points to, then submit at once.
 * ContactAgent reads the photo, phones and e-mails from the record that matches a member's site.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A person's contact record on one site: e-mails, phones, biographies, photo and social links.
    /// </summary>
    [Table(Name = "ContactablePerson")]
    public partial class ContactablePerson : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Person> _Person;
        private EntityRef<Media> _Media;
        /// <summary>
        /// The sets are created here so they are never null on a new record. The setters Assign
        /// into them rather than replacing them, so this instance is kept.
        /// </summary>
        private EntitySet<PersonEmail> _PersonEmails = new EntitySet<PersonEmail>();
        private EntitySet<PersonPhone> _PersonPhones = new EntitySet<PersonPhone>();
        private EntitySet<ContactablePersonBiography> _ContactablePersonBiographies = new EntitySet<ContactablePersonBiography>();
        private EntitySet<PersonAddress> _PersonAddresses = new EntitySet<PersonAddress>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int PersonId { get; set; }

        /// <summary>
        /// ContactAgent picks the first record whose SiteId matches the member site.
        /// </summary>
        [Column]
        public int SiteId { get; set; }

        /// <summary>
        /// The photo (a Media row).
        /// </summary>
        [Column]
        public int? MediaId { get; set; }

        [Column]
        public string Facebook { get; set; }

        [Column]
        public string Twitter { get; set; }

        [Column]
        public string YouTube { get; set; }

        [Column]
        public string YouTubePlaylistId { get; set; }

        [Column]
        public string LinkedIn { get; set; }

        [Column]
        public string Pinterest { get; set; }

        [Column]
        public string GooglePlus { get; set; }

        [Column]
        public string Instagram { get; set; }

        [Column]
        public string Zillow { get; set; }

        [Column]
        public string ZillowScreenName { get; set; }

        [Column]
        public string Trulia { get; set; }

        [Column]
        public string Realtor { get; set; }

        [Column]
        public string Yelp { get; set; }

        [Column]
        public string VideoBioTitle { get; set; }

        [Column]
        public string VideoBioUrl { get; set; }

        [Association(Storage = "_Person", ThisKey = "PersonId", OtherKey = "Id", IsForeignKey = true)]
        public Person Person
        {
            get { return _Person.Entity; }
            // Null leaves PersonId unchanged.
            set { _Person.Entity = value; if (value != null) PersonId = value.Id; }
        }

        [Association(Storage = "_Media", ThisKey = "MediaId", OtherKey = "Id", IsForeignKey = true)]
        public Media Media
        {
            get { return _Media.Entity; }
            // Unlike the Person setter, null also clears MediaId, so setting Media to null drops
            // the photo link when saved.
            set { _Media.Entity = value; MediaId = value != null ? (int?)value.Id : null; }
        }

        /// <summary>
        /// Children are matched on this record's Id against their PersonId column. The child's
        /// PersonId therefore holds the contactable person's id, not the Person's.
        /// </summary>
        [Association(Storage = "_PersonEmails", ThisKey = "Id", OtherKey = "PersonId")]
        public EntitySet<PersonEmail> PersonEmails
        {
            get { return _PersonEmails; }
            set { _PersonEmails.Assign(value); }
        }

        [Association(Storage = "_PersonPhones", ThisKey = "Id", OtherKey = "PersonId")]
        public EntitySet<PersonPhone> PersonPhones
        {
            get { return _PersonPhones; }
            set { _PersonPhones.Assign(value); }
        }

        [Association(Storage = "_PersonAddresses", ThisKey = "Id", OtherKey = "PersonId")]
        public EntitySet<PersonAddress> PersonAddresses
        {
            get { return _PersonAddresses; }
            set { _PersonAddresses.Assign(value); }
        }

        [Association(Storage = "_ContactablePersonBiographies", ThisKey = "Id", OtherKey = "ContactablePersonId")]
        public EntitySet<ContactablePersonBiography> ContactablePersonBiographies
        {
            get { return _ContactablePersonBiographies; }
            set { _ContactablePersonBiographies.Assign(value); }
        }

        /// <summary>
        /// Removes the e-mail link (by its id) and its e-mail from the contact record and the store.
        /// </summary>
        public static void DeletePersonEmail(ContactablePerson contactablePerson, int personEmailId)
        {
            // Only a link in this record's set is found; an unknown id, or one from another
            // record, returns without change.
            var personEmail = contactablePerson.PersonEmails.FirstOrDefault(pe => pe.Id == personEmailId);
            if (personEmail == null)
                return;
            contactablePerson.PersonEmails.Remove(personEmail);
            // The link is taken out of the set first. Then both the e-mail row and the link are
            // marked for deletion, so one SubmitChanges writes them together.
            Factory<calviNoDataContext>.Remove(personEmail.Email);
            Factory<calviNoDataContext>.Remove(personEmail);
            Factory<calviNoDataContext>.SubmitChanges();
        }

        /// <summary>
        /// Removes the phone link (by its id) and its phone from the contact record and the store.
        /// </summary>
        public static void DeletePersonPhone(ContactablePerson contactablePerson, int personPhoneId)
        {
            var personPhone = contactablePerson.PersonPhones.FirstOrDefault(pp => pp.Id == personPhoneId);
            if (personPhone == null)
                return;
            contactablePerson.PersonPhones.Remove(personPhone);
            // Same order as for e-mails: the phone row and its link are removed in one submit.
            Factory<calviNoDataContext>.Remove(personPhone.Phone);
            Factory<calviNoDataContext>.Remove(personPhone);
            Factory<calviNoDataContext>.SubmitChanges();
        }
    }
}
