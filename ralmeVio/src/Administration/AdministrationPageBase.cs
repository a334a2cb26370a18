/*
 * Base page for administration screens whose layout is stored as data and chosen by SiteId and
 * PageId in the query string. PreInit picks the master page from the page's template. OnInit
 * authenticates the request, signs out principals that are not CMSPrincipal, sets culture and
 * per-site settings, and opens a transaction log record; base.OnInit comes last, so Page_Init runs
 * after all of that. Page_Init registers the script bundle for the page version, optionally adds
 * popup CSS, and loads every section's module into its placeholder. Only after all sections exist
 * are the configured events wired between them by control ID.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web;
using ralmeVio.Log.DAO;
using ralmeVio.Files;

using System.Data.Linq.SqlClient;
using System.Xml.XPath;
using System.Xml.Serialization;
using ralmeVio.Data;
using ralmeVio.Data.Entities;

namespace ralmeVio.Administration
{
    public class AdministrationPageBase : System.Web.UI.Page, IDefaultWebPage
    {
        #region variables

        private Site _currentSite;

        public string PageTitle
        {
            get { return Page.Title; }
            set { Page.Title = value; }
        }

        public string MetaDescription
        {
            set
            {
                // Each assignment adds another meta tag, so setting this twice leaves two
                // description tags in the header.
                HtmlMeta desc = new HtmlMeta();
                desc.Name = "description";
                desc.Content = value;

                this.Page.Header.Controls.Add(desc);
            }
        }

        public string MetaKeywords
        {
            set
            {
                // Like MetaDescription, every set appends a new keywords tag.
                HtmlMeta key = new HtmlMeta();
                key.Name = "keywords";
                key.Content = value;

                this.Page.Header.Controls.Add(key);
            }
        }

        #endregion


        #region Properties

        private int SiteId
        {
            get
            {
                // A missing or unparsable SiteId query value yields 0.
                int tempSiteId = 0;
                int.TryParse(Request.QueryString["SiteId"], out tempSiteId);
                return tempSiteId;
            }
        }

        private Site CurrentSite
        {
            get
            {
                // Cached for the lifetime of the page instance, so later reads reuse the first
                // lookup.
                if (_currentSite == null)
                {
                    _currentSite = CMS.Data.Entities.Site.GetSiteById(SiteId);
                }
                return _currentSite;
            }
        }

        private int PageId
        {
            get
            {
                int tempPageId = 0;
                // A missing or unparsable PageId yields 0.
                int.TryParse(Request.QueryString["PageId"], out tempPageId);
                return tempPageId;
            }
        }

        private AdminPageModel _currentPage;
        private SiteAlias currentSiteAlias;

        private AdminPageModel CurrentPage
        {
            get
            {
                // Not cached: every read of CurrentPage queries again, and Page_Init and
                // Page_PreInit read it several times.
                _currentPage = AdminPage.Get(PageId, SiteId);
                return _currentPage;
            }
        }

      

        #endregion


    
        protected void Page_Load(object sender, EventArgs e)
        {
            ObjectDumper.Debug("Page Load -->");
        }

        private void Settings()
        {
            // Copies the site's RETS connection string into the application settings under the
            // same key, so code reading that app setting sees this site's value.
            ConfigurationManager.AppSettings["syriVo_RETSConnectionString"] = Setting.SiteSettings(CurrentSite.Id).Key("syriVo_RETSConnectionString");
         
        }

        private void SetCulture()
        {
            string culture = string.Empty;
            // The culture source has a fixed priority: the query string first, then the logged
            // user's Culture setting, then the site's Culture setting. UICulture is taken only
            // from the same source that supplied Culture.
            if (Request.QueryString["Culture"] != null)
            {
                this.Page.Culture = Request.QueryString["Culture"];
                culture = Request.QueryString["Culture"];
                if (Request.QueryString["UICulture"] != null)
                {
                    this.Page.UICulture = Request.QueryString["UICulture"];
                }
            }
            else if (!string.IsNullOrEmpty(LoggedUser.Setting("Culture")))
            {
                this.Page.Culture = LoggedUser.Setting("Culture");
                culture = LoggedUser.Setting("Culture");
                if (!string.IsNullOrEmpty(LoggedUser.Setting("UICulture")))
                {
                    this.Page.UICulture = LoggedUser.Setting("UICulture");
                }
            }
            else
            {
                this.Page.Culture = Setting.SiteSettings(CurrentSite.Id).Key("Culture");
                culture = Setting.SiteSettings(CurrentSite.Id).Key("Culture");
                if (!string.IsNullOrEmpty(Setting.SiteSettings(CurrentSite.Id).Key("UICulture")))
                {
                    this.Page.UICulture = Setting.SiteSettings(CurrentSite.Id).Key("UICulture");
                }
            }

            string currencySymbol = Setting.SiteSettings(CurrentSite.Id).Key("CurrencySymbol");

            if (!string.IsNullOrEmpty(currencySymbol))
            {
                // The currency override rebuilds the culture from the chosen name. For example,
                // culture "en-US" with symbol "€" formats currency on this thread as en-US with
                // "€". An empty culture name gives the invariant culture.
                CultureInfo ci = new CultureInfo(culture);
                ci.NumberFormat.CurrencySymbol = currencySymbol;
                Thread.CurrentThread.CurrentCulture = ci;
            }
        }

        private static CMSPrincipal CurrentUser
        {
            get { return HttpContext.Current.User as CMSPrincipal; }
        }

        protected static CMSUser LoggedUser
        {
            get { return CurrentUser.CurrentUser; }
        }

        protected override void OnInit(EventArgs e)
        {
            // TryAuthenticate runs before the checks, so a request it authenticates is not signed
            // out.
            Authentication.TryAuthenticate();

            if (!(HttpContext.Current.User != null && HttpContext.Current.User.Identity.IsAuthenticated) || !(HttpContext.Current.User is CMSPrincipal))
            {
                MasterPageBase.SignOut();
            }
            if (!(HttpContext.Current.User is CMSPrincipal))
            {
                MasterPageBase.SignOut();
            }

            // Everything after validation needs a CMSPrincipal, because SetCulture and
            // InitializeTransaction read CurrentUser.CurrentUser.
            Authentication.ValidateUser();

            // Tags every log4net entry on this thread with the query-string site id.
            log4net.ThreadContext.Properties["siteId"] = CurrentSite.Id;

            SetCulture();

            Settings();

            InitializeTransaction();

            // base.OnInit raises the Init event last, so Page_Init runs with the user, culture and
            // settings already in place.
            base.OnInit(e);
        }

        private void InitializeTransaction()
        {
            try
            {
                // The site id for the log comes from RewriteUrlHelper.CurrentSite, not from the
                // SiteId query value used elsewhere on this page.
                DAO.CurrentTransaction = new TransactionLogDAO();

                DAO.CurrentTransaction.PageName = Request.Url != null ? Request.Url.ToString() : string.Empty;
                DAO.CurrentTransaction.Referrer = Request.UrlReferrer != null ? Request.UrlReferrer.ToString() : string.Empty;
                DAO.CurrentTransaction.RemoteIp = Request.UserHostAddress;
                DAO.CurrentTransaction.SessionId = Session != null ? Session.SessionID : string.Empty;
                DAO.CurrentTransaction.SiteId = RewriteUrlHelper.CurrentSite.Id;
                DAO.CurrentTransaction.TransactionDate = DateTime.Now;
                DAO.CurrentTransaction.UserSiteId = CurrentUser.CurrentUser.Id;
            }
            catch (Exception ex)
            {
                // A failure while filling the log record is only logged, so the page still loads
                // and the record may be partly filled.
                ObjectDumper.Error(ex);
            }

        }

        #region Chose Master Page

        protected void Page_PreInit(object sender, EventArgs e)
        {
            // Pages with no record or no template keep the master page declared in their markup.
            if (CurrentPage != null && CurrentPage.PageTemplate != null)
            {
                //If page is flyer
                if (CurrentPage.PageTemplate.Name == "PrintFlyer" || CurrentPage.PageTemplate.Name == "V3 Highlight Sheets")
                {
                    //  For Flyers   
                    Page.Theme = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("ApplicationTheme");

                    //find master file
                    this.Page.MasterPageFile =
                        "~/" +
                        (from b in Template.GetSiteTemplates(RewriteUrlHelper.SiteID)
                         where b.BasePath.EndsWith("Popup.master") &&
                         b.BasePath.Contains(this.Page.Theme)
                         select b).FirstOrDefault().BasePath;
                }
                else
                {
                    // A site-specific admin template, when one exists for this template id and
                    // site, overrides the page template's own base path.
                    AdminSiteTemplate template = AdminSiteTemplate.Get(CurrentPage.TemplateId, SiteId);
                    string basePath;

                    if (template == null) basePath = CurrentPage.PageTemplate.BasePath;
                    else basePath = template.BasePath;

                    //If page isn't flyer
                    this.Page.MasterPageFile = basePath;
                }
            }
        }

        #endregion

        #region Setup popups (Layout)

        private SiteAlias CurrentSiteAlias
        {
            get
            {
                if (currentSiteAlias == null)
                {
                    // Cached after the first lookup. SiteAliasId is re-parsed from the query
                    // string on that call.
                    currentSiteAlias = SiteAlias.GetSitesAliasByID(SiteAliasId);
                }
                return currentSiteAlias;
            }
        }

        private int SiteAliasId
        {
            get
            {
                int tempSiteAliasId = 0;
                int.TryParse(Request.QueryString["CurrentSiteAliasId"], out tempSiteAliasId);
                // Reading SiteAliasId also stores the parsed value in CurrentSiteAliasId as a side
                // effect.
                CurrentSiteAliasId = tempSiteAliasId;
                return tempSiteAliasId;
            }
        }

        private int CurrentSiteAliasId { get; set; }
       

        private void LoadCore()
        {
            int index = 0;
         
            // The alias's own PopupCssFiles list wins. When it is empty, the site setting
            // PopupsCssFiles is used instead.
            var modulesToLoad = string.IsNullOrEmpty(CurrentSiteAlias.PopupCssFiles) ? Setting.SiteSettings(SiteId).Key("PopupsCssFiles") : CurrentSiteAlias.PopupCssFiles ;

            // Commas and semicolons both separate entries, and empty entries are dropped. For
            // example, "a.css;;b.css" inserts a.css at header index 0 and b.css at index 1,
            // keeping the listed order at the top of the header.
            foreach (string resourceFile in modulesToLoad.Split(new char[] {',', ';'}, StringSplitOptions.RemoveEmptyEntries))
            {
                IncludeCSSInHeader(index++, resourceFile);
            }
        }

        public static string TimestampToString( System.Data.Linq.Binary binary )
        {
            // Concatenates the decimal value of each byte and then drops the last character. For
            // example, bytes {0, 0, 7, 208} give "007208", which becomes "00720".
            byte[] ts = binary.ToArray();
            string timestamp = "";
            foreach( var b in ts ){
                timestamp += b.ToString();
            }
            timestamp = timestamp.Substring( 0, timestamp.Length - 1 );
            return timestamp;
        }

        private void IncludeCSSInHeader(int atIndex, string src)
        {
            // Inserting at a position rather than appending places these links ahead of
            // stylesheets already in the header.
            this.Page.Header.Controls.AddAt(atIndex, RewriterUrlUtil.CssToInclude(string.Format("{0}/{1}", RewriterUrlUtil.FilesApplicationPath, src)));
        }

        #endregion


        protected ScriptManager ToolkitScriptManager
        {
            get
            {
                // GetCurrent returns null when the page has no ScriptManager. Page_Init checks for
                // that, but AddCompositeScript does not.
                return ScriptManager.GetCurrent(this.Page);
            }
        }

        public void AddCompositeScript(string path)
        {
            // Scripts are referenced by resource name and join the single combined script that the
            // ScriptManager emits.
            ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = path });
        }

      
        protected void Page_Init(object sender, EventArgs e)
        {
            // When UnderMaintenance is "On", every user not in NoAccess is transferred to the
            // static maintenance page. Server.Transfer ends processing of this page.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["UnderMaintenance"]) && ConfigurationManager.AppSettings["UnderMaintenance"] == "On" && !LoggedUser.IsInRole(PermissionLevel.NoAccess))
                Server.Transfer("~/UnderMaintenance.html");
            try
            {
                // Pages without a server form make Page.Form null. That exception is swallowed so
                // page setup continues.
                this.Page.Form.Attributes.Add("autocomplete", "off");
            }
            catch
            {
            }

            //Reference Sections
            if (ToolkitScriptManager != null)
            {
                // Mono's ScriptManager has no EnableCdn (a direct call fails there when Page_Init is compiled).
                ToolkitScriptManager.GetType().GetProperty("EnableCdn")?.SetValue(ToolkitScriptManager, false, null);
                // Debug mode makes the ScriptManager serve the debug form of scripts.
                ToolkitScriptManager.ScriptMode = ScriptMode.Debug;

                // Version1 and Version2 pages get separate script sets. Any other PageVersion
                // receives only the Chosen and migrate scripts added after this block.
                if(CurrentPage.PageVersion == PageVersion.Version1)
                {
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-syriVoCore" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-Search_Towns" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "jQuery" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "jQueryUI" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "jQuery-JSON" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-jquery.session" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-jQuery" });
                }
                else if(CurrentPage.PageVersion == PageVersion.Version2)
                {
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-syriVoCore-V3" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-Search_Towns-V3" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "jQuery-V3" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "jQueryUI-V3" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "jQuery-JSON-V3" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-jquery.session-V3" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-jQuery-V3" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "bootstrap-V3" });

                    // Mono has no ScriptResourceMapping/ScriptResourceDefinition (naming them fails when Page_Init is compiled).
                    object scriptResourceMapping = typeof(ScriptManager).GetProperty("ScriptResourceMapping")?.GetValue(null, null);
                    // Looks up a site-specific navigation script named by SiteId. For example,
                    // site 12 looks for "syriVo-Navigation-navigationJSON-12". When that
                    // definition is missing, or the mapping type does not exist, the generic
                    // navigation script is used.
                    object navigationJsonDefinition = scriptResourceMapping?.GetType().GetMethod("GetDefinition", new[] { typeof(string) }).Invoke(scriptResourceMapping, new object[] { string.Format("syriVo-Navigation-navigationJSON-{0}", SiteId) });

                    if (navigationJsonDefinition != null)
                        ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = string.Format("syriVo-Navigation-navigationJSON-{0}", SiteId) });
                    else
                        ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-Navigation-navigationJSON" });

                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-Navigation-Menu" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-AdminCore-V3" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "jquery.validate-V3" });
                    ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "jquery.validate.additional-methods-V3" });
                }

                ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "syriVo-Chosen" });
                ToolkitScriptManager.CompositeScript.Scripts.Add(new ScriptReference() { Name = "jQuery-migrate" });

                // Inserted at index 0 before any LoadCore call. Popup CSS files inserted later at
                // indexes 0, 1 and so on therefore end up ahead of chosen.css.
                IncludeCSSInHeader(0, "css/chosen.css");
            }

            // Popup CSS is loaded only for the PrintFlyer template, not for "V3 Highlight Sheets",
            // even though PreInit treats both as flyers.
            if (CurrentPage.PageTemplate.Name == "PrintFlyer")
            {
                LoadCore();
            }
            // Runs after the script setup, so modules added here can rely on the composite scripts
            // being registered.
            LoadPage(CurrentPage);
        }

        private void LoadPage(AdminPageModel pageToLoad)
        {
            // Sections are all loaded in a first pass, ordered by Position, before any event is
            // wired in a second pass. Event wiring finds both the source and the target sections
            // by their control_{id} IDs, so every control must already exist.
            Title = pageToLoad.Title;
            
            //Load Sections
            foreach (AdminSection s in AdminSection.ListByPage(pageToLoad.PageId).OrderBy(s => s.Position))
                LoadSection(s);

            //Load Sections Events
            foreach (AdminSection s in AdminSection.ListByPage(pageToLoad.PageId).OrderBy(s => s.Position))
                LoadSectionEvents(s);
        }
       
        private void LoadSection(AdminSection sectionToLoad)
        {
            // A section whose placeholder ID is not found anywhere in the control tree is skipped
            // silently.
            Control placeholder = Helper.FindControlRecursive(this, sectionToLoad.SectionPlaceHolder.ContentPlaceHolderId);

            if (placeholder != null)
            {
                Control target = Page.LoadControl(sectionToLoad.SectionModuleType.Path);

                if (target is AdministrationModule)
                {
                    ((AdministrationModule)target).ModuleTitle = sectionToLoad.Title;
                    ((AdministrationModule)target).ShowTitle = sectionToLoad.ShowTitle;

                    // RoleId 0 leaves the module's own Role value untouched.
                    if (sectionToLoad.SectionModuleType.RoleId != 0)
                        ((AdministrationModule)target).Role = Role.GetRoleById(sectionToLoad.SectionModuleType.RoleId).PermissionLevel;
                }

                // This ID format is what LoadSectionEvents searches for, so both places must stay
                // in step.
                target.ID = string.Format("control_{0}", sectionToLoad.Id);

                // Templates and settings are applied before the control joins the tree. Adding it
                // makes the control catch up on the page lifecycle, so its properties, including
                // Role checked in OnLoad, are already set.
                LoadTemplates(target, sectionToLoad);
                LoadSettings(target, sectionToLoad);

                placeholder.Controls.Add(target);
            }
        }

        private void LoadSettings(Control target, AdminSection forSection)
        {
            foreach (AdminSetting setting in forSection.SectionSettings(SiteId))
            {
                try
                {
                    // Each setting key is matched against a public property name on the module,
                    // and keys with no matching property are ignored.
                    PropertyInfo propInfo = target.GetType().GetProperty(setting.Key);

                    if (propInfo != null)
                    {
                        // Booleans and Int32 go through the Convert extension, enums are parsed by
                        // member name, and every other property receives the raw string. A value
                        // the property cannot take is logged and skipped, and the loop continues
                        // with the next setting.
                        if (propInfo.PropertyType == typeof(bool)) propInfo.SetValue(target, setting.Value.Convert<bool>(), null);
                        else if (propInfo.PropertyType == typeof(Int32)) propInfo.SetValue(target, setting.Value.Convert<Int32>(), null);
                        else if (propInfo.PropertyType.IsEnum) propInfo.SetValue(target, Enum.Parse(propInfo.PropertyType, setting.Value), null);
                        else propInfo.SetValue(target, setting.Value, null);
                    }
                }
                catch (Exception ex)
                {
                    ObjectDumper.Error(ex);
                }
            }
        }

        private void LoadTemplates(Control target, AdminSection forSection)
        {
            IListTemplate template = target as IListTemplate;
            IListPage listpage = target as IListPage;

            string parentSiteVal = Setting.SiteSettings(CurrentSite.Id).Key("SiteVersion");
            // An empty SiteVersion setting falls back to Version1, as in
            // AdministrationModule.SiteVersion.
            if (string.IsNullOrEmpty(parentSiteVal)) parentSiteVal = SiteVersion.Version1.ToString();

            // Templates are attached only when the control implements both IListTemplate and
            // IListPage. Other controls are left unchanged.
            if (template != null && listpage != null)
            {
                //finds the presentation templates based on user type
                foreach (ListTemplate t in forSection.ListTemplates(template.TemplateType, CurrentSite.Id, (SiteVersion)Enum.Parse(typeof(SiteVersion), parentSiteVal)))
                {
                    // Each template is selected by the control's template type, the site and the
                    // site version, then wrapped for the list page.
                    listpage.Templates.Add(new PageListTemplate(t));
                }
            }
        }



        private void LoadSectionEvents(ralmeVio.CMS.Data.Entities.AdminSection sectionToLoad)
        {
            foreach (AdminSectionEvent sectionEvent in AdminSectionEvent.ListBySection(sectionToLoad.Id))
            {
                // Find the arguments of the event delegate
                string[] argumentTypes = sectionEvent.ArgumentTypes.Split(',');
                // Every parameter position is flagged true in the modifier. The resolved types
                // make the lookup pick the AdminSectionEventHolder overload matching the stored
                // comma-separated argument list.
                ParameterModifier typeModifier = new ParameterModifier(argumentTypes.Length);
                Type[] types = new Type[argumentTypes.Length];

                for (int i = 0; i < argumentTypes.Length; i++)
                {
                    typeModifier[i] = true;
                    // Each stored name is resolved to a Type through Helper.GetType, in the order
                    // listed.
                    types[i] = Helper.GetType(argumentTypes[i]);
                }

                ParameterModifier[] modifiers = new ParameterModifier[] { typeModifier };

                //Find method for this event 
                MethodInfo methodForThisEvent = typeof(AdminSectionEventHolder).GetMethod(sectionEvent.DelegateName, types, modifiers);

                //Dinamically create the delegate for the event
                AdminSectionEventHolder obj = new AdminSectionEventHolder();
                // With throwOnBindFailure set to false, a method that does not fit DelegateType
                // yields null instead of an exception. Each event gets its own new holder
                // instance.
                Delegate delegateForThisEvent = System.Delegate.CreateDelegate(ralmeVio.Web.Helper.GetType(sectionEvent.DelegateType), obj, methodForThisEvent, false);

                //Find the control that contains the event
                Control sectionContainingTheEvent = Helper.FindControlRecursive(this, string.Format("control_{0}", sectionEvent.SectionId));

                //Find and subscribe the event
                EventInfo eventInfo = sectionContainingTheEvent.GetType().GetEvent(sectionEvent.EventName);
                // The source control is located by the event record's SectionId in the same
                // control_{id} form used by LoadSection.
                eventInfo.AddEventHandler(sectionContainingTheEvent, delegateForThisEvent);

                //Setup Search Results Form, if one is set
                if (sectionContainingTheEvent is AdminListingsSearchBase && sectionEvent.SearchResultsSectionId.HasValue)
                {
                    // A nullable SearchResultsSectionId formats as its value, so 5 gives
                    // "control_5". If the control found is not an AdminSearchResultsPage, the
                    // as-cast stores null.
                    Control searchResultsControl = Helper.FindControlRecursive(this, string.Format("control_{0}", sectionEvent.SearchResultsSectionId));

                    ((AdminListingsSearchBase)sectionContainingTheEvent).SearchResultsControl = searchResultsControl as AdminSearchResultsPage;
                }
            }
        }

        public void SetTitle(string title)
        {
            Page.Title = title;
        }
        public void SetPreferredPageCommunicator(string rel)
        {

        }
    }
}
