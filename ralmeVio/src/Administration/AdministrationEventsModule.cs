/*
 * Base class for event pages. EventId is read once from the query string and kept in view state,
 * and CheckInitialized loads that event and refuses access based on rights and profile criteria.
 * Two criteria properties build filter strings in the "(Field@Equal@value)" form, combined with
 * the AssignedEvents profile setting through "Or".
 */
using System;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Administration
{
    public abstract class AdministrationEventsModule : AdministrationModule
    {
        protected Event currentEvent;

        /// <summary>
        /// EventId is added even if event doesnot exist, so that it will always have a value
        /// Id=0 means new event
        /// </summary>
        public int EventId
        {
            get
            {
                // The query string is read only on the first access; later reads, including values
                // the page sets, come from view state.
                if (this.ViewState["EventId"] == null)
                {
                    int eventId = 0;
                    if (Int32.TryParse(Request.QueryString["EventId"], out eventId))
                        this.ViewState["EventId"] = eventId;
                    else
                        this.ViewState["EventId"] = 0;
                }
                return (int)this.ViewState["EventId"];
            }
            set { this.ViewState["EventId"] = value; }
        }// End of EventId Property

        protected void CheckInitialized()
        {
            currentEvent = Event.GetEventById(EventId);
            // Users with global read rights skip the criteria test; others are refused only when
            // the criteria are non-empty and the event fails them.
            if (EventId != 0 && !HasAccess(PermissionLevel.Global | PermissionLevel.Read) && !String.IsNullOrEmpty(EventsCriteria) && !QueryExtensions.Evaluate<Event>(EventsCriteria, currentEvent)) InvalidRequestOrAccessDenied();
            // New events (Id 0) require global create rights.
            if (currentEvent.Id == 0 && !HasAccess(PermissionLevel.Global | PermissionLevel.Create)) InvalidRequestOrAccessDenied();
        }

        /// <summary>
        /// profile based criteria for events
        /// </summary>
        public string EventsCriteria
        {
            get
            {
                string criteria = string.Empty;
                string setting = string.Empty;
                // Users with read rights get an empty string, meaning no restriction.
                if (!HasAccess(PermissionLevel.Read))
                {
                    // checking the profile restrictions
                    if (!string.IsNullOrEmpty(LoggedUser.Setting("AssignedEvents")))
                    {
                        setting = LoggedUser.Setting("AssignedEvents");
                    }

                    // Otherwise, events are limited to those the user added: user 9 gives
                    // "(AddedById@Equal@9)", or "((AddedById@Equal@9)Or(S))" with a profile
                    // setting S.
                    criteria = string.Format("(AddedById@Equal@{0})", LoggedUser.UserId);

                    if (string.IsNullOrEmpty(criteria))
                        criteria = setting;
                    else
                    {
                        if (!string.IsNullOrEmpty(setting))
                            criteria = string.Format("({0}Or{1})", criteria, setting);
                    }
                }
                return criteria;
            }
        }

        /// <summary>
        /// profile based criteria for viewing events
        /// </summary>
        public string ViewEventsCriteria
        {
            get
            {
                string criteria = string.Empty;
                string setting = string.Empty;
                // checking the profile restrictions
                if (!string.IsNullOrEmpty(LoggedUser.Setting("AssignedEvents")))
                {
                    setting = LoggedUser.Setting("AssignedEvents");
                }

                // Viewing also allows events with no site and events on the current site; for
                // example, user 9 on site 2 gives
                // "(((AddedById@Equal@9)Or(SiteId@Equal@NULL))Or(SiteId@Equal@2))".
                criteria = string.Format("(((AddedById@Equal@{0})Or(SiteId@Equal@NULL))Or(SiteId@Equal@{1}))", LoggedUser.UserId, SiteId);

                if (string.IsNullOrEmpty(criteria))
                    criteria = setting;
                else
                {
                    if (!string.IsNullOrEmpty(setting))
                        criteria = string.Format("({0}Or{1})", criteria, setting);
                }
                return criteria;
            }
        }
    }
}
