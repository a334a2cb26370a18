/*
 * Maps the Generator_DefaultHTMLContent table of named HTML snippets, which a generator section
 * points at through its nullable DefaultHTMLContentId. The two readers fetch one row by key or the
 * whole table.
 */
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Linq;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A ready HTML text the generator puts into a new page's static HTML section.
    /// </summary>
    [Table(Name = "Generator_DefaultHTMLContent")]
    public partial class Generator_DefaultHTMLContent : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string HTMLContent { get; set; }

        public static Generator_DefaultHTMLContent GetById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<Generator_DefaultHTMLContent, int>(id);
        }

        /// <summary>
        /// Reads the whole table into memory with no filter and no sort, so the list comes in
        /// whatever order the database returns.
        /// </summary>
        public static List<Generator_DefaultHTMLContent> List()
        {
            return Factory<DataCMSDataContext>.GetTable<Generator_DefaultHTMLContent>().ToList();
        }
    }
}
