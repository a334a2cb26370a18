/*
 * Maps the Generator_PlaceHolder table, where each row is a named content area of one
 * Generator_Template by TemplateId. Generator sections refer to these rows by PlaceHolderId.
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
    /// A content area (ContentPlaceHolder id, Name) of a generator template.
    /// </summary>
    [Table(Name = "Generator_PlaceHolder")]
    public partial class Generator_PlaceHolder : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Generator_Template> _Template;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int TemplateId { get; set; }

        [Column]
        public string Name { get; set; }

        [Association(Storage = "_Template", ThisKey = "TemplateId", OtherKey = "Id", IsForeignKey = true)]
        public Generator_Template Template
        {
            get { return _Template.Entity; }
            // Copies the assigned template's Id into TemplateId. A null value leaves TemplateId
            // unchanged.
            set { _Template.Entity = value; if (value != null) TemplateId = value.Id; }
        }

        /// <summary>
        /// Reads every placeholder of every template, with no filter.
        /// </summary>
        public static List<Generator_PlaceHolder> AllGeneratorPlaceHolders()
        {
            return Factory<DataCMSDataContext>.GetTable<Generator_PlaceHolder>().ToList();
        }
    }
}
