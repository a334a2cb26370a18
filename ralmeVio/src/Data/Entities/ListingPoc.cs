using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A point of contact a site shows on the listings that match its criteria expression: an agent (AgentId,
    /// a member id; 0 for the office) and the addresses inquiries go to. An exclusive one stands alone.
    /// </summary>
    [Table(Name = "ListingPoc")]
    public partial class ListingPoc : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntitySet<PocEmail> _Emails = new EntitySet<PocEmail>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int? SiteId { get; set; }

        [Column]
        public int AgentId { get; set; }

        [Column]
        public string Expression { get; set; }

        [Column]
        public bool IsExclusive { get; set; }

        [Column]
        public int Weight { get; set; }

        [Association(Storage = "_Emails", ThisKey = "Id", OtherKey = "ListingPocId")]
        public EntitySet<PocEmail> Emails
        {
            get { return _Emails; }
            set { _Emails.Assign(value); }
        }

        /// <summary>
        /// The agent's name; null for the office's own contact (AgentId 0) or an agent the store lacks.
        /// </summary>
        public string FullName
        {
            get
            {
                var agent = AgentId != 0 ? Factory<calviNoDataContext>.GetEntity<Member, int>(AgentId) : null;
                return agent != null && agent.Person != null ? agent.Person.FullName : null;
            }
        }

        /// <summary>
        /// Where this contact comes among the listing's contacts: the place of its agent in the listing's
        /// ContactablePersons (its agents in order), or after them all, by Weight, when the agent is not there.
        /// </summary>
        public int PocWeight(object dataItem)
        {
            var persons = Convert.ToString(Utils.GetValue(dataItem, "ContactablePersons"))
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();
            int index = persons.IndexOf(AgentId.ToString());
            return index >= 0 ? index : persons.Count + Weight;
        }
    }
}
