/*
 * Maps the Group table: a named rights group with a PermissionLevel and a Weight, linked by
 * GroupId to its default settings rows from the ralmeVio.Data.Entities namespace. Groups are read
 * all at once or looked up by Name.
 */
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A rights group: the permission levels its accounts (UserGroup rows) hold.
    /// </summary>
    [Table(Name = "Group")]
    public partial class Group : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        /// <summary>
        /// Initialised here so that GroupDefaultSettings is not null on a newly constructed group.
        /// The setter's Assign keeps this same instance.
        /// </summary>
        private EntitySet<ralmeVio.Data.Entities.GroupDefaultSettings> _GroupDefaultSettings = new EntitySet<ralmeVio.Data.Entities.GroupDefaultSettings>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public PermissionLevel PermissionLevel { get; set; }

        /// <summary>
        /// Whether the agent editor offers the group as the agent's rights, in Weight order.
        /// </summary>
        [Column]
        public bool ShowInAgentPage { get; set; }

        [Column]
        public int Weight { get; set; }

        [Association(Storage = "_GroupDefaultSettings", ThisKey = "Id", OtherKey = "GroupId")]
        public EntitySet<ralmeVio.Data.Entities.GroupDefaultSettings> GroupDefaultSettings
        {
            get { return _GroupDefaultSettings; }
            set { _GroupDefaultSettings.Assign(value); }
        }

        public static List<Group> List()
        {
            return Factory<DataCMSDataContext>.GetTable<Group>().ToList();
        }

        public static Group GetByGroupName(string name)
        {
            // Matches Name exactly. It returns null when no group has the name, and only the first
            // match when several do.
            return Factory<DataCMSDataContext>.GetTable<Group>().FirstOrDefault(g => g.Name == name);
        }
    }
}
