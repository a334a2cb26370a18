/*
 * Maps the Generator_Template table together with its Generator_PlaceHolder rows, joined by
 * TemplateId. Templates can be read all at once, sorted by a named column, or found by exact Name.
 * Name is compared as stored, with its placeholders still unfilled.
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
    /// A master page the generator gives every new site: BasePath and Name hold "[Theme Name]" and "[SiteName]",
    /// filled in for the site's theme; PlaceHolders are the content areas the master has.
    /// </summary>
    [Table(Name = "Generator_Template")]
    public partial class Generator_Template : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntitySet<Generator_PlaceHolder> _PlaceHolders = new EntitySet<Generator_PlaceHolder>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string BasePath { get; set; }

        [Column]
        public int Ordinal { get; set; }

        [Association(Storage = "_PlaceHolders", ThisKey = "Id", OtherKey = "TemplateId")]
        public EntitySet<Generator_PlaceHolder> PlaceHolders
        {
            get { return _PlaceHolders; }
            set { _PlaceHolders.Assign(value); }
        }

        public static List<Generator_Template> List()
        {
            return Factory<DataCMSDataContext>.GetTable<Generator_Template>().ToList();
        }

        public static List<Generator_Template> List(string orderBy, OrderDirection direction)
        {
            // Sort receives a one-element OrderByStruct list, so exactly one ordering key (orderBy
            // with direction) applies and there is no second key for ties.
            return Factory<DataCMSDataContext>.GetTable<Generator_Template>().Sort(new List<OrderByStruct> { new OrderByStruct(orderBy, direction) }).ToList();
        }

        public static Generator_Template GetByTemplateName(string name)
        {
            // Returns null if no template has that stored Name, and the first row the database
            // yields if several do. A name whose placeholders are already filled in will not match
            // a stored name that still has them.
            return Factory<DataCMSDataContext>.GetTable<Generator_Template>().FirstOrDefault(t => t.Name == name);
        }
    }
}
