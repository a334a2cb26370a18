using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// An administration account: the name and password it signs in with (kept as typed, as the agent editor shows
    /// it back) and the person it is; UserSite rows put it on sites.
    /// </summary>
    [Table(Name = "User")]
    public partial class User : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string UserName { get; set; }

        [Column]
        public string Password { get; set; }

        [Column]
        public string FirstName { get; set; }

        [Column]
        public string LastName { get; set; }

        [Column]
        public string Email { get; set; }
    }
}
