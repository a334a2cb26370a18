/*
 * Maps the StaticHtml table, whose columns are auto-properties. The static helpers load a row by
 * id, save one, and delete one through Factory<DataCMSDataContext> and the entity's own Save and
 * Delete.
 */
using System;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// Stored HTML a section shows (the static-HTML module, the sitemap pages): Name is its title.
    /// </summary>
    [Table(Name = "StaticHtml")]
    public partial class StaticHtml : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public string Name { get; set; }

        [Column]
        public string Content { get; set; }

        [Column] public int AuthorId { get; set; }
        [Column] public int ModifierId { get; set; }
        [Column] public DateTime InsertDate { get; set; }
        [Column] public DateTime LastUpdated { get; set; }

        public static StaticHtml GetById(int id)
        {
            return Factory<DataCMSDataContext>.GetEntity<StaticHtml, int>(id);
        }

        public static void Save(StaticHtml staticHtml)
        {
            staticHtml.Save();
        }

        public static void DeleteStaticHtml(int id)
        {
            // The row is loaded before it is deleted; when GetById gives null for an id with no
            // row, nothing is deleted and no error is raised.
            var staticHtml = GetById(id);
            if (staticHtml != null)
                staticHtml.Delete();
        }
    }
}
