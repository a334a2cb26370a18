using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Data.Entities
{
    /// <summary>
    /// One thing a contact did or was sent (a form, a login, a notification mail, a note of the office), with
    /// what the office has to do about it.
    /// </summary>
    [Table(Name = "ContactActivity")]
    public partial class ContactActivity : Entity<calviNoDataContext>, IIdentifier<int>
    {
        private EntityRef<Contact> _Contact;

        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }

        [Column]
        public int ContactID { get; set; }

        [Column]
        public DateTime ActivityDate { get; set; }

        [Column]
        public ContactActivityType ActivityType { get; set; }

        [Column]
        public string ShortName { get; set; }

        [Column]
        public string ActivityDescription { get; set; }

        /// <summary>
        /// The form's fields or the mail sent, as a serialized dictionary (SerializableDictionary.XmlToString).
        /// </summary>
        [Column]
        public string OtherDetails { get; set; }

        /// <summary>
        /// Created unless the activity is given another status (the activities page reads every activity's status).
        /// </summary>
        [Column]
        public ActivityStatus? Status { get; set; } = ActivityStatus.Created;

        [Column]
        public string EmailSentTo { get; set; }

        [Column]
        public string IP { get; set; }

        /// <summary>
        /// 0 when the activity was about one of the office's own listings, 1 otherwise.
        /// </summary>
        [Column]
        public int? ActivitySource { get; set; }

        [Association(Storage = "_Contact", ThisKey = "ContactID", OtherKey = "Id", IsForeignKey = true)]
        public Contact Contact
        {
            get { return _Contact.Entity; }
            set { _Contact.Entity = value; if (value != null) ContactID = value.Id; }
        }

        public void SaveOrUpdate()
        {
            Save();
        }

        public static ContactActivity GetById(int id)
        {
            return Factory<calviNoDataContext>.GetEntity<ContactActivity, int>(id);
        }

        /// <summary>
        /// One page of the contact's activities that match the criteria, newest first unless an order is given.
        /// </summary>
        public static CustomDataSource List(List<Criteria> searchCriteria, string defaultCriteria, List<OrderByStruct> orderBy, int pageIndex, int pageSize, int contactId)
        {
            var orderings = (orderBy ?? new List<OrderByStruct>()).Where(o => !string.IsNullOrEmpty(o.FieldName)).ToList();
            if (orderings.Count == 0)
                orderings.Add(new OrderByStruct("ActivityDate", OrderDirection.Descending));
            return Factory<calviNoDataContext>.GetTable<ContactActivity>().Where(a => a.ContactID == contactId)
                .Page(Contact.JoinCriteria(searchCriteria, defaultCriteria), orderings, pageIndex * pageSize, pageSize);
        }

        public static void Delete(int id)
        {
            var activity = GetById(id);
            if (activity == null)
                return;
            // Out of its contact's activities too.
            if (activity.Contact != null)
                activity.Contact.ContactActivities.Remove(activity);
            activity.Delete();
        }
    }
}
