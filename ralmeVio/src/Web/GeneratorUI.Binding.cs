/*
 * Fills the generator admin page's list controls (drop-downs, repeaters and a check-box list) from
 * CMS, template, office and member data. Each method sets a DataSource and the text and value
 * field names, then calls DataBind. Many then insert a placeholder item at index 0, so nothing
 * real is chosen by default. Where a value must be preselected, it is set after binding, because
 * only items already in the list can be selected. Most methods scope their data by CurrentSiteId
 * or CurrentSite. The member methods read the ticked office check boxes in rptOffices, so that
 * repeater must be bound first by BindOfficesFromDropDown or BindOfficesFromSearch.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Components;
using ralmeVio.DataCore;
using ralmeVio.Files;
using ralmeVio.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Helper = ralmeVio.Web.Helper;
using Page = ralmeVio.CMS.Data.Entities.Page;
using Member = ralmeVio.Data.Entities.Member;

namespace ralmeVio.Web
{
    public partial class GeneratorUI : WebsitesAdminBase
    {
        #region Fields

        /// <summary>
        /// Runs a new query on every access, with no caching, and returns generator templates
        /// sorted by Ordinal ascending.
        /// </summary>
        protected List<Generator_Template> GTemplateList { get { return Generator_Template.List("Ordinal", OrderDirection.Ascending); } }

        #endregion Fields

        #region Methods

        /// <summary>
        /// Keeps only module types whose integer Category equals the given enum value. A
        /// placeholder with an empty value goes first, so an empty SelectedValue means no form was
        /// chosen.
        /// </summary>
        protected void BindForms(DropDownList ddlForms, ModuleTypeCategory formCategory)
        {
            List<ModuleType> moduleTypes = ModuleType.AllModuleType().Where(m => m.Category == (int)formCategory).ToList();
            ddlForms.DataSource = moduleTypes;
            ddlForms.DataValueField = "Id";
            ddlForms.DataTextField = "Name";
            ddlForms.DataBind();
            ddlForms.Items.Insert(0, new ListItem("Alege forma...", ""));
        }

        protected void BindHomepagePlaceHolders(Repeater rptHomePlaceholders)
        {
            // Finds the home template by its exact literal name. The repeater then gets only the
            // generator placeholders whose Template equals that template.
            Generator_Template homeTemplate = Generator_Template.GetByTemplateName("[SiteName] Home");
            List<Generator_PlaceHolder> gph =
                Generator_PlaceHolder.AllGeneratorPlaceHolders().Where(m => m.Template.Equals(homeTemplate)).ToList();
            rptHomePlaceholders.DataSource = gph;
            rptHomePlaceholders.DataBind();
        }

        protected void BindHomepages(DropDownList ddlDefaultHomepage, string themeName)
        {
            // Offers only pages whose template BasePath ends with \Home.master. Pages with no
            // template are skipped before BasePath is read.
            ddlDefaultHomepage.DataSource =
                 CurrentSite.Pages.Where(p => p.Template != null && p.Template.BasePath.EndsWith(@"\Home.master")).ToList();
            ddlDefaultHomepage.DataTextField = "PageAlias";
            ddlDefaultHomepage.DataValueField = "Id";
            ddlDefaultHomepage.DataBind();
            // The site's DefaultPageId must be one of the Home.master pages bound above for this
            // selection to apply.
            ddlDefaultHomepage.SelectedValue = CurrentSite.DefaultPageId.ToString();
        }

        protected void BindListingTemplates(DropDownList ddlListingTemplate, string templateId)
        {
            ddlListingTemplate.Items.Clear();

            ddlListingTemplate.DataSource = ListTemplate.BindListingTemplate();

            ddlListingTemplate.DataTextField = "Name";
            ddlListingTemplate.DataValueField = "Id";
            ddlListingTemplate.DataBind();

            // The empty-valued "No Listing Template" item goes at index 0. Passing String.Empty as
            // templateId selects it in the loop below.
            ddlListingTemplate.Items.Insert(0, new ListItem("No Listing Template", String.Empty));

            // Selects the item whose value equals templateId. A templateId that matches no item
            // leaves the default selection in place.
            foreach (ListItem item in ddlListingTemplate.Items)
            {
                if (item.Value == templateId)
                    item.Selected = true;
            }
        }

        /// <summary>
        /// Collects the members of every office ticked in rptOffices. Each office's id is read from
        /// the check box's Text, and the combined list is sorted by the person's full name. For
        /// example, ticking offices 3 and 7 lists the members of both, merged and sorted. Update()
        /// refreshes only this UpdatePanel.
        /// </summary>
        protected void BindMembers(Repeater rptMemberSites, Repeater rptOffices, DropDownList ddlSite, UpdatePanel upMemberSites)
        {
            int siteId = 0;
            if (CurrentSiteId != 0)
                siteId = CurrentSiteId;
            else if (ddlSite.SelectedIndex > 0)
                siteId = int.Parse(ddlSite.SelectedValue);

            List<Member> members = new List<Member>();

            foreach (RepeaterItem item in rptOffices.Items)
            {
                // Only data rows are checked. Header, footer and separator items hold no office
                // check box.
                if (item.ItemType == ListItemType.AlternatingItem || item.ItemType == ListItemType.Item)
                {

                    CheckBox chkOfficeId;
                    // FindControlRecursive finds the check box even when it is nested inside other
                    // controls of the row. A missing or unticked box adds nothing.
                    if ((chkOfficeId = Helper.FindControlRecursive(item, "chkOfficeId") as CheckBox) != null && chkOfficeId.Checked)
                    {
                        List<Member> tempList =
                            ralmeVio.Data.Entities.Member.ListAsQueryable().Where(m => m.OfficeId.Equals(int.Parse(chkOfficeId.Text))).ToList();
                        members.AddRange(tempList);
                    }
                }
            }

            rptMemberSites.DataSource = members.OrderBy(m => m.Person.FullName).ToList();
            rptMemberSites.DataBind();
            upMemberSites.Update();
        }
        /// <summary>
        /// Binds two repeaters. rptExistentAgents shows members already linked to the site.
        /// rptAgents shows members of the ticked offices who are not yet on the site.
        /// </summary>
        protected void BindMembers(Repeater rptAgents, Repeater rptExistentAgents, Repeater rptOffices, DropDownList ddlSite)
        {
            // A nonzero CurrentSiteId wins. Otherwise the drop-down's value is used, but only when
            // something past the "0" placeholder at index 0 is selected.
            int siteId = 0;
            if (CurrentSiteId != 0)
                siteId = CurrentSiteId;
            else if (ddlSite.SelectedIndex > 0)
                siteId = int.Parse(ddlSite.SelectedValue);

            // The existing members are loaded and sorted before the office loop, because that loop
            // uses them to exclude members.
            List<Member> existingMembers = ralmeVio.Data.Entities.MemberSite.ListBySiteId(siteId).Select(ms => ms.Member).ToList();
            existingMembers = existingMembers.OrderBy(m => m.Person.FullName).ToList();
            rptExistentAgents.DataSource = existingMembers;
            rptExistentAgents.DataBind();

            List<Member> members = new List<Member>();

            foreach (RepeaterItem item in rptOffices.Items)
            {
                if (item.ItemType == ListItemType.AlternatingItem || item.ItemType == ListItemType.Item)
                {
                    CheckBox chkOfficeId;
                    if ((chkOfficeId = Helper.FindControlRecursive(item, "chkOfficeId") as CheckBox) != null && chkOfficeId.Checked)
                    {
                        List<Member> tempList = ralmeVio.Data.Entities.Member.ListAsQueryable().Where(m => m.OfficeId.Equals(int.Parse(chkOfficeId.Text))).ToList();
                        // With no site (siteId 0), nothing is excluded and every member of the
                        // ticked offices is offered.
                        if (siteId != 0)
                        {
                            // Removal relies on Member equality. For example, if office 3 has A, B
                            // and C and the site already has B, only A and C are added.
                            foreach (Member m in existingMembers)
                                if (tempList.Contains(m))
                                    tempList.Remove(m);
                        }
                        members.AddRange(tempList);
                    }
                }
            }
            members = members.OrderBy(m => m.Person.FullName).ToList();
            rptAgents.DataSource = members;
            rptAgents.DataBind();
        }

        protected void BindMemberSites(Repeater rptMemberSites, int siteId)
        {
            // Sorts the MemberSite links by the person's full name before projecting to Member, so
            // the repeater shows names in order.
            List<Member> members = ralmeVio.Data.Entities.MemberSite.ListBySiteId(siteId).OrderBy(b => b.Member.Person.FullName).Select(ms => ms.Member).ToList();
            rptMemberSites.DataSource = members;
            rptMemberSites.DataBind();
        }

        protected void BindModulesForCSS(DropDownList ddlModule)
        {
            ddlModule.Items.Clear();

            ddlModule.DataSource = ModuleType.BindModules();

            ddlModule.DataTextField = "Name";
            ddlModule.DataValueField = "Id";
            ddlModule.DataBind();

            // The empty-valued "No Module" item goes first. The loop below then preselects the
            // item whose value is "5", if there is one.
            ddlModule.Items.Insert(0, new ListItem("No Module", String.Empty));

            foreach (ListItem item in ddlModule.Items)
            {
                if (item.Value == "5")
                    item.Selected = true;
            }
        }

        protected void BindOffices(DropDownList ddlOffices)
        {
            // An empty filter string returns all offices, sorted by name. No placeholder is added,
            // so the first office starts selected.
            List<ralmeVio.Data.Entities.Office> offices = ralmeVio.Data.Entities.Office.GetOffices(string.Empty).OrderBy(o => o.OfficeName).ToList();
            ddlOffices.DataSource = offices;
            ddlOffices.DataTextField = "OfficeName";
            ddlOffices.DataValueField = "Id";
            ddlOffices.DataBind();
        }

        protected void BindOfficesFromDropDown(Repeater rptOffices, DropDownList ddlOffices, UpdatePanel upOffices)
        {
            // Loads the offices for the selected drop-down value. An empty or non-numeric
            // SelectedValue makes int.Parse throw a FormatException.
            rptOffices.DataSource = ralmeVio.Data.Entities.Office.GetOfficeForGenerator(int.Parse(ddlOffices.SelectedValue));
            rptOffices.DataBind();
            upOffices.Update();
        }

        protected void BindOfficesFromSearch(MultiTemplateRepeater rptOffices, TextBox txtSearch, UpdatePanel upOffices)
        {
            // Gets one page of offices matching the search text, using the repeater's own
            // CurrentPageIndex and PageSize. Changing the page index before calling this moves
            // through the results.
            var tempSource = ralmeVio.Data.Entities.Office.List(null, String.Empty, null, rptOffices.CurrentPageIndex, rptOffices.PageSize, txtSearch.Text, "0");
            rptOffices.DataSource = tempSource;
            rptOffices.DataBind();
            upOffices.Update();
        }

        protected void BindPageGroups(int siteId, Repeater rptPageGroups, bool newPageGroup)
        {
            // The groups come from CurrentSiteId and are sorted by Name.
            List<PageGroup> pageGroups = PageGroup.GetBySiteId(CurrentSiteId).OrderBy(b => b.Name).ToList();

            //Added new page group
            if (newPageGroup)
                pageGroups.Add( new PageGroup() { SiteId =  CurrentSiteId, DisplayedOnPages = true, Id = 0});

            // When newPageGroup is true, the blank group with Id 0 is added after sorting, so it
            // always renders as the last row.
            rptPageGroups.DataSource = pageGroups;
            rptPageGroups.DataBind();
        }

        protected void BindPages(int pageId, int siteId, DropDownList ddlPages)
        {
            // Titles are sorted, and the uncached query means pages created earlier in the same
            // request appear.
            ddlPages.DataSource = ralmeVio.CMS.Data.Entities.Page.GetPagesBySiteNoCache(siteId).OrderBy(b => b.Title);
            ddlPages.DataTextField = "Title";
            ddlPages.DataValueField = "Id";
            ddlPages.DataBind();
            ddlPages.Items.Insert(0, new ListItem("Select Page", ""));
            // SelectedValue must match a bound value; pageId 0 keeps the "" placeholder selected.
            if (pageId != 0)
                ddlPages.SelectedValue = pageId.ToString();
        }

        /// <summary>
        /// When the caller passes no dictionary, offers only the PageType names not yet used by any
        /// page of the site. For example, a site that already has Home and Search pages gets every
        /// other name. When siteId is 0 or less, all names are offered. Key and value are both the
        /// enum name.
        /// </summary>
        protected void BindPageTypes(int siteId, DropDownList ddlAdditionalPageType, Dictionary<string, string> pageTypes)
        {
            if (pageTypes == null)
            {
                // build dictionary from all enum values
                string[] enums = Enum.GetNames(typeof(PageType));
                // get site pages types
                List<string> sitesPageTypes = new List<string>();
                if (siteId > 0)
                {
                    List<Page> pages = ralmeVio.CMS.Data.Entities.Page.GetPagesBySiteNoCache(siteId);
                    foreach (Page page in pages)
                    {
                        sitesPageTypes.Add(page.PageType.ToString());
                    }
                }
                // fill enums filtered from site page types
                Dictionary<string, string> filteredEnums = new Dictionary<string, string>();
                foreach (string enumType in enums)
                {
                    // List<string>.Find returns null when nothing matches, so null here means the
                    // type is unused.
                    if (sitesPageTypes.Find(t => t == enumType) == null)
                        filteredEnums.Add(enumType, enumType);
                }
                pageTypes = filteredEnums;
            }
            ddlAdditionalPageType.DataSource = pageTypes;
            ddlAdditionalPageType.DataValueField = "Value";
            ddlAdditionalPageType.DataTextField = "Key";
            ddlAdditionalPageType.DataBind();
            ddlAdditionalPageType.Items.Insert(0, new ListItem("Alege tipul paginii...", ""));
        }

        protected void BindResultsPageTemplate(DropDownList ddlResultsPageTemplate, List<Template> CurrentSiteTemplates)
        {
            ddlResultsPageTemplate.DataSource = CurrentSiteTemplates;
            ddlResultsPageTemplate.DataTextField = "Name";
            ddlResultsPageTemplate.DataValueField = "Id";
            ddlResultsPageTemplate.DataBind();
            // When the site already has a Search page, its template is preselected. If that page
            // has no template, nothing is preselected.
            Page p = ralmeVio.CMS.Data.Entities.Page.GetPageByTypeNoCache(CurrentSiteId, PageType.Search);
            if (p != null)
            {
                Template t = p.Template;
                if (t != null)
                    ddlResultsPageTemplate.SelectedValue = t.Id.ToString();
            }
            else
            {
                // With no Search page, the first template whose path ends with
                // secondaryrightmenu.master is preselected. The comparison ignores case.
                Template t = CurrentSiteTemplates.Where(b => b.BasePath.ToLower().EndsWith("secondaryrightmenu.master")).FirstOrDefault();
                if(t != null)
                    ddlResultsPageTemplate.SelectedValue = t.Id.ToString();
            }
        }

        /// <summary>
        /// Offers the PageType names not used by any page of the current site. The placeholder item
        /// goes first.
        /// </summary>
        protected void BindResultsPageTypes(DropDownList ddlResultsPageType)
        {
            // bulid dictionary from all enum values
            string[] enums = Enum.GetNames(typeof(PageType));
            // get site pages types
            List<string> sitesPageTypes = new List<string>();
            // Distinct removes repeated types because many pages can share one type. With no
            // current site, every name stays available.
            if (CurrentSiteId > 0)
                sitesPageTypes = ralmeVio.CMS.Data.Entities.Page.GetPagesBySiteNoCache(CurrentSiteId).Select(b => b.PageType.ToString()).Distinct().ToList();

            // fill enums filtered from site page types
            Dictionary<string, string> filteredEnums = new Dictionary<string,string>();

            foreach (string enumType in enums)
            {
                if (sitesPageTypes.Find(t => t == enumType) == null)
                    filteredEnums.Add(enumType, enumType);
            }

            // select page type
            string selectedPageType = "";
            if(filteredEnums.Select(i => i.Value == CurrentPage.PageType.ToString()) == null)
            { 
                selectedPageType = CurrentPage.PageType.ToString();
            }

            ddlResultsPageType.DataSource = filteredEnums;
            ddlResultsPageType.DataValueField = "Value";
            ddlResultsPageType.DataTextField = "Value";
            ddlResultsPageType.DataBind();
            ddlResultsPageType.Items.Insert(0, new ListItem("Alege tipul paginii...", ""));

            // Picks the first item whose text starts with "Other" but is not exactly "Other".
            // Items are visited in list order, and the IsNullOrEmpty check stops later matches
            // from overwriting the first.
            foreach (ListItem li in ddlResultsPageType.Items)
            {
                if (li.Text.StartsWith("Other") && li.Text != "Other" && string.IsNullOrEmpty(selectedPageType))
                    selectedPageType = li.Value;
            }

            // When no such item exists, index 0 keeps the placeholder selected.
            if (string.IsNullOrEmpty(selectedPageType))
                ddlResultsPageType.SelectedIndex = 0;
            else
                ddlResultsPageType.SelectedValue = selectedPageType;
        }

        /// <summary>
        /// Lists the current site's pages that have a template and are not the NotFound page.
        /// System page types are then removed.
        /// </summary>
        protected void BindSitePages(Repeater rptPages)
        {
            List<Page> pages = ralmeVio.CMS.Data.Entities.Page.GetPagesBySiteNoCache(CurrentSiteId).Where(p => p.Template != null && p.PageType != PageType.NotFound).ToList();

            // Filter for system pages
            pages.RemoveAll(b =>
                !(b.PageType != PageType.Blank
                && b.PageType != PageType.Log
                && (int)b.PageType != 152
                && b.PageType != PageType.ContactUsOptions
                && (int)b.PageType != 157
                && b.PageType != PageType.LogOff
                && (int)b.PageType != 153
                && b.PageType != PageType.Register
                && (int)b.PageType != 156
                && b.PageType != PageType.Membership
                && (int)b.PageType != 155
                && b.PageType != PageType.ForgotPassword
                && (int)b.PageType != 154
                && b.PageType != PageType.LogAuxiliary
                && (int)b.PageType != 158
                && b.PageType != PageType.Administration
                && (int)b.PageType != 159
                && (int)b.PageType != 178
                && b.PageType != PageType.Calendar
                && b.PageType != PageType.Contacts
                && (int)b.PageType != 151
                && (int)b.PageType != 179
                && (int)b.PageType != 188
                && b.PageType != PageType.Errors
                && (int)b.PageType != 189
                && (int)b.PageType != 137
                && (int)b.PageType != 163
                && (int)b.PageType != 150
                && (int)b.PageType != 160
                && (int)b.PageType != 182
                && (int)b.PageType != 183
                && b.PageType != PageType.Alerts
                && (int)b.PageType != 164
                && (int)b.PageType != 184
                && (int)b.PageType != 185
                && b.PageType != PageType.Result
                && b.PageType != PageType.Search
                && b.PageType != PageType.PropertyDetails
                && b.PageType != PageType.EmailPDF
                && b.PageType != PageType.Errors
                && (int)b.PageType != 189
                && (int)b.PageType != 5006
                && (int)b.PageType != 5003
                && (int)b.PageType != 5005
                && (int)b.PageType != 5001
                && (int)b.PageType != 5004
                && (int)b.PageType != 5012
                && (int)b.PageType != 5009
                && (int)b.PageType != 5000
                && (int)b.PageType != 5014
                && (int)b.PageType != 5007
                && (int)b.PageType != 5002
                && (int)b.PageType != 5011
                && (int)b.PageType != 5015
                && (int)b.PageType != 5013
                && (int)b.PageType != 5016
                && (int)b.PageType != 5010
                && (int)b.PageType != 5008)
                || b.PageAlias.IndexOf("home-old") != -1);

            rptPages.DataSource = pages;
            rptPages.DataBind();
        }

        protected void BindSites(DropDownList ddlSite, int siteId)
        {
            var sites = ralmeVio.CMS.Data.Entities.Site.BindSites();
            ddlSite.DataSource = sites;
            ddlSite.DataTextField = "Name";
            ddlSite.DataValueField = "Id";
            ddlSite.DataBind();
            // The placeholder's value is "0", the same value the member methods treat as no site.
            // A siteId of 0 leaves it selected.
            ddlSite.Items.Insert(0, new ListItem("Selecteaza un site...", "0"));
            if (siteId != 0)
                ddlSite.SelectedValue = siteId.ToString();
        }

        protected void BindStaticHTMLs(DropDownList ddlGenericHtmls)
        {
            List<Generator_DefaultHTMLContent> defaultHTMLs = Generator_DefaultHTMLContent.List();
            ddlGenericHtmls.DataSource = defaultHTMLs;
            ddlGenericHtmls.DataValueField = "Id";
            ddlGenericHtmls.DataTextField = "Name";
            ddlGenericHtmls.DataBind();
            // The placeholder goes first with an empty value, so that value means no default HTML
            // was chosen.
            ddlGenericHtmls.Items.Insert(0, new ListItem("Alege HTML...", ""));
        }

        protected void BindPageTemplate(DropDownList ddlAdditionalPageTemplate, Dictionary<string, int> templates)
        {
            // A caller-supplied dictionary is bound as given. Otherwise the templates are those of
            // the current site, or all templates when there is no current site. The dictionary is
            // keyed by Name, so two templates with the same name make ToDictionary throw an
            // ArgumentException.
            if (templates == null)
            {
                if (CurrentSiteId != 0)
                    templates = Template.GetSiteTemplates(CurrentSiteId).ToDictionary(t => t.Name, t => t.Id);
                else
                    templates = Template.GetTemplates().ToDictionary(t => t.Name, t => t.Id);
            }

            ddlAdditionalPageTemplate.DataSource = templates;
            ddlAdditionalPageTemplate.DataTextField = "Key";
            ddlAdditionalPageTemplate.DataValueField = "Value";
            ddlAdditionalPageTemplate.DataBind();

        }

        protected void BindTemplates(CheckBoxList chkTemplates)
        {
            // Every generator template starts ticked. Reading GTemplateList here runs a new query.
            chkTemplates.DataSource = GTemplateList;
            chkTemplates.DataTextField = "Name";
            chkTemplates.DataValueField = "Id";
            chkTemplates.DataBind();

            foreach (ListItem item in chkTemplates.Items)
            {
                item.Selected = true;
            }
        }

        protected void BindTemplateType(DropDownList ddlTemplateType, string templateType)
        {
            ddlTemplateType.Items.Clear();

            // No field names are set because the items are plain strings. Each enum name becomes
            // both the text and the value.
            ddlTemplateType.DataSource = Enum.GetNames(typeof(CMS.ListTemplateType));
            ddlTemplateType.DataBind();

            ddlTemplateType.Items.Insert(0, new ListItem(String.Empty, String.Empty));

            foreach (ListItem item in ddlTemplateType.Items)
            {
                // Selects the item whose value equals templateType. An empty templateType selects
                // the blank item at index 0.
                if (item.Value == templateType)
                    item.Selected = true;
            }
        }

        private void BindAvailableSettings(Repeater rptSettings)
        {
            // Settings are listed with the highest Weight first.
            rptSettings.DataSource = Generator_SiteSettings.List("Weight", OrderDirection.Descending);
            rptSettings.DataBind();
        }

        #endregion
    }
}
