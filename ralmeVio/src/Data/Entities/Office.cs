using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A real-estate office (branch) whose agents are members.
    /// </summary>
    [Table(Name = "Office")]
    public partial class Office : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Address> _DisplayAddress;
        private EntityRef<Email> _DisplayEmail;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string OfficeName { get; set; }

        [Column] public int? NRDSMLSId { get; set; }

        [Column]
        public string BranchMLSCode { get; set; }

        [Column]
        public int? DisplayAddressId { get; set; }

        [Column]
        public int? DisplayEmailId { get; set; }

        [Association(Storage = "_DisplayAddress", ThisKey = "DisplayAddressId", OtherKey = "Id", IsForeignKey = true)]
        public Address DisplayAddress
        {
            get { return _DisplayAddress.Entity; }
            set { _DisplayAddress.Entity = value; if (value != null) DisplayAddressId = value.Id; }
        }

        [Association(Storage = "_DisplayEmail", ThisKey = "DisplayEmailId", OtherKey = "Id", IsForeignKey = true)]
        public Email DisplayEmail
        {
            get { return _DisplayEmail.Entity; }
            set { _DisplayEmail.Entity = value; if (value != null) DisplayEmailId = value.Id; }
        }

        public static Office GetByOfficeId(int officeId)
        {
            return Factory<calviNoDataContext>.GetEntity<Office, int>(officeId);
        }

        /// <summary>
        /// The offices that match the criteria text (a site's "DefaultOffices" setting, e.g. "(Id@In@1,2)"); all
        /// offices when it is empty.
        /// </summary>
        public static List<Office> GetOffices(string expression)
        {
            return Factory<calviNoDataContext>.GetTable<Office>().Filter(expression).ToList();
        }

        [Column] public string OfficeCorporateName { get; set; }

        /// <summary>
        /// The office as a list (what the generator's office repeater shows).
        /// </summary>
        public static List<Office> GetOfficeForGenerator(int officeId)
        {
            return Factory<calviNoDataContext>.GetEntities<Office>(o => o.Id == officeId);
        }

        /// <summary>
        /// A page of the offices whose name holds search, by name (the expression filters them further; criteria,
        /// orderings and siteId are not used).
        /// </summary>
        public static CustomDataSource List(List<Criteria> criteria, string expression, List<OrderByStruct> orderings, int pageIndex, int pageSize, string search, string siteId)
        {
            var offices = Factory<calviNoDataContext>.GetTable<Office>().Filter(expression)
                .Where(o => string.IsNullOrEmpty(search) || (o.OfficeName ?? "").IndexOf(search, System.StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(o => o.OfficeName).ToList();
            return new CustomDataSource(offices.Skip(pageIndex * pageSize).Take(pageSize).ToList(), offices.Count);
        }
    }
}
