using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// A person (an agent or a contact), with a contact record per site.
    /// </summary>
    [Table(Name = "Person")]
    public partial class Person : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntitySet<ContactablePerson> _ContactablePerson = new EntitySet<ContactablePerson>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string FirstName { get; set; }

        [Column]
        public string MiddleName { get; set; }

        [Column]
        public string LastName { get; set; }

        [Column]
        public string PersonalTitle { get; set; }

        /// <summary>
        /// The languages the person speaks, comma-separated.
        /// </summary>
        [Column]
        public string Languages { get; set; }

        [Association(Storage = "_ContactablePerson", ThisKey = "Id", OtherKey = "PersonId")]
        public EntitySet<ContactablePerson> ContactablePerson
        {
            get { return _ContactablePerson; }
            set { _ContactablePerson.Assign(value); }
        }

        /// <summary>
        /// First and last name, e.g. "Jane Doe".
        /// </summary>
        public string FullName
        {
            get { return string.Format("{0} {1}", FirstName, LastName).Trim(); }
        }

        public static void SaveOrUpdate(Person person)
        {
            person.Save();
        }
    }
}
