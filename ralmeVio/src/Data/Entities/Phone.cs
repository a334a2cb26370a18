using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A phone number of a person, office or contact, with its type and whether it is shown online.
    /// </summary>
    [Table(Name = "Phone")]
    public partial class Phone : Entity<calviNoDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string AreaCode { get; set; }

        [Column]
        public string LocalNumber { get; set; }

        [Column]
        public string Extension { get; set; }

        [Column]
        public PhoneType PhoneType { get; set; }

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

        /// <summary>
        /// The number with its area code and extension, e.g. "518 555-0100 x12".
        /// </summary>
        public string FullPhoneNumber
        {
            get { return string.Format("{0} {1}", AreaCode, LocalNumber).Trim() + (string.IsNullOrEmpty(Extension) ? "" : " x" + Extension); }
        }

        public static Phone GetPhoneByID(int id)
        {
            return Factory<calviNoDataContext>.GetEntity<Phone, int>(id);
        }

        public static void SaveOrUpdate(Phone phone)
        {
            phone.Save();
        }
    }
}
