/*
 * Maps the Generator_Page table and links each generator page to one Generator_Template through
 * TemplateId and to its Generator_Section rows through their PageId. GetByPageCategory is the way
 * in for reading pages. Template and Generator_Sections then load the related rows through LINQ to
 * SQL associations.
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
    /// A page the generator offers to a new site (an HTML page, with or without a form): its alias, title, type,
    /// the generator template it uses and the sections it gets.
    /// </summary>
    [Table(Name = "Generator_Page")]
    public partial class Generator_Page : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Generator_Template> _Template;
        private EntitySet<Generator_Section> _Generator_Sections = new EntitySet<Generator_Section>();

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public PageCategory PageCategory { get; set; }

        [Column]
        public PageType PageType { get; set; }

        [Column]
        public string Alias { get; set; }

        [Column]
        public string Title { get; set; }

        [Column]
        public int TemplateId { get; set; }

        [Association(Storage = "_Template", ThisKey = "TemplateId", OtherKey = "Id", IsForeignKey = true)]
        public Generator_Template Template
        {
            get { return _Template.Entity; }
            // Setting a template also copies its Id into TemplateId, so the foreign key column
            // matches the reference. Setting null clears the reference but leaves TemplateId as it
            // was.
            set { _Template.Entity = value; if (value != null) TemplateId = value.Id; }
        }

        [Association(Storage = "_Generator_Sections", ThisKey = "Id", OtherKey = "PageId")]
        public EntitySet<Generator_Section> Generator_Sections
        {
            get { return _Generator_Sections; }
            // Assign replaces the set's contents in place, so the association keeps tracking the
            // same EntitySet instance.
            set { _Generator_Sections.Assign(value); }
        }

        public static List<Generator_Page> GetByPageCategory(PageCategory pageCategory)
        {
            return Factory<DataCMSDataContext>.GetEntities<Generator_Page>(p => p.PageCategory == pageCategory);
        }
    }
}
