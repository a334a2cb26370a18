/*
 * Base class for agent administration pages. It reads the agent id from the query string and
 * resolves the logged user's member record. The request is refused unless that member is linked to
 * at least one site, including the current one, and the user holds global read rights. Static
 * criteria properties build filter strings in the "(Field@Equal@value)" form, combined with a
 * per-user profile setting through "Or", for other modules to pass to listing queries. Page links
 * are kept in view state, and deletions are forwarded through the public Delete event.
 */
using System;
using ralmeVio.CMS;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Administration
{
    public abstract class AdministrationAgentsModule : AdministrationModule
    {
        public int AgentId
        {
            get
            {
                // A missing or empty AgentId yields 0, and a non-numeric value makes int.Parse
                // throw a FormatException.
                if (!string.IsNullOrEmpty(Request.QueryString["AgentId"]))
                    return int.Parse(Request.QueryString["AgentId"]);
                return 0;
            }
        }

        protected string AgentName
        {
            get
            {
                // The access check runs, and the member is reloaded, on every read of this
                // property.
                CheckInitialized();
                try
                {
                    return currentAgent.Person.FullName;
                }
                catch (Exception x)
                {
                    // Any failure while reading the name, such as a member without a Person, is
                    // logged, and the localized "Edit_Agent" caption is returned instead.
                    ObjectDumper.Error(x);
                    return Web.syriVoResourceManager.GetString("Administration_Agents", "Edit_Agent");
                }
            }
        }

        protected int AgentSiteId
        {
            get
            {
                CheckInitialized();
                // This is the page's site, not one read from the agent; it is returned only after
                // CheckInitialized has compared it with the member's sites.
                return SiteId;
            }
        }
        /// <summary>
        /// Set by CheckInitialized; it is null until then, or when the logged user has no member
        /// that can be resolved.
        /// </summary>
        public Member currentAgent;

        protected void CheckInitialized()
        {
            // A logged user with no member record that GetByMemberId can resolve is refused.
            currentAgent = Member.GetByMemberId(MemberUser.GetMemberId(LoggedUser.Id));
            // A member with no site links is refused before the site loop runs.
            if (currentAgent == null || currentAgent.MemberSites.Count == 0)
                InvalidRequestOrAccessDenied();
            else
            {

                if (!HasAccess(PermissionLevel.Global | PermissionLevel.Read)) InvalidRequestOrAccessDenied();
                bool onSite = false;
                // Scans the member's site links in order for the current site; for example, with
                // links to sites 3 and 7 and SiteId 7, onSite is set on the second pass and the
                // loop stops.
                for (int i = 0; i < currentAgent.MemberSites.Count; i++)
                {
                    if (currentAgent.MemberSites[i].SiteId.Equals(SiteId))
                    {
                        onSite = true;
                        break;
                    }
                }
                if (!onSite) InvalidRequestOrAccessDenied();
            }
        }
        protected string AgentPicture(string picturePath)
        {
            // A null or empty path falls back to the placeholder image.
            if (!string.IsNullOrEmpty(picturePath))
                return (string.Format("{0}", picturePath.ToString()));
            else
                return (string.Format("{0}", "images/white.jpg"));
        }

        public static string ViewAgents
        {
            get
            {
                string criteria = string.Empty;
                string setting = string.Empty;
                // checking the profile restrictions
                if (!string.IsNullOrEmpty(AdministrationModule.LoggedUser.Setting("ViewAgents")))
                {
                    setting = AdministrationModule.LoggedUser.Setting("ViewAgents");
                }

                int memberId = Data.Entities.MemberUser.GetMemberId(AdministrationModule.LoggedUser.Id);
                // A logged user with member id 42 limits the view to "(MemberId@Equal@42)". With
                // no member (id 0), only the profile setting applies, and if that is empty too,
                // the result is an empty string.
                if (!memberId.Equals(0)) criteria = string.Format("(MemberId@Equal@{0})", memberId);

                if (string.IsNullOrEmpty(criteria))
                    criteria = setting;
                else
                {
                    // When both are present, for example with setting "(S)", the result is
                    // "((MemberId@Equal@42)Or(S))".
                    if (!string.IsNullOrEmpty(setting))
                        criteria = string.Format("({0}Or{1})", criteria, setting);
                }
                return criteria;
            }
        }
        public static string EditAgents
        {
            get
            {
                string criteria = string.Empty;
                string setting = string.Empty;
                // checking the profile restrictions
                if (!string.IsNullOrEmpty(AdministrationModule.LoggedUser.Setting("EditAgents")))
                {
                    setting = AdministrationModule.LoggedUser.Setting("EditAgents");
                }

                int memberId = Data.Entities.MemberUser.GetMemberId(AdministrationModule.LoggedUser.Id);
                // Unlike ViewAgents, this compares the member id with the Id field.
                if (!memberId.Equals(0)) criteria = string.Format("(Id@Equal@{0})", memberId);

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

        public string ListAgentsPage
        {
            // Falls back to "Agents.aspx" until a value is stored; a stored value lasts across
            // postbacks through view state.
            get { return ViewState["ListAgentsPage"] != null ? (string)ViewState["ListAgentsPage"] : "Agents.aspx"; }
            set { ViewState["ListAgentsPage"] = value; }
        }

        public string EditAgentsPage
        {
            get { return ViewState["EditAgentsPage"] != null ? (string)ViewState["EditAgentsPage"] : "AgentsEdit.aspx"; }
            set { ViewState["EditAgentsPage"] = value; }
        }

        protected int ReplaceDeletedUserIdWith
        {
            get
            {
                int defaultUserId;
                // A missing or non-numeric app setting falls back to user id 1.
                if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["ReplaceDeletedUserIdWith"], out defaultUserId))
                    defaultUserId = 1; // default user
                return defaultUserId;
            }
        }

        public System.Web.UI.WebControls.CommandEventHandler Delete;
        public void OnDelete(System.Web.UI.WebControls.CommandEventArgs e)
        {
            // With no subscribers, raising the event does nothing.
            if (Delete != null)
            {
                Delete(this, e);
            }
        }

        protected void DeleteAgent(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            // Command handler that raises Delete with the same arguments it received.
            OnDelete(e);
        }
    }
}
