using System.Collections.Generic;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A content area of a template: ContentPlaceHolderId is the id of the master page's ContentPlaceHolder that
    /// the sections of this area are loaded into.
    /// </summary>
    [Table(Name = "PlaceHolder")]
    public partial class PlaceHolder : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        private EntityRef<Template> _Template;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int TemplateId { get; set; }

        [Column]
        public string ContentPlaceHolderId { get; set; }

        /// <summary>
        /// The template the placeholder is in; setting it puts the placeholder in the template's PlaceHolders.
        /// </summary>
        [Association(Storage = "_Template", ThisKey = "TemplateId", OtherKey = "Id", IsForeignKey = true)]
        public Template Template
        {
            get { return _Template.Entity; }
            set
            {
                _Template.Entity = value;
                if (value == null)
                    return;
                TemplateId = value.Id;
                if (!value.PlaceHolders.Contains(this))
                    value.PlaceHolders.Add(this);
            }
        }

        public static List<PlaceHolder> GetPlaceHolders(int templateId)
        {
            return Factory<DataCMSDataContext>.GetEntities<PlaceHolder>(p => p.TemplateId == templateId);
        }

        public static List<PlaceHolder> GetPlaceHoldersNoCache(int templateId)
        {
            return GetPlaceHolders(templateId);
        }

        public static void Save(PlaceHolder placeHolder)
        {
            placeHolder.Save();
        }
    }
}
