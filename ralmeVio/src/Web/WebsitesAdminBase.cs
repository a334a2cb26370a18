/*
 * Base for back-office user controls, giving them typed record ids, lazily loaded entities,
 * postback state and an access check. Each id property parses its own query-string key on every
 * read and caches nothing, while each entity property loads once per control instance through a
 * private backing field. The Generator* properties keep values in ViewState, so they survive
 * postbacks within one page but not across pages. OnLoad runs HasAccess first, and that check
 * reaches the signed-in user through the static CurrentUser property, which reads
 * HttpContext.Current.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.CMS;
using ralmeVio.Components;
using _BaseSite = ralmeVio.CMS.Data.Entities.Site;
using _BasePage = ralmeVio.CMS.Data.Entities.Page;
using _Page = ralmeVio.CMS.Data.Entities.Page;
using _SiteAlias = ralmeVio.CMS.Data.Entities.SiteAlias;
using _Setting = ralmeVio.CMS.Data.Entities.Setting;
using _Section = ralmeVio.CMS.Data.Entities.Section;
using _SectionTemplate = ralmeVio.CMS.Data.Entities.SectionTemplate;
using ralmeVio.CMS.Data.Entities;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using ralmeVio.Data.Entities;
using System.Runtime.CompilerServices;
using System.Security;
using ralmeVio.Data;
using ralmeVio.Files;
using ralmeVio.Log;
using System.Net.Mail;
using System.Configuration;

namespace ralmeVio.Web
{
    /// <summary>
    /// Base for back-office controls. It reads record ids from the query string, loads the matching
    /// entities lazily, and sends users without Websites access to Default.aspx.
    /// </summary>
    public class WebsitesAdminBase : UserControl
    {
        /// <summary>
        /// The Generator* values live in ViewState so they survive postbacks. A missing value is
        /// stored as its default the first time it is read.
        /// </summary>
        protected bool GeneratorErrorOccured
        {
            get
            {
                // Reading writes the default into ViewState. After the first read the key exists
                // and is saved with the page even if the setter was never called.
                if (ViewState["GeneratorErrorOccured"] == null) ViewState["GeneratorErrorOccured"] = false;
                return (bool) ViewState["GeneratorErrorOccured"];
            }
            // The value must stay a bool, because the getter casts whatever is stored straight to
            // bool.
            set { ViewState["GeneratorErrorOccured"] = value; }
        }

        protected Dictionary<string, string> GeneratorErrorMessage
        {
            get
            {
                // The getter returns the stored dictionary itself, so entries added through the
                // returned reference change the object ViewState holds and survive the postback
                // without a call to the setter.
                if (ViewState["GeneratorErrorMessage"] == null)
                    ViewState["GeneratorErrorMessage"] = new Dictionary<string, string>();
                return (Dictionary<string, string>) ViewState["GeneratorErrorMessage"];
            }
            // Assigning null removes the stored dictionary, and the next read puts a new empty one
            // in its place.
            set { ViewState["GeneratorErrorMessage"] = value; }
        }

        protected string GeneratorGlobalEmailCC
        {
            get
            {
                if (ViewState["GeneratorGlobalEmailCC"] == null) ViewState["GeneratorGlobalEmailCC"] = string.Empty;
                return (string) ViewState["GeneratorGlobalEmailCC"];
            }
            // Assigning null here is allowed, but the next read replaces it with an empty string,
            // so readers of these string properties never get null. The other Generator string
            // properties below behave the same way.
            set { ViewState["GeneratorGlobalEmailCC"] = value; }
        }

        protected string GeneratorSendEmailToOnline
        {
            get
            {
                if (ViewState["GeneratorSendEmailToOnline"] == null)
                    ViewState["GeneratorSendEmailToOnline"] = string.Empty;
                return (string) ViewState["GeneratorSendEmailToOnline"];
            }
            set { ViewState["GeneratorSendEmailToOnline"] = value; }
        }

        protected string GeneratorSendEmailTo
        {
            get
            {
                if (ViewState["GeneratorSendEmailTo"] == null) ViewState["GeneratorSendEmailTo"] = string.Empty;
                return (string) ViewState["GeneratorSendEmailTo"];
            }
            set { ViewState["GeneratorSendEmailTo"] = value; }
        }

        protected string GeneratorOfficeId
        {
            get
            {
                if (ViewState["GeneratorOfficeId"] == null) ViewState["GeneratorOfficeId"] = string.Empty;
                return (string) ViewState["GeneratorOfficeId"];
            }
            set { ViewState["GeneratorOfficeId"] = value; }
        }

        protected string GeneratorAreas
        {
            get
            {
                if (ViewState["GeneratorAreas"] == null) ViewState["GeneratorAreas"] = string.Empty;
                return (string) ViewState["GeneratorAreas"];
            }
            set { ViewState["GeneratorAreas"] = value; }
        }

        protected string GeneratorMlsId
        {
            get
            {
                if (ViewState["GeneratorMlsId"] == null) ViewState["GeneratorMlsId"] = string.Empty;
                return (string) ViewState["GeneratorMlsId"];
            }
            set { ViewState["GeneratorMlsId"] = value; }
        }

        protected string GeneratorApplicationName
        {
            get
            {
                if (ViewState["GeneratorApplicationName"] == null) ViewState["GeneratorApplicationName"] = string.Empty;
                return (string) ViewState["GeneratorApplicationName"];
            }
            set { ViewState["GeneratorApplicationName"] = value; }
        }

        protected string GeneratorSiteName
        {
            get
            {
                if (ViewState["GeneratorSiteName"] == null) ViewState["GeneratorSiteName"] = string.Empty;
                return (string) ViewState["GeneratorSiteName"];
            }
            set { ViewState["GeneratorSiteName"] = value; }
        }
        
        protected string GeneratorThemeName
        {
            get
            {
                if (ViewState["GeneratorThemeName"] == null) ViewState["GeneratorThemeName"] = string.Empty;
                return (string) ViewState["GeneratorThemeName"];
            }
            set { ViewState["GeneratorThemeName"] = value; }
        }

        protected string GeneratorVisistatLogin
        {
            get
            {
                if (ViewState["GeneratorVisistatLogin"] == null) ViewState["GeneratorVisistatLogin"] = string.Empty;
                return (string) ViewState["GeneratorVisistatLogin"];
            }
            set { ViewState["GeneratorVisistatLogin"] = value; }
        }

        protected string GeneratorDomainName
        {
            get
            {
                if (ViewState["GeneratorDomainName"] == null) ViewState["GeneratorDomainName"] = string.Empty;
                return (string) ViewState["GeneratorDomainName"];
            }
            set { ViewState["GeneratorDomainName"] = value; }
        }

        /// <summary>
        /// Null means the site has not been loaded yet, or was set to null, and the next read of
        /// GeneratedSite will look it up again.
        /// </summary>
        private _BaseSite generatedSite;

        /// <summary>
        /// The lazy cache only lasts for this control instance. A value set here takes the place of
        /// the lookup by CurrentSiteId.
        /// </summary>
        protected _BaseSite GeneratedSite
        {
            get
            {
                // When the lookup returns null the field stays null, so every later read repeats
                // the lookup. CurrentSite uses the same lookup with its own field, so the two
                // properties hold separate objects.
                if (generatedSite == null) generatedSite = _BaseSite.GetSiteByIdNoCache(CurrentSiteId);
                return generatedSite;
            }
            set { generatedSite = value; }
        }

        protected static CMSPrincipal CurrentUser
        {
            get
            {
                // This is null when the user is not a CMSPrincipal. LoggedUser and HasAccess would
                // then throw NullReferenceException.
                return HttpContext.Current.User as CMSPrincipal;
            }
        }

        protected static CMSUser LoggedUser
        {
            // Nothing is cached, so each read goes back through CurrentUser and
            // HttpContext.Current.
            get { return CurrentUser.CurrentUser; }
        }

        /// <summary>
        /// A missing or non-numeric id reads as 0. The same rule applies to the other integer
        /// query-string ids below.
        /// </summary>
        protected int CurrentSiteId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["CurrentSiteId"]))
                {
                    int currentSiteId;
                    // TryParse accepts surrounding spaces and a sign. " 12 " gives 12 and "-3"
                    // gives -3, while "12a" and "3000000000", which overflows int, both give 0.
                    // Negative ids are therefore passed on to callers.
                    if (int.TryParse(Request.QueryString["CurrentSiteId"].ToString(), out currentSiteId))
                        return currentSiteId;
                    else return 0;
                }
                else return 0;
            }
        }

        protected int CurrentMlsId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["CurrentMlsId"]))
                {
                    int currentMlsId;
                    if (int.TryParse(Request.QueryString["CurrentMlsId"].ToString(), out currentMlsId))
                        return currentMlsId;
                    else return 0;
                }
                else return 0;
            }
        }

        private _BaseSite currentSite;

        protected _BaseSite CurrentSite
        {
            get
            {
                // There is no setter, so assigning GeneratedSite does not change what this
                // property returns.
                if (currentSite == null) currentSite = _BaseSite.GetSiteByIdNoCache(CurrentSiteId);
                return currentSite;
            }
        }

        protected int SiteAliasId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["SiteAliasId"]))
                {
                    int siteAliasId;
                    if (int.TryParse(Request.QueryString["SiteAliasId"].ToString(), out siteAliasId))
                        return siteAliasId;
                    else return 0;
                }
                else return 0;
            }
        }

        protected int CurrentPageId
        {
            get
            {
                // The query key is "PageId", not "CurrentPageId". CurrentModuleId reads "ModuleId"
                // in the same way.
                if (!String.IsNullOrEmpty(Request.QueryString["PageId"]))
                {
                    int currentPageId;
                    if (int.TryParse(Request.QueryString["PageId"].ToString(), out currentPageId))
                        return currentPageId;
                    else return 0;
                }
                else return 0;
            }
        }

        private _Page currentPage;

        protected _Page CurrentPage
        {
            get
            {
                // The id comes from the query string on the first read only. A later change to
                // CurrentPageId's source has no effect on this field for the same control
                // instance.
                if (currentPage == null) currentPage = _BasePage.GetPageById(CurrentPageId);
                return currentPage;
            }
        }

        private _SiteAlias currentSiteAlias;

        protected _SiteAlias CurrentSiteAlias
        {
            get
            {
                // SiteAliasId is parsed here on the first read, so a missing or bad value reaches
                // GetSitesAliasByID as 0.
                if (currentSiteAlias == null) currentSiteAlias = _SiteAlias.GetSitesAliasByID(SiteAliasId);
                return currentSiteAlias;
            }
        }

        protected int CssId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["CssId"]))
                {
                    int cssId;
                    if (int.TryParse(Request.QueryString["CssId"].ToString(), out cssId))
                        return cssId;
                    else return 0;
                }
                else return 0;
            }
        }

        protected int DesignationId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["DesignationId"]))
                {
                    int designationId;
                    if (int.TryParse(Request.QueryString["DesignationId"].ToString(), out designationId))
                        return designationId;
                    else return 0;
                }
                else return 0;
            }
        }

        /// <summary>
        /// Unlike the integer ids, a value that is not a valid GUID makes new Guid throw
        /// FormatException instead of falling back. The same holds for SectionTemplateId,
        /// ListingTemplateId and AppListTempId.
        /// </summary>
        protected Guid SettingsId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["SettingsId"]))
                {
                    // The Guid constructor accepts 32 hex digits with or without hyphens, braces
                    // or parentheses. Any other text, such as "abc", throws here.
                    Guid settingsGuid = new Guid(Request.QueryString["SettingsId"]);
                    return settingsGuid;
                }
                else return Guid.Empty;
            }
        }

        private _Setting currentSetting;

        protected _Setting CurrentSetting
        {
            get
            {
                // SettingsId is parsed on the first read of this property, so a malformed GUID
                // throws at this point rather than when the control loads.
                if (currentSetting == null) currentSetting = _Setting.GetSettingById(SettingsId);
                return currentSetting;
            }
        }

        protected int CurrentModuleId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["ModuleId"]))
                {
                    int currentModuleId;
                    if (int.TryParse(Request.QueryString["ModuleId"].ToString(), out currentModuleId))
                        return currentModuleId;
                    else return 0;
                }
                else return 0;
            }
        }

        protected int SectionId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["SectionId"]))
                {
                    int sectionId;
                    if (int.TryParse(Request.QueryString["SectionId"].ToString(), out sectionId))
                        return sectionId;
                    else return 0;
                }
                else return 0;
            }
        }

        private _Section currentSection;

        protected _Section CurrentSection
        {
            get
            {
                // A missing or non-numeric SectionId reaches GetSectionById as 0.
                if (currentSection == null) currentSection = _Section.GetSectionById(SectionId);
                return currentSection;
            }
        }

        protected int FormLabelId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["FormLabelId"]))
                {
                    int formLabelId;
                    if (int.TryParse(Request.QueryString["FormLabelId"].ToString(), out formLabelId))
                        return formLabelId;
                    else return 0;
                }
                else return 0;
            }
        }

        protected Guid SectionTemplateId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["SectionTemplateId"]))
                {
                    Guid sectiontTemplateGuid = new Guid(Request.QueryString["SectionTemplateId"]);
                    return sectiontTemplateGuid;
                }
                else return Guid.Empty;
            }
        }

        private _SectionTemplate currentSectionTemplate;

        protected _SectionTemplate CurrentSectionTemplate
        {
            get
            {
                // As with CurrentSetting, a malformed SectionTemplateId throws on the first read
                // of this property.
                if (currentSectionTemplate == null)
                    currentSectionTemplate = _SectionTemplate.GetSectionTemplateById(SectionTemplateId);
                return currentSectionTemplate;
            }
        }

        protected int CurrentOfficeId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["CurrentOfficeId"]))
                {
                    int currentOfficeId;
                    if (int.TryParse(Request.QueryString["CurrentOfficeId"].ToString(), out currentOfficeId))
                        return currentOfficeId;
                    else return 0;
                }
                else return 0;
            }
        }

        protected int PortalId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["PortalId"]))
                {
                    int currentPortalId;
                    if (int.TryParse(Request.QueryString["PortalId"].ToString(), out currentPortalId))
                        return currentPortalId;
                    else return 0;
                }
                else return 0;
            }
        }

        protected int SiteExceptionId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["SiteExceptionId"]))
                {
                    int siteExceptiondId;
                    if (int.TryParse(Request.QueryString["SiteExceptionId"].ToString(), out siteExceptiondId))
                        return siteExceptiondId;
                    else return 0;
                }
                else return 0;
            }
        }

        /// <summary>
        /// This property is not cached, so each read runs a new lookup. Without an office id it
        /// returns an empty Office instead of null.
        /// </summary>
        protected ralmeVio.Data.Entities.Office CurrentOffice
        {
            get
            {
                // CurrentOfficeId is parsed twice here, once for the test and once for the call.
                // Each read returns a new object, so changes made to one returned Office are not
                // seen by the next read.
                if (CurrentOfficeId != 0) return ralmeVio.Data.Entities.Office.GetByOfficeId(CurrentOfficeId);
                else return new ralmeVio.Data.Entities.Office();
            }
        }

        protected Guid ListingTemplateId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["ListingTemplateId"]))
                {
                    Guid listingTemplateGuid = new Guid(Request.QueryString["ListingTemplateId"]);
                    return listingTemplateGuid;
                }
                else return Guid.Empty;
            }
        }

        protected Guid AppListTempId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["AppListTempId"]))
                {
                    // The query key is "AppListTempId", which differs from the "ListingTemplateId"
                    // key read above.
                    Guid listingTemplateGuid = new Guid(Request.QueryString["AppListTempId"]);
                    return listingTemplateGuid;
                }
                else return Guid.Empty;
            }
        }

        protected int DesignViewId
        {
            get
            {
                if (!String.IsNullOrEmpty(Request.QueryString["DesignViewId"]))
                {
                    int designViewId;
                    if (int.TryParse(Request.QueryString["DesignViewId"].ToString(), out designViewId))
                        return designViewId;
                    else return 0;
                }
                else return 0;
            }
        }

        protected int ReplaceDeletedUserIdWith
        {
            get
            {
                // The setting is read again on every access. Text such as "0" or "-1" parses
                // successfully and is returned as is, so only a missing or non-numeric value gives
                // 1.
                int replaceUserId;
                // A missing or non-numeric app setting falls back to user id 1.
                if (int.TryParse(ConfigurationManager.AppSettings["ReplaceDeletedUserIdWith"], out replaceUserId))
                    return replaceUserId;
                else
                    return 1;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Redirect ends the response by default, so base.OnLoad only runs for users who have
            // access.
            if (!HasAccess()) Response.Redirect("Default.aspx");
            // base.OnLoad raises the Load event, so the Page_Load handlers of derived controls run
            // only after the access check has passed.
            base.OnLoad(e);
        }

        /// <summary>
        /// Subclasses can override this to require a different permission.
        /// </summary>
        protected virtual bool HasAccess()
        {
            // The check runs on every load, postbacks included, so a user who loses the permission
            // is redirected on their next request.
            return CurrentUser.IsInRole(PermissionLevel.Websites);
        }
    }
}
