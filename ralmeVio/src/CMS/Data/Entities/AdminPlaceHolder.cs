using System.Collections.Generic;
using System.Data.Linq.Mapping;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.CMS.Data.Entities
{
    /// <summary>
    /// A content area of an administration layout: the id of the master page's ContentPlaceHolder that sections go in.
    /// </summary>
    [Table(Name = "AdminPlaceHolder")]
    public partial class AdminPlaceHolder : Entity<DataCMSDataContext>, IIdentifier<int>
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int AdminTemplateId { get; set; }

        [Column]
        public string ContentPlaceHolderId { get; set; }

        public static List<AdminPlaceHolder> ListByAdminTemplateId(int adminTemplateId)
        {
            return Factory<DataCMSDataContext>.GetEntities<AdminPlaceHolder>(p => p.AdminTemplateId == adminTemplateId);
        }

        /// <summary>
        /// Stores the placeholder of that id (0: a new one) with the given ContentPlaceHolder id and template.
        /// </summary>
        public static AdminPlaceHolder SaveChanges(int id, string contentPlaceHolderId, int adminTemplateId)
        {
            var placeHolder = Factory<DataCMSDataContext>.GetEntityOrNewNotForPersistence<AdminPlaceHolder, int>(id);
            placeHolder.ContentPlaceHolderId = contentPlaceHolderId;
            placeHolder.AdminTemplateId = adminTemplateId;
            placeHolder.Save();
            return placeHolder;
        }
    }
}
