/*
 * Maps one row of the Email table through LINQ to SQL attributes. It offers a lookup by key
 * through the shared Factory of calviNoDataContext and a save handed to the Entity base class, so
 * both work on that one data context.
 */
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An e-mail address of a person, office or contact, with its type and whether it is shown online.
    /// </summary>
    [Table(Name = "Email")]
    public partial class Email : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        /// <summary>
        /// With no Name given, the column is matched by the property name as spelled here, so
        /// renaming this property changes the column it maps to.
        /// </summary>
        [Column]
        public string EmailAddres { get; set; }

        [Column]
        public EmailType EmailType { get; set; }

        [Column]
        public bool? ShowOnline { get; set; }

        [Column]
        public int? PreferenceOrder { get; set; }

        [Column]
        public int? PrivacyType { get; set; }

        [Column]
        public int? ImportedFromMLSId { get; set; }

        [Column]
        public int? SiteId { get; set; }

        public static Email GetEmailByID(int id)
        {
            return Factory<calviNoDataContext>.GetEntity<Email, int>(id);
        }

        public static void SaveOrUpdate(Email email)
        {
            // Only forwards to the Entity base Save; a null email fails here.
            email.Save();
        }
    }
}
