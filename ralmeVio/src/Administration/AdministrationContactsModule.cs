/*
 * Base class for contact administration pages. CheckInitialized loads the contact named by the
 * ContactId query value, or a blank one if there is none. It refuses access when the contact fails
 * the user's assignment criteria, belongs to another site, or is new while the user lacks global
 * create rights. Each contact-detail property runs that check on every read, so it always sees a
 * fresh load, and returns an empty value instead of failing when parts of the contact are missing.
 * ContactsCriteria and GetAssignedContactsCriteria build the same assignment filter, the first for
 * the logged user and the second for any user-site id.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.CMS;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using ralmeVio.Components;

namespace ralmeVio.Administration
{
    public abstract class AdministrationContactsModule : AdministrationModule
    {
        /// <summary>
        /// Replaced on every CheckInitialized call, and never null once that call returns.
        /// </summary>
        protected Data.Entities.Contact currentContact;

        public int ContactId
        {
            get
            {
                // A missing or empty value means 0, the new-contact case; a non-numeric value
                // makes int.Parse throw.
                if (!string.IsNullOrEmpty(Request.QueryString["ContactId"]))
                    return int.Parse(Request.QueryString["ContactId"]);
                return 0;
            }
        }
        public bool ShowPicks
        {
            get
            {
                // bool.Parse accepts "true" or "false" in any letter case and throws on anything
                // else.
                if (!string.IsNullOrEmpty(Request.QueryString["ShowPicks"]))
                    return bool.Parse(Request.QueryString["ShowPicks"]);
                return false;
            }
        }
        public bool ShowSaved
        {
            get
            {
                if (!string.IsNullOrEmpty(Request.QueryString["ShowSaved"]))
                    return bool.Parse(Request.QueryString["ShowSaved"]);
                return false;
            }
        }
        protected int DefaultPageSize
        {
            get
            {
                // Starting value, returned when the site setting is empty.
                int pageSize = 10;

                string defaultPageSize = Setting.SiteSettings(SiteId).Key("Administration.DefaultContactsPageSize");
                // A setting of "25" returns 25, but a non-empty setting that is not a number makes
                // TryParse write 0 into pageSize, so 0 is returned.
                bool check = !string.IsNullOrEmpty(defaultPageSize) && int.TryParse(defaultPageSize, out pageSize);
                return pageSize;
            }
        }

        protected bool FubServiceEnabled
        {
            get
            {
                // Only the exact, case-sensitive text "True" enables the service.
                bool enabled = "True".Equals(Setting.SiteSettings(SiteId).Key("elreRelFollowUpBoss.Enabled"));
                return enabled;
            }
        }
        protected string ContactName
        {
            get
            {
                CheckInitialized();
                try
                {
                    // The blank contact that CheckInitialized creates has no Person, so new
                    // contacts get an empty name.
                    if (currentContact != null && currentContact.Person != null)
                        return currentContact.Person.FullName;
                    else
                        return "";
                }
                catch (Exception x)
                {
                    ObjectDumper.Error(x);
                    return "";
                }
            }
        }

        protected int? ContactFubId
        {
            get
            {
                CheckInitialized();
                try
                {
                    // Any exception while reading FubId is logged, and null is returned.
                    if (currentContact != null)
                        return currentContact.FubId;
                }
                catch (Exception x)
                {
                    ObjectDumper.Error(x);
                }
                return null;
            }
        }

        protected string ContactEmail
        {
            get
            {
                CheckInitialized();
                try
                {
                    if (currentContact != null && currentContact.Person != null)
                    {
                        // A missing email link gives an empty string; a failure further down the
                        // chain is caught below, logged, and also yields an empty string.
                        if (currentContact.ContactEmail != null)
                            return currentContact.ContactEmail.Email.EmailAddres;
                        else
                            return "";
                    }
                    else
                        return "";
                }
                catch (Exception x)
                {
                    ObjectDumper.Error(x);
                    return "";
                }
            }
        }

        protected string ContactPhone
        {
            get
            {
                CheckInitialized();
                try
                {
                    if (currentContact != null && currentContact.Person != null)
                    {
                        if (currentContact.ContactPhoneNumber != null)
                            return currentContact.ContactPhoneNumber.Phone.LocalNumber;
                        else
                            return "";
                    }
                    else
                        return "";
                }
                catch (Exception x)
                {
                    ObjectDumper.Error(x);
                    return "";
                }
            }
        }
        protected int ContactSiteId
        {
            get
            {
                CheckInitialized();
                // CheckInitialized gives a contact without a site the page's SiteId, so a value is
                // present once it returns.
                return currentContact.SiteId.Value;
            }
        }

        protected void CheckInitialized()
        {
            currentContact = Data.Entities.Contact.GetContactById(ContactId);
            if (currentContact == null)
                currentContact = new Data.Entities.Contact();
            // Criteria are tested only for a nonzero id, and against the blank contact when no
            // contact with that id exists. A contact that fails them is refused.
            if (ContactId != 0 && !string.IsNullOrEmpty(ContactsCriteria) && !DataCore.QueryExtensions.Evaluate(ContactsCriteria, currentContact, currentContact.GetType())) InvalidRequestOrAccessDenied();
            // A contact with no site counts as new: it needs global create rights and is placed on
            // the current site.
            if (!currentContact.SiteId.HasValue)
            {
                if (!HasAccess(PermissionLevel.Global | PermissionLevel.Create)) InvalidRequestOrAccessDenied();
                currentContact.SiteId = SiteId;
            }
            // The site comparison applies to loaded contacts and new ones alike.
            if (!currentContact.SiteId.Equals(SiteId)) InvalidRequestOrAccessDenied();
        }

        public static string ContactsCriteria
        {
            get
            {
                string criteria = string.Empty;
                string setting = string.Empty;
                // checking the profile restrictions
                if (!string.IsNullOrEmpty(AdministrationModule.LoggedUser.Setting("AssignedContacts")))
                {
                    setting = AdministrationModule.LoggedUser.Setting("AssignedContacts");
                }


                int memberId = Data.Entities.MemberUser.GetMemberId(AdministrationModule.LoggedUser.Id);
                // Looks up the logged user's member-site link on the user's own site; without that
                // link, only the profile setting restricts the contacts.
                Data.Entities.MemberSite ms = Data.Entities.MemberSite.GetByMemberIdSiteId(memberId, AdministrationModule.LoggedUser.SiteId);
                if (!memberId.Equals(0) && ms != null)
                {
                    // For example, member site 15 gives "(MemberSiteId@Equal@15)". With a
                    // non-empty AssignedContacts setting S, this becomes
                    // "((MemberSiteId@Equal@15)Or(S))".
                    criteria = string.Format("(MemberSiteId@Equal@{0})", ms.Id);

                }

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
        public static string GetAssignedContactsCriteria(int currentUserId)
        {
            string criteria = string.Empty;
            string setting = string.Empty;
            // checking the profile restrictions
            CMSUser user = new CMSUser(CMS.Data.Entities.UserSite.GetUserSiteById(currentUserId));
            if (!string.IsNullOrEmpty(user.Setting("AssignedContacts")))
            {
                setting = user.Setting("AssignedContacts");
            }
            int memberId = Data.Entities.MemberUser.GetMemberId(user.Id);
            Data.Entities.MemberSite ms = Data.Entities.MemberSite.GetByMemberIdSiteId(memberId, user.SiteId);
            if (!memberId.Equals(0) && ms != null) criteria = string.Format("(MemberSiteId@Equal@{0})", ms.Id);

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
