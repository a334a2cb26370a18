/*
 * Builds arrays of ListItem from enum members for binding to list controls. Each item's Value is
 * the member's name, and its Text comes from a per-enum string extension applied to that name, so
 * a posted-back value can be parsed back to the member by name. Most lists come from
 * Enum.GetValues and follow the order of the members' underlying values. Activity types are sorted
 * by text instead, and contact types are a fixed hand-written list.
 */
using System.Linq;
using System.Web.UI.WebControls;
using ralmeVio.CMS;
using ralmeVio.Data;

namespace ralmeVio.Web
{
    public static class EnumToList
    {
        public static ListItem[] ListContactActivityType()
        {
            var list = new System.Collections.Generic.List<ListItem>();

            var values = 
                System.Enum.GetValues(typeof(ralmeVio.Data.ContactActivityType));
            foreach (System.Enum value in values)
            {
                list.Add(new ListItem(value.ToString().GetContactActivityString(), value.ToString()));
            }

            // Items are sorted by display text rather than by value, so the list reads
            // alphabetically whatever numbers lie behind the members; OrderBy keeps items with
            // equal text in their GetValues order.
            ListItem[] items = list.ToArray().OrderBy(li => li.Text).ToArray();
            return items;
        }

        public static ListItem[] ListContactType()
        {
            var items = new System.Collections.Generic.List<ListItem>();
            // Only these six members appear, in this order, whatever else ContactType declares; a
            // member not added here cannot be picked from this list.
            items.Add(new ListItem(ContactType.Contact.ToString().GetContactTypeString(), ContactType.Contact.ToString()));
            items.Add(new ListItem(ContactType.Hotsheet.ToString().GetContactTypeString(), ContactType.Hotsheet.ToString()));
            items.Add(new ListItem(ContactType.NewsFeeds.ToString().GetContactTypeString(), ContactType.NewsFeeds.ToString()));
            items.Add(new ListItem(ContactType.WellbeAgent.ToString().GetContactTypeString(), ContactType.WellbeAgent.ToString()));
            items.Add(new ListItem(ContactType.WellbeClient.ToString().GetContactTypeString(), ContactType.WellbeClient.ToString()));
            items.Add(new ListItem(ContactType.UnKnown.ToString().GetContactTypeString(), ContactType.UnKnown.ToString()));

            return items.ToArray();
        }

        public static ListItem[] ListActivityStatus()
        {
            var list = new System.Collections.Generic.List<ListItem>();

            // Unlike activity types, statuses are not sorted and keep the GetValues order of their
            // underlying values.
            var values =
                System.Enum.GetValues(typeof(ralmeVio.Data.ActivityStatus));
            foreach (System.Enum value in values)
            {
                list.Add(new ListItem(value.ToString().GetActivityStatusString(), value.ToString()));
            }
            return list.ToArray();
        }

        public static ListItem[] ListTipsCategory()
        {
            var list = new System.Collections.Generic.List<ListItem>();

            var values =
                System.Enum.GetValues(typeof(TipsCategory));
            foreach (System.Enum value in values)
            {
                list.Add(new ListItem(value.ToString().GetTipsCategoryString(), value.ToString()));
            }
            return list.ToArray();
        }
        
        public static ListItem[] ListAppointmentsView()
        {
            var list = new System.Collections.Generic.List<ListItem>();

            var values =
                System.Enum.GetValues(typeof(AppointmentsView));
            foreach (System.Enum value in values)
            {
                list.Add(new ListItem(value.ToString().GetAppointmentsViewString(), value.ToString()));
            }
            return list.ToArray();
        }


    }
}
