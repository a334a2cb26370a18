/*
 * Sets up a generated site from the admin form. It turns the chosen agents into CMS users and
 * links them to the site, to member records and to a permission group. It also adds office and
 * agent website entries, templates with their placeholders, site aliases, the home page and a
 * fixed list of required pages. It adds the selected HTML pages and copies site settings from
 * repeater rows, filling in placeholder tokens from the page's Generator* values. Most steps look
 * up an existing record first and reuse it, so running a step again updates records rather than
 * duplicating them.
 */
using System;
using System.Web.UI.WebControls;
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using System.Collections.Generic;
using System.Data.Linq;
using ralmeVio.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Files;
using System.Data;
using ralmeVio.CMS.Data.DataContext;
using System.Linq;
using System.Security.Cryptography;
using PlaceHolder = ralmeVio.CMS.Data.Entities.PlaceHolder;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {
        #region public methods

        /// <summary>
        /// Works in two passes over the form. The first pass creates or updates a user for each
        /// checked agent row, linked to the site and to a group. The second pass adds office or
        /// agent website entries, depending on the IsAgentSite and DefaultOffices settings and the
        /// select-all checkbox.
        /// </summary>
        protected void AddSiteUsers(Site site, DropDownList ddlOffices, Repeater rptAgents, Repeater rptOffices)
        {
            int offId;
            // If the office dropdown value is not an integer, the whole user pass is skipped, but
            // the website pass after the loop still runs.
            if (int.TryParse(ddlOffices.SelectedValue, out offId))
            {
                foreach (RepeaterItem rpAgent in rptAgents.Items)
                {
                    // Header, footer and separator rows hold no agent controls, so only data rows
                    // are processed.
                    if (rpAgent.ItemType == ListItemType.AlternatingItem || rpAgent.ItemType == ListItemType.Item)
                    {
                        try
                        {
                            CheckBox chkCreateUser = (CheckBox)Helper.FindControlRecursive(rpAgent, "chkCreateUser");
                            HiddenField hidMemberId = (HiddenField)Helper.FindControlRecursive(rpAgent, "hidMemberId");
                            // A hidden member id that does not parse throws here, and the catch
                            // below rethrows it, so the remaining rows are not processed.
                            Member mem = Member.GetByMemberId(int.Parse(hidMemberId.Value));

                            if (chkCreateUser.Checked)
                            {                                
                                var user = (User)null;
                                var canceled = false;
                                var ddlUserRights = (DropDownList)Helper.FindControlRecursive(rpAgent, "ddlUserRights");
                                
                                // The username is the trimmed MLS key when the member has one,
                                // otherwise FirstName.LastName. The same rule sets user.UserName
                                // below, so the lookup and the save use the same name.
                                if (!string.IsNullOrEmpty(mem.MLSKey))
                                    user = ralmeVio.CMS.Data.Entities.User.GetUserByUserName(mem.MLSKey.Trim(), string.Empty);
                                else
                                    user = ralmeVio.CMS.Data.Entities.User.GetUserByUserName($"{mem.Person.FirstName}.{mem.Person.LastName}", string.Empty);

                                // An existing user is left unchanged when any site they already
                                // belong to has this office in its DefaultOffices setting. The
                                // site linking further down still runs for that user.
                                if (user != null)
                                {
                                     
                                    foreach (UserSite siteUser in user.UserSites)
                                    {
                                        
                                        var assignedOffices = string.Empty;
                                        var defaultOfficesSetting = siteUser.Site.Settings.Where(sss => sss.Key == "DefaultOffices").FirstOrDefault();
                                        if (defaultOfficesSetting != null)
                                        {
                                            // The three replacements strip the expression syntax
                                            // down to the id list. For example "(Id@In@12,34)"
                                            // becomes "12,34" and splits into 12 and 34.
                                            // "(Id@Equal@5)" becomes "5".
                                            assignedOffices = defaultOfficesSetting.Value.Replace("(Id@In@", "");
                                            assignedOffices = assignedOffices.Replace("(Id@Equal@", "");
                                            assignedOffices = assignedOffices.Replace(")", "");
                                            if (assignedOffices.Split(',').Contains(offId.ToString()))
                                            {
                                                // The loop keeps running after a match; canceled
                                                // only ever changes from false to true.
                                                canceled = true;
                                            }                                           
                                        }
                                    }
                                }
                                else
                                {
                                    user = new User();
                                }

                                if (!canceled)
                                {
                                    user.FirstName = mem.Person.FirstName;
                                    user.LastName = mem.Person.LastName;
                                    if (!string.IsNullOrEmpty(mem.MLSKey))
                                        user.UserName = $"{mem.MLSKey.ToString().Trim()}";
                                    else
                                        user.UserName = $"{mem.Person.FirstName}.{mem.Person.LastName}";
                                    // A password is generated only for a new user or one whose
                                    // password is empty, so an existing password is kept.
                                    if (user.Id == 0 || string.IsNullOrEmpty(user.Password))
                                        user.Password = GenerateInitialPassword();
                                    string email = string.Empty;
                                    // Uses the first Business or Primary address of the member's
                                    // contactable person for this site, and an empty string when
                                    // there is no such person or address.
                                    if (mem.ContactablePersonForSite(site.Id) != null)
                                    {
                                        if (mem.ContactablePersonForSite(site.Id).PersonEmails.Count > 0)
                                            email = mem
                                                        .ContactablePersonForSite(site.Id)
                                                        .PersonEmails
                                                        .Where(pe => pe.Email.EmailType == EmailType.Business || pe.Email.EmailType == EmailType.Primary)
                                                        .FirstOrDefault()
                                                        ?.Email.EmailAddres ?? string.Empty;
                                    }
                                    user.Email = email;
                                    // Every timestamp, including InsertTimeStamp, is set to now on
                                    // each save, so an existing user's insert time is overwritten
                                    // as well.
                                    user.InsertTimeStamp = DateTime.Now;
                                    user.UpdateTimeStamp = DateTime.Now;
                                    user.FailedPasswordAnswerAttemptWindowStart = DateTime.Now;
                                    user.FailedPasswordAttemptWindowStart = DateTime.Now;
                                    user.LastLockoutDate = DateTime.Now;
                                    user.LastLogin = DateTime.Now;
                                    user.LastPasswordChangedDate = DateTime.Now;
                                    user.IsActive = true;
                                    user.IsApproved = true;

                                    ralmeVio.CMS.Data.Entities.User.SaveUserForGenerator(user);
                                }

                                // The linking steps below run only when the user has a nonzero Id,
                                // which is the case for an existing user even when the update
                                // above was canceled.
                                if (user.Id != 0)
                                {
                                    // Reuses the user's existing UserSite for this site or creates
                                    // an active one, and saves it before its Id is used by the
                                    // member and group records.
                                    UserSite userSite = UserSite.GetUserSiteByUserId(user.Id, site.Id) ?? new UserSite
                                    {
                                        SiteId = site.Id,
                                        User = user,
                                        LastLogin = DateTime.Now,
                                        IsActiveUser = true
                                    };
                                    userSite.Save();

                                    MemberUser memberUser = MemberUser.GetByMemberId(int.Parse(hidMemberId.Value), site.Id) ?? new MemberUser();
                                    // UserId receives the Id of the UserSite saved above.
                                    memberUser.UserId = userSite.Id;
                                    memberUser.SiteId = site.Id;
                                    memberUser.MemberId = mem.Id;
                                    MemberUser.SaveMemberUserForGenerator(memberUser);

                                    // Marks the member to be shown in the agent directory of this
                                    // site, reusing any existing MemberSite row.
                                    MemberSite memberSite = MemberSite.GetByMemberIdSiteId(int.Parse(hidMemberId.Value), site.Id) ?? new MemberSite();
                                    memberSite.MemberId = mem.Id;
                                    memberSite.ShowOnAgentDirectory = true;
                                    memberSite.SiteId = site.Id;
                                    MemberSite.SaveMemberSiteForGenerator(memberSite);

                                    string groupIdValue = ddlUserRights.SelectedValue;
                                    int groupId;
                                    // When the group dropdown value does not parse, groupId stays
                                    // 0 and that is the id passed to the group lookup.
                                    int.TryParse(groupIdValue, out groupId);
                                    ralmeVio.CMS.Data.Entities.Group group = ralmeVio.DataCore.Factory<DataCMSDataContext>.GetEntity<ralmeVio.CMS.Data.Entities.Group, int>(groupId);

                                    if (userSite != null)
                                    {
                                        
                                        List<UserGroup> memberUserGroups = UserGroup.GetUserGroupByUserSite(userSite.Id);
                                        
                                        bool cont = false;
                                        // Each group this user already has on the site that
                                        // differs from the selected group is removed, together
                                        // with any of the user's settings whose keys match that
                                        // group's default settings. Each removal is submitted
                                        // right away. When the selected group is already present,
                                        // cont becomes true, so no group or settings are added
                                        // below, but other groups are still removed.
                                        foreach (UserGroup ug in memberUserGroups)
                                        {
                                            if (ug.GroupId != groupId)
                                            {
                                                IQueryable<UserSetting> currentUserSettings = UserSetting.GetUserSettingByUserSite(userSite.Id).DataSource as IQueryable<UserSetting>;
                                                if (currentUserSettings != null)
                                                {
                                                    foreach (GroupDefaultSettings  gds in ug.Group.GroupDefaultSettings)
                                                    {
                                                        // Only the first user setting with a matching key is
                                                        // removed for each default key.
                                                        UserSetting us = currentUserSettings.Where(ust => ust.SettingsKey.Equals(gds.SettingsKey)).FirstOrDefault();
                                                        if (us != null)
                                                            DataCore.Factory<DataCMSDataContext>.Remove(us);                                                       
                                                    }
                                                }
                                                DataCore.Factory<DataCMSDataContext>.Remove(ug);
                                                DataCore.Factory<DataCMSDataContext>.SubmitChanges();
                                            }
                                            else
                                                cont = true;
                                        }
                                        if (!cont)
                                        {
                                            
                                            // Reuses a UserGroup for the selected group if one
                                            // exists and otherwise takes a new entity from the
                                            // data context. SingleOrDefault throws if two rows
                                            // match.
                                            UserGroup userGroup = UserGroup.GetUserGroupByUserSite(userSite.Id).Where(usgs => usgs.GroupId == group.Id).SingleOrDefault() ?? DataCore.Factory<DataCMSDataContext>.GetNewEntity<UserGroup, int>();
                                            userGroup.InsertDate = DateTime.Now;
                                            userGroup.LastUpdated = DateTime.Now;
                                            userGroup.GroupId = group.Id;
                                            userGroup.UserSiteId = userSite.Id;
                                            var siteSettings = Setting.SiteSettings(site.Id);
                                            foreach (var gds in group.GroupDefaultSettings)
                                            {
                                                UserSetting us = null;
                                                // A UserSite with Id 0 has no stored settings to
                                                // reuse. Otherwise the existing setting with the
                                                // same key is updated, and SingleOrDefault throws on
                                                // duplicates.
                                                if (userSite.Id == 0)
                                                    us = new UserSetting();
                                                else
                                                    us = UserSetting.AllUserSetting()
                                                        .Where(tmp => tmp.UserSiteId == userSite.Id && tmp.SettingsKey == gds.SettingsKey)
                                                        .SingleOrDefault() ?? new UserSetting();
                                                us.SettingsKey = gds.SettingsKey;
                                                // The default's format text is first looked up as a
                                                // key in this site's settings. A non-empty site
                                                // value wins over all the token replacements below.
                                                var formatValue = SiteExtensions.Key(siteSettings, gds.SettingsValueFormat);
												if (!string.IsNullOrEmpty(formatValue))
												{
													us.SettingsValue = formatValue;
												}
												else if (gds.SettingsValueFormat.IndexOf("AGENTS_TO_VIEW_RIGHTS") != -1)
												{
                                                    /* if it is Agent Site */
                                                    if(SiteExtensions.Key(Setting.SiteSettings(site.Id), "IsAgentSite") == "1")
                                                    {
                                                        us.SettingsValue = gds.SettingsValueFormat.Replace("Office", "").Replace("AGENTS_TO_VIEW_RIGHTS", $"{ mem.Id }");
                                                    }
                                                    else
                                                    {
                                                        // For an office site the token becomes the id list
                                                        // from DefaultOffices. For example "(Id@In@12,34)"
                                                        // loses its parentheses and splits on '@' into Id,
                                                        // In and 12,34, giving "12,34". Any other shape
                                                        // leaves SettingsValue unchanged.
                                                        var value = SiteExtensions.Key(siteSettings, "DefaultOffices");
                                                        value = value.Replace("(", "").Replace(")", "");
                                                        var split = value.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                                                        if (split.Length == 3)
                                                        {
                                                            us.SettingsValue = gds.SettingsValueFormat.Replace("AGENTS_TO_VIEW_RIGHTS", split[2]);
                                                        }
                                                    }
 												}
												else if (gds.SettingsValueFormat.IndexOf("CURRENT_SITE_ID") != -1)
												{
													// The token becomes the numeric id of the site being
													// generated.
													us.SettingsValue = gds.SettingsValueFormat.Replace("CURRENT_SITE_ID", $"{ site.Id }");
												}
                                                else
                                                {
                                                    us.SettingsValue = gds.SettingsValueFormat;
                                                }
                                                // Settings that end up with an empty value are not
                                                // attached to the UserSite.
                                                if (!string.IsNullOrEmpty(us.SettingsValue))
                                                    userSite.UserSettings.Add(us);
                                            }
                                            // One submit stores the new or updated UserGroup and
                                            // the settings added in the loop.
                                            DataCore.Factory<DataCMSDataContext>.SubmitChanges();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }                        
                    }
                }
            }

            // Both settings may be new and unsaved, in which case their Value can be null, which
            // the checks below allow for.
            Setting setting = Setting.GetSettingOrNewBySiteIdAndKey(site.Id, "DefaultOffices");
            Setting isAgentSiteSetting = Setting.GetSettingOrNewBySiteIdAndKey(site.Id, "IsAgentSite");

            bool isMembers = false;

            // The select-all checkbox is searched for anywhere on the page. If it is missing or
            // unchecked, isMembers stays false.
            CheckBox chkSelectAllMembers = (CheckBox)Helper.FindControlRecursive(this.Page, "chkSelectAllMembers");
            if (chkSelectAllMembers != null)
            {
                if (chkSelectAllMembers.Checked)                
                    isMembers = true;
                
            }

            // Office websites are added only for a site that is not an agent site, whose
            // DefaultOffices is set and is not "(Id@In@0)", and when select-all is checked.
            if (isAgentSiteSetting.Value == null || ! isAgentSiteSetting.Value.Equals("1")) 
            {
                if (!string.IsNullOrEmpty(setting.Value) && setting.Value != "(Id@In@0)")
                {
                    if (isMembers)
                    {
                        foreach (RepeaterItem rpitemOff in rptOffices.Items)
                        {
                            if (rpitemOff.ItemType == ListItemType.Header)
                            {
                                CheckBox chkOfficeId = (CheckBox)Helper.FindControlRecursive(rpitemOff, "chkOfficeId");
                            }
                            // Each checked office row carries its office id in the checkbox text.
                            // Non-numeric text throws in int.Parse.
                            if (rpitemOff.ItemType == ListItemType.AlternatingItem || rpitemOff.ItemType == ListItemType.Item)
                            {
                                CheckBox chkOfficeId = (CheckBox)Helper.FindControlRecursive(rpitemOff, "chkOfficeId");
                                if (chkOfficeId.Checked)
                                {
                                    if (!string.IsNullOrEmpty(chkOfficeId.Text))
                                    {
                                        var officeId = int.Parse(chkOfficeId.Text);
                                        // The existence check uses the office id in both id
                                        // positions with type "Office", so generating again does
                                        // not add a second entry.
                                        if (!Website.ExistsWebsiteEntry(site.Id, officeId, officeId, "Office"))
                                            Website.AddOfficeWebsite(site.Id, officeId);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            // Agent websites are added for an agent site, or for any site when select-all is not
            // checked. For an office site with select-all checked, only office entries are added.
            if ((isAgentSiteSetting.Value != null && isAgentSiteSetting.Value.Equals("1")) || !isMembers)
            {
                foreach (RepeaterItem rpitemAg in rptAgents.Items)
                {
                    if (rpitemAg.ItemType == ListItemType.AlternatingItem || rpitemAg.ItemType == ListItemType.Item)
                    {
                        CheckBox chkCreateUser = (CheckBox)Helper.FindControlRecursive(rpitemAg, "chkCreateUser");
                        HiddenField hidMemberId = (HiddenField)Helper.FindControlRecursive(rpitemAg, "hidMemberId");
                        if (chkCreateUser.Checked)
                        {
                            // Rows whose member id is missing, non-numeric or 0 are skipped
                            // without an error.
                            if (int.TryParse(hidMemberId.Value, out var memId))
                            {
                                if (memId != 0)
                                {
                                    if (!Website.ExistsWebsiteEntry(site.Id, null, memId, "Agent"))
                                        Website.AddAgentWebsite(site.Id, memId);
                                }
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// For every generator template, ensures an unowned Template exists for this theme and that
        /// it has one placeholder per generator placeholder. Any error sets GeneratorErrorOccured,
        /// records the message under "Create Templates" and is rethrown.
        /// </summary>
        protected void CreateTemplates(string themeName)
        {
            try
            {
                List<Generator_Template> templates = Generator_Template.List();

                foreach (Generator_Template gt in templates)
                {
                    // The theme's template that no site owns yet (the next site's); SingleOrDefault throws if two
                    // such templates share the resolved base path.
                    Template template = Template.AllTemplate().SingleOrDefault(t => t.SiteId == null && t.BasePath.Equals(gt.BasePath.Replace("[Theme Name]", themeName))) ?? null;

                    if (template == null)
                    {
                        // BasePath resolves the "[Theme Name]" token while Name resolves
                        // "[SiteName]", and both take themeName. For example "Themes/[Theme
                        // Name]/Home" with theme "Blue" becomes "Themes/Blue/Home".
                        template = new Template()
                        {
                            BasePath = gt.BasePath.Replace("[Theme Name]", themeName),
                            Name = gt.Name.Replace("[SiteName]", themeName),
                            InsertTimeStamp = DateTime.Now,
                            UpdateTimeStamp = DateTime.Now
                        };
                        // The template is saved before the placeholder loop because the
                        // placeholders are looked up by template.Id.
                        Template.Save(template);
                    }

                    foreach (Generator_PlaceHolder gPh in gt.PlaceHolders)
                    {
                        // Placeholders are matched on ContentPlaceHolderId, so an existing one is
                        // saved again rather than duplicated.
                        PlaceHolder placeHolder = PlaceHolder.GetPlaceHoldersNoCache(template.Id).Where(plh => plh.ContentPlaceHolderId.Equals(gPh.Name)).FirstOrDefault() ?? new PlaceHolder();
                        placeHolder.Template = template;
                        placeHolder.ContentPlaceHolderId = gPh.Name;
                        PlaceHolder.Save(placeHolder);
                    }
                }
            }
            catch (Exception ex)
            {
                GeneratorErrorOccured = true;
                GeneratorErrorMessage.Add("Create Templates", ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Creates one alias per generator alias pattern. An alias is skipped when this site
        /// already has the resolved URL, so the method can be run again.
        /// </summary>
        protected void AddSiteAliases(Site newSite, string domainName)
        {
            var aliases = Generator_SiteAlias.List();
            foreach (var alias in aliases)
            {
                // "[SiteName]" takes the application name, not the site name. For example
                // "[SiteName].[DomainName]" with application "demo" and domain "test" becomes
                // "demo.test".
                var keyValue = alias.Url.Replace("[SiteName]", GeneratorApplicationName).Replace("[DomainName]", domainName);
                var siteAlias = SiteAlias.GetSiteAliasBySiteIdAndUrl(newSite.Id, keyValue);
                if (siteAlias == null)
                {
                    siteAlias = new SiteAlias()
                    {
                        Url = keyValue,
                        SiteId = newSite.Id,
                        InsertTimeStamp = DateTime.Now,
                        UpdateTimeStamp = DateTime.Now
                    };
                    SiteAlias.Save(siteAlias);
                }
            }
        }

        /// <summary>
        /// Creates the site's home page only when the site has none yet. The home page uses the
        /// first template in TemplateList whose name ends in "Home", ignoring case, then fills it
        /// with the standard home sections.
        /// </summary>
        protected void AddHomePage(Site newSite, string description)
        {
            var homePageTemplate = TemplateList.Where(t => t.Name.EndsWith("Home", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

            var currentHomePage = ralmeVio.CMS.Data.Entities.Page.GetPageByTypeNoCache(newSite.Id, PageType.Home) ?? new Page();

            // An existing home page ends the method, so its sections are not added a second time.
            if (currentHomePage.Id != 0) return;

            currentHomePage.PageType = PageType.Home;
            currentHomePage.InsertTimeStamp = DateTime.Now;
            currentHomePage.UpdateTimeStamp = DateTime.Now;
            currentHomePage.Title = description;
            currentHomePage.PageAlias = "home";
            currentHomePage.SiteId = newSite.Id;
            currentHomePage.TemplateId = homePageTemplate.Id;
            currentHomePage.ContentPageType = ContentPageType.Home;
            // The page is saved before it is assigned as the site's DefaultPage and the site is
            // saved, so the site refers to a stored page.
            ralmeVio.CMS.Data.Entities.Page.SavePageForGenerator(currentHomePage);
            newSite.DefaultPage = currentHomePage;
            ralmeVio.CMS.Data.Entities.Site.SaveSiteForGenerator(newSite);
            // Sections must exist as a collection before the helpers below add to it. The calls
            // run in the order the sections are added.
            if (currentHomePage.Sections == null) currentHomePage.Sections = new EntitySet<Section>();
            AddBannerAdvertise(currentHomePage, 1, "BannerAdvertise");
            AddQSMin25(currentHomePage, "QuickSearch");
            AddStaticHTML_Empty(currentHomePage, 1, "WelcomeText", "Welcome", true, "");
            AddHomeFeaturedListings(currentHomePage, GeneratorAreas, 1, "OurListings");
            AddHomeSoldListings(currentHomePage, "", 1, "SoldListings");
            AddHomeUnderContracts(currentHomePage, "", 1, "UnderContract");
            AddHomeNewestListings(currentHomePage, GeneratorAreas, 1, "NewListings");
        }

        /// <summary>
        /// Calls one recreate helper per standard page for the site, in a fixed order. Featured and
        /// newest listings also receive GeneratorAreas.
        /// </summary>
        protected void AddRequiredPages(int siteId)
        {
            RecreateAboutPage(siteId);
            RecreateEmailTemplate(siteId);
            RecreateAssociates(siteId);
            RecreateAgentPage(siteId);
            RecreatePrintProperty(siteId);
            RecreateMyAccountHomePage(siteId);
            RecreateMyAccountDreamHome(siteId);
            RecreateMyAccountEdit(siteId);
            RecreateMyAccountNotifications(siteId);
            RecreateMyAccountSavedListings(siteId);
            RecreateMyAccountSavedListingsDetails(siteId);
            RecreateMyAccountSavedSearches(siteId);
            RecreateMyAccountRegister(siteId);
            RecreateMyAccountSignup(siteId);
            RecreateMyAccountCriteriaEdit(siteId);
            RecreateContactUs(siteId);
            RecreateAgentPicks(siteId);
            RecreateUnsubscribe(siteId);
            RecreateListings(siteId);
            RecreateFeaturedListings(siteId, GeneratorAreas);
            RecreateNewestListings(siteId, GeneratorAreas);
            RecreateUnderContractListings(siteId);
            RecreateSoldListings(siteId);
            RecreateRentalListings(siteId);
            RecreateOpenHouseListings(siteId);
            RecreateDMCAPage(siteId);
        }

        /// <summary>
        /// Creates a with-form page for every checked row, using the generator page id kept in the
        /// row's hidden field. A non-numeric id throws.
        /// </summary>
        protected void AddHTMLPagesWithForms(Site newSite, Repeater rptHtmlWithForms)
        {
            foreach (RepeaterItem rptItem in rptHtmlWithForms.Items)
            {
                CheckBox rdSelectPage = (CheckBox)Helper.FindControlRecursive(rptItem, "chkUseHtmlWithFormPage");
                if (rdSelectPage.Checked)
                {
                    HiddenField hidGeneratorPageId = (HiddenField)Helper.FindControlRecursive(rptItem, "hidGeneratorPageID");
                    CreatePage(PageCategory.HTMLWithForm, int.Parse(hidGeneratorPageId.Value), newSite);
                }
            }
        }

        /// <summary>
        /// Same as the with-form method, but it reads the chkUseHtmlPage checkbox and creates
        /// HTMLWithoutForm pages.
        /// </summary>
        protected void AddHTMLPagesWithoutForms(Site newSite, Repeater rptHtmlWithoutForms)
        {
            foreach (RepeaterItem rptItem in rptHtmlWithoutForms.Items)
            {
                CheckBox rdSelectPage = (CheckBox)Helper.FindControlRecursive(rptItem, "chkUseHtmlPage");
                if (rdSelectPage.Checked)
                {
                    HiddenField hidGeneratorPageId = (HiddenField)Helper.FindControlRecursive(rptItem, "hidGeneratorPageID");
                    CreatePage(PageCategory.HTMLWithoutForm, int.Parse(hidGeneratorPageId.Value), newSite);
                }
            }
        }

        /// <summary>
        /// Replaces each bracketed token with the matching Generator* value. "[SendEmailTo]" cannot
        /// match inside "[SendEmailToOnline]" because of its closing bracket, so the order of the
        /// two calls does not change the result. A null value removes its token, which is how
        /// string.Replace treats a null replacement.
        /// </summary>
        protected string FixValuesInString(string settingValue)
        {
            settingValue = settingValue.Replace("[SiteName]", GeneratorSiteName);
            settingValue = settingValue.Replace("[Theme Name]", GeneratorThemeName);
            settingValue = settingValue.Replace("[GlobalEmailCC]", GeneratorGlobalEmailCC);
            settingValue = settingValue.Replace("[SendEmailTo]", GeneratorSendEmailTo);
            settingValue = settingValue.Replace("[SendEmailToOnline]", GeneratorSendEmailToOnline);
            settingValue = settingValue.Replace("[VisistatLogin]", GeneratorVisistatLogin);
            settingValue = settingValue.Replace("[OfficeId]", GeneratorOfficeId);
            settingValue = settingValue.Replace("[MlsId]", GeneratorMlsId);
            return settingValue;
        }

        /// <summary>
        /// For each settings row whose key matches a generator setting with the current online
        /// mode, the value text box is overwritten with that setting's online value. Only the form
        /// changes here; nothing is saved.
        /// </summary>
        protected void UpdateSettings(Repeater rptSettings)
        {
            foreach (RepeaterItem rptItem in rptSettings.Items)
            {
                TextBox txtSettingsKey;
                if ((txtSettingsKey = (rptItem.FindControl("txtSettingsKey") as TextBox)) != null)
                {
                    // The generator settings list is fetched again for every row, and the first
                    // match by key wins.
                    if (Generator_SiteSettings.List()
                        .Where(s => s.IsOnlineSetting == ImplementOnline && s.SettingsKey == txtSettingsKey.Text)
                        .FirstOrDefault() is Generator_SiteSettings gs)
                    {
                        TextBox tb;
                        tb = rptItem.FindControl("txtSettingsValue") as TextBox;
                        tb.Text = gs.OnlineSettingsValue;
                    }
                }
            }
        }

        /// <summary>
        /// Saves every checked settings row to the site, updating the site's existing setting with
        /// the same key when the site already has an Id.
        /// </summary>
        protected void AddSiteSettings(Site site, Repeater rptSettings)
        {
            foreach (RepeaterItem rptItem in rptSettings.Items)
            {
                CheckBox rdSelectSetting = (CheckBox)Helper.FindControlRecursive(rptItem, "chkUseSetting");
                if (rdSelectSetting.Checked)
                {
                    CheckBox stringIsId = (CheckBox)Helper.FindControlRecursive(rptItem, "chkValueInSearchExpression");
                    TextBox txtSettingsKey = (TextBox)Helper.FindControlRecursive(rptItem, "txtSettingsKey");
                    TextBox txtSettingsValue = (TextBox)Helper.FindControlRecursive(rptItem, "txtSettingsValue");

                    Setting setting = new Setting();
                    if (site.Id != 0)
                        setting = Setting.SelSettingBySiteIdSettingsKey(site.Id, txtSettingsKey.Text) ?? new Setting();

                    // createNew is true when no stored setting was found, because a found one
                    // already has a Key. It decides which save mode is used at the end.
                    bool createNew = true;
                    if (string.IsNullOrEmpty(setting.Key))
                        createNew = true;
                    else
                        createNew = false;

                    if (site.Settings == null) site.Settings = new EntitySet<Setting>();
                    setting.Key = txtSettingsKey.Text;
                    // When the search-expression box is checked, the text is stored as a
                    // SearchExpression and the setting keeps only that expression's id. An
                    // existing setting value is treated as the id of the expression to update.
                    if (stringIsId.Checked)
                    {
                        if (!string.IsNullOrEmpty(txtSettingsValue.Text))
                        {
                            SearchExpression searchExpression = new SearchExpression();
                            if (!string.IsNullOrEmpty(setting.Value))
                                searchExpression = SearchExpression.GetSearchExpressionByIdNoCache(setting.Value);

                            searchExpression.Expression = FixValuesInString(txtSettingsValue.Text);
                            // A new expression is saved with true and an existing one without,
                            // which matches how createNew is passed to setting.Save below.
                            if (searchExpression.Id == 0)
                                searchExpression.Save(true);
                            else
                                searchExpression.Save();

                            setting.Value = searchExpression.Id.ToString();
                            if (setting.Site == null)
                                setting.Site = site;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(txtSettingsValue.Text))
                        {
                            setting.Value = FixValuesInString(txtSettingsValue.Text);
                            if (setting.Site == null)
                                setting.Site = site;
                        }
                    }
                    // A checked row with an empty value is still saved under its key, and an
                    // existing value is kept unchanged.
                    setting.Save(createNew);
                }
            }
        }

        #endregion

        /// <summary>
        /// Fills 18 bytes from the cryptographic random generator and encodes them as Base64.
        /// Because 18 is a multiple of 3, the result is always 24 characters with no '=' padding.
        /// It can contain '+' and '/'.
        /// </summary>
        private static string GenerateInitialPassword()
        {
            var bytes = new byte[18];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            return Convert.ToBase64String(bytes);
        }
    }
}
