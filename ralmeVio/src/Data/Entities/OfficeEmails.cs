/*
 * Maps one OfficeEmails row pairing an office id with an Email row; OfficeId is a plain column,
 * while the Email association's setter keeps EmailId in step.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// Links an e-mail address to an office.
    /// </summary>
    [Table(Name = "OfficeEmails")]
    public partial class OfficeEmails : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Email> _Email;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int OfficeId { get; set; }

        [Column]
        public int EmailId { get; set; }

        [Association(Storage = "_Email", ThisKey = "EmailId", OtherKey = "Id", IsForeignKey = true)]
        public Email Email
        {
            get { return _Email.Entity; }
            // Only a non-null Email rewrites EmailId; assigning null drops the loaded object but
            // leaves the old key.
            set { _Email.Entity = value; if (value != null) EmailId = value.Id; }
        }
    }
}
