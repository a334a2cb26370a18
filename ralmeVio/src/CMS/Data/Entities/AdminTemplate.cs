using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A layout of administration pages: its name ("PrintFlyer" pages take the site's popup master) and the master
    /// page it uses unless the site has its own (AdminSiteTemplate).
    /// </summary>
    [Table(Name = "AdminTemplate")]
    public partial class AdminTemplate : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntitySet<AdminPlaceHolder> _AdminPlaceHolders = new EntitySet<AdminPlaceHolder>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string BasePath { get; set; }

        [Association(Storage = "_AdminPlaceHolders", ThisKey = "Id", OtherKey = "AdminTemplateId")]
        public EntitySet<AdminPlaceHolder> AdminPlaceHolders
        {
            get { return _AdminPlaceHolders; }
            set { _AdminPlaceHolders.Assign(value); }
        }

        public static AdminTemplate Get(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<AdminTemplate, int>(id);
        }
    }
}
