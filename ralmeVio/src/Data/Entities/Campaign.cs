using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// An e-mail campaign of a site: scheduled mails to a list of contacts, signed with one signature; it stays
    /// active until its last scheduled mail is sent.
    /// </summary>
    [Table(Name = "Campaign")]
    public partial class Campaign : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<EmailSignature> _EmailSignature;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int SiteId { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public bool Active { get; set; }

        [Column]
        public int? EmailSignatureId { get; set; }

        [Association(Storage = "_EmailSignature", ThisKey = "EmailSignatureId", OtherKey = "Id", IsForeignKey = true)]
        public EmailSignature EmailSignature
        {
            get { return _EmailSignature.Entity; }
            set { _EmailSignature.Entity = value; if (value != null) EmailSignatureId = value.Id; }
        }
    }
}
