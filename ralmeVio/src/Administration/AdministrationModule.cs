/*
 * Base for administration user controls that are placed inside admin pages. On load, the module
 * hides itself unless the current principal holds the module's Role or the NoAccess permission
 * level. It then registers a one-time startup script that turns each .chosen-select element into a
 * full-width Chosen dropdown. Its properties read site-scoped values from the URL rewriting helper
 * and the per-site settings, and keep the title, display flag and criteria in ViewState so they
 * survive postbacks. The hosting page sets ModuleTitle, ShowTitle, Role and the reflected settings
 * before adding the control, so they are in place when OnLoad runs CheckAccess.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;

namespace ralmeVio.Administration
{
    public abstract class AdministrationModule : ModalPopupTriggerControl
    {
        /// <summary>
        /// Stays at its default when the section's module type has RoleId 0, because
        /// AdministrationPageBase assigns it only for a nonzero RoleId.
        /// </summary>
        public virtual PermissionLevel Role { get; set; }

        private void CheckAccess()
        {
            // Passing either check grants access, so a principal in NoAccess sees the module
            // whatever Role is. Failing both hides the control rather than throwing.
            if (!HasAccess(Role) && !HasAccess(PermissionLevel.NoAccess)) InvalidRequestOrAccessDenied();
        }

        protected virtual bool HasAccess(PermissionLevel role)
        {
            return CurrentUser.IsInRole(role);
        }

        public static CMSPrincipal CurrentUser
        {
            // The as-cast yields null when the request user is some other principal type, and
            // LoggedUser and HasAccess then fail on it.
            get { return HttpContext.Current.User as CMSPrincipal; }
        }

        public static CMSUser LoggedUser
        {
            get { return CurrentUser.CurrentUser; }
        }

        protected void InvalidRequestOrAccessDenied()
        {
            // Denial only stops the control and its children from rendering.
            Visible = false;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Access is checked before base.OnLoad raises Load, so a denied module is already
            // hidden when its Load handlers run.
            CheckAccess();

            FixChosenSelect();

            base.OnLoad(e);
        }

        #region Properties
       
        public int? ParentSiteId
        {
            get
            {
                // A missing, unparsable or zero ParentSiteId setting gives null. For example, "7"
                // gives 7, while "abc" leaves parentSite at 0 and gives null.
                int parentSite = 0;
                
                var siteVal = Setting.GetSiteSettings(RewriteUrlHelper.SiteID).Key("ParentSiteId");
                if (!string.IsNullOrEmpty(siteVal)) int.TryParse(siteVal, out parentSite); 
                
                if (parentSite == 0) return null;
                
                return parentSite;
            }
        }

        public int AdminDefaultPageSize
        {
            get
            {
                var adminPageSizeSetting = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("AdminDefaultPageSize");
                // Falls back to 20 rows when the setting is empty. A non-numeric value makes
                // int.Parse throw.
                if (!string.IsNullOrEmpty(adminPageSizeSetting)) return int.Parse(adminPageSizeSetting);
                return 20;
            }
            set { ViewState["AdminDefaultPageSize"] = value; }
        }

        public int SiteId
        {
            get { return RewriteUrlHelper.SiteID; }
        }

        public int DefaultMLSID
        {
            get { return RewriteUrlHelper.DefaultMLSID; }
        }

        public string DefaultCriteria
        {
            get { return ViewState["DefaultCriteria"] != null ? (string)ViewState["DefaultCriteria"] : null; }
            set { ViewState["DefaultCriteria"] = value; }
        }

        #region Properties

        private Site currentSite;

        protected Site CurrentSite
        {
            get
            {
                // Cached per control instance, so the site is fetched at most once for this module
                // in a request.
                if (currentSite == null)
                {
                    currentSite = CMS.Data.Entities.Site.GetSiteById(SiteId);
                }
                return currentSite;
            }
        }

        public MemberSite LoggedMemberSite
        {
            // Not cached: each read queries again by the logged user's id and the rewritten site
            // id.
            get { return MemberSite.GetByUserSiteId(LoggedUser.Id, SiteId); }
        }

        public string ModuleTitle
        {
            get { return ViewState["AdministrationModuleTitle"] != null ? (string)ViewState["AdministrationModuleTitle"] : null; }
            set { ViewState["AdministrationModuleTitle"] = value; }
        }

        public bool? ShowTitle
        {
            get
            {
                // An unset value reads as false, so the getter never returns null.
                return ViewState["AdministrationModuleShowTitle"] != null ? (bool)ViewState["AdministrationModuleShowTitle"] : false;
            }
            set { ViewState["AdministrationModuleShowTitle"] = value; }
        }

        #endregion

        #endregion

        protected string SiteKey(string keyName)
        {
            // Goes through CurrentSite, so the first call also triggers the cached site lookup.
            return Setting.GetSiteSettings(CurrentSite.Id).Key(keyName);
        }

        public List<Criteria> SearchCriteria = new List<Criteria>();

        #region Set Site Version

        protected SiteVersion SiteVersion
        {
            get
            {
                string parentSiteVal = Setting.SiteSettings(CurrentSite.Id).Key("SiteVersion");
                // An empty setting defaults to Version1. Any other text must match a SiteVersion
                // member name, or Enum.Parse throws.
                if (string.IsNullOrEmpty(parentSiteVal)) parentSiteVal = SiteVersion.Version1.ToString();

                return (SiteVersion)Enum.Parse(typeof(SiteVersion), parentSiteVal);
            }
        }
        #endregion

        protected void FixChosenSelect()
        {
            string script = @"
     $(document).ready(function () {
         $('.chosen-select')
             .chosen({ search_contains: true });
        $('.chosen-select').each(function(index, value){
            $($(value).data('chosen').container).css('width', '100%');
        });
    })
";
            // The script is registered under the page type and a fixed key, so ScriptManager emits
            // it once per page however many modules call this.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(),
"FixChosenSelect", script, true);
        }
    }
}
