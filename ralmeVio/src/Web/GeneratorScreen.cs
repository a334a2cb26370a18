using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;

namespace ralmeVio.Web
{
    /// <summary>
    /// The site generator's screen (web/administration/WebsitesAdmin/Generator.ascx), for a Websites user: creates a
    /// site from a theme with its home address, settings, pages, office and agents; and, for the site of the query
    /// string's CurrentSiteId, exports its definition to XML (as a scaffold: its names turned into placeholders),
    /// imports such a file as another site, recreates a standard page, adds or removes a county's towns and adds a page under
    /// an alias no page of the site has.
    /// </summary>
    public class GeneratorScreen : GeneratorUI
    {
        protected TextBox txtWebsiteName, txtHomeUrl, txtThemeName, txtWebmasterEmail, txtDescription, txtPageAlias, txtPageTitle;
        protected DropDownList ddlSite, ddlMlsIdVar, ddlOffices, ddlRecreatePage, ddlCounty, ddlAdditionalPageType, ddlAdditionalPageTemplate;
        protected Repeater rptSettings, rptHtmlWithoutForms, rptHtmlWithForms, rptOffices, rptAgents, rptExistentAgents, rptGeneratorPages;
        protected UpdatePanel upOffices;
        protected Literal litMessage;

        /// <summary>
        /// The rights groups an agent's new account can get (the ddlUserRights of each agent row).
        /// </summary>
        protected List<Group> UserRights
        {
            get { return Factory<DataCMSDataContext>.GetTable<Group>().ToList(); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The import posts a file, also when the screen is a section of the administration's page.
            if (Page.Form != null)
                Page.Form.Enctype = "multipart/form-data";
            if (IsPostBack)
                return;
            BindAllData(txtHomeUrl, ddlMlsIdVar, rptSettings, rptHtmlWithoutForms, rptHtmlWithForms);
            BindOffices(ddlOffices);
            BindOfficesFromDropDown(rptOffices, ddlOffices, upOffices);
            BindSites(ddlSite, CurrentSiteId);
            ddlCounty.DataSource = Aux.List<County>().Where(c => c.SiteId == null).ToList();
            ddlCounty.DataTextField = "Name";
            ddlCounty.DataValueField = "Id";
            ddlCounty.DataBind();
            if (CurrentSiteId == 0)
                return;
            // The new page's type and template are of the current site (each site has templates of its own).
            BindPageTypes(CurrentSiteId, ddlAdditionalPageType, null);
            BindPageTemplate(ddlAdditionalPageTemplate, null);
            BindSitePages(rptGeneratorPages);
        }

        protected void ddlSite_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The address asked for (the administration's page is served by the Main.aspx it is rewritten to).
            Response.Redirect(Request.RawUrl.Split('?')[0] + "?CurrentSiteId=" + ddlSite.SelectedValue);
        }

        protected void ddlOffices_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindOfficesFromDropDown(rptOffices, ddlOffices, upOffices);
            BindMembers(rptAgents, rptExistentAgents, rptOffices, ddlSite);
        }

        protected void chkOfficeId_CheckedChanged(object sender, EventArgs e)
        {
            BindMembers(rptAgents, rptExistentAgents, rptOffices, ddlSite);
        }

        /// <summary>
        /// Creates the site: the theme's templates (its own), its aliases (the home address's host for
        /// [DomainName]), the checked settings with their placeholders filled, the home, standard and checked HTML
        /// pages, the office's checked agents as its users and members, its designations, strings and
        /// administration pages.
        /// </summary>
        protected void btnCreate_Click(object sender, EventArgs e)
        {
            Uri home = HomeUrl();
            if (home == null)
                return;
            string theme = txtThemeName.Text.Trim();
            GeneratorSiteName = txtWebsiteName.Text.Trim();
            GeneratorApplicationName = GeneratorSiteName.Replace(" ", "");
            GeneratorThemeName = theme;
            GeneratorSendEmailTo = txtWebmasterEmail.Text.Trim();
            GeneratorMlsId = ddlMlsIdVar.SelectedValue;
            GeneratorOfficeId = string.Join(",", CheckedOffices());
            GeneratorDomainName = home.Authority;

            CreateTemplates(theme);
            TemplateList = CurrentThemeTemplates = ThemeTemplates(theme, null);
            var site = new Site
            {
                Name = GeneratorSiteName,
                HomeUrl = txtHomeUrl.Text.Trim().TrimEnd('/'),
                WebMasterEmail = GeneratorSendEmailTo,
                Description = txtDescription.Text,
                TemplateId = CurrentThemeTemplates.First(t => t.BasePath.EndsWith("/Home.master")).Id,
                IsEnabled = true,
                InsertTimeStamp = DateTime.Now,
                UpdateTimeStamp = DateTime.Now
            };
            CMS.Data.Entities.Site.SaveSiteForGenerator(site);
            foreach (var template in CurrentThemeTemplates)
            {
                template.Site = site;
                Template.Save(template);
            }
            AddSiteAliases(site, GeneratorDomainName);
            AddSiteSettings(site, rptSettings);
            SaveSiteSettingsRequired(site.Id);
            AddSiteMasterUsers(site.Id);
            AddHomePage(site, txtDescription.Text);
            AddRequiredPages(site.Id);
            AddHTMLPagesWithoutForms(site, rptHtmlWithoutForms);
            AddHTMLPagesWithForms(site, rptHtmlWithForms);
            AddSiteUsers(site, ddlOffices, rptAgents, rptOffices);
            ApplyDesignations(site.Id);
            ApplyStringResources(site.Id);
            AdminPageSite.Create_AdminSitePages_ForSiteId(site.Id);
            // Templates are entities, which ViewState cannot keep.
            TemplateList = null;
            BindSites(ddlSite, CurrentSiteId);
            litMessage.Text = string.Format("Site {0} ({1}) created at {2}", site.Name, site.Id, string.Join(", ", SiteAlias.List(site.Id).Select(a => a.Url)));
        }

        /// <summary>
        /// Sends the current site's definition as a scaffold XML file, {Site}_Scaffold.xml (the pages left checked in
        /// rptGeneratorPages).
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            TranslateCollectionToXML(ExportDefinition(), true, CurrentSite.Name.Replace(" ", ""));
        }

        /// <summary>
        /// Sends the current site's definition as it is, names and all, as {Site}_2.xml (the pages left checked).
        /// </summary>
        protected void btnExportSite_Click(object sender, EventArgs e)
        {
            TranslateCollectionToXML(CreateCollection(rptGeneratorPages, false, CurrentSite), false, CurrentSite.Name.Replace(" ", ""));
        }

        /// <summary>
        /// The current site's definition with its names, theme, e-mail, offices and aliases turned into placeholders.
        /// </summary>
        protected GeneratorData ExportDefinition()
        {
            return Prepare_Collection_For_Scaffold(CreateCollection(rptGeneratorPages, false, CurrentSite));
        }

        /// <summary>
        /// Imports the uploaded definition as the site named in txtWebsiteName.
        /// </summary>
        protected void btnImport_Click(object sender, EventArgs e)
        {
            string xml = LoadXMLasString();
            if (string.IsNullOrEmpty(xml))
                litMessage.Text = "Choose a definition file (XML) to import.";
            else if (HomeUrl() != null)
                ImportDefinition(xml);
        }

        /// <summary>
        /// The home address typed, or null once the screen has asked for one.
        /// </summary>
        Uri HomeUrl()
        {
            Uri home;
            if (Uri.TryCreate(txtHomeUrl.Text.Trim(), UriKind.Absolute, out home))
                return home;
            litMessage.Text = "Enter the site's home address (e.g. http://www.example.com).";
            return null;
        }

        /// <summary>
        /// Saves a definition as the site named in txtWebsiteName: its placeholders are filled with that name, the
        /// theme, the office and MLS chosen; the site also gets the generator's aliases for the home address given.
        /// </summary>
        protected void ImportDefinition(string xml)
        {
            int officeId;
            int.TryParse(ddlOffices.SelectedValue, out officeId);
            xml = UpdateXML_ToProperValues(xml, rptOffices, 0, officeId, CurrentSiteId, txtWebsiteName.Text.Trim(), txtThemeName.Text.Trim(), ddlMlsIdVar.SelectedValue, "", "");
            var data = (GeneratorData)new System.Xml.Serialization.XmlSerializer(typeof(GeneratorData)).Deserialize(new System.IO.StringReader(xml));
            SaveCollection(data);
            var site = CMS.Data.Entities.Site.GetQueryableSites().First(s => s.Name == data.Site.Name);
            GeneratorSiteName = site.Name;
            GeneratorApplicationName = site.Name.Replace(" ", "");
            AddSiteAliases(site, new Uri(txtHomeUrl.Text.Trim()).Authority);
            BindSites(ddlSite, CurrentSiteId);
            litMessage.Text = string.Format("Site {0} ({1}) imported at {2}", site.Name, site.Id, string.Join(", ", SiteAlias.List(site.Id).Select(a => a.Url)));
        }

        /// <summary>
        /// Recreates the standard page chosen in ddlRecreatePage on the current site, with the templates of the
        /// site's theme.
        /// </summary>
        protected void btnRecreate_Click(object sender, EventArgs e)
        {
            CurrentThemeTemplates = ThemeTemplates(Setting.SiteSettings(CurrentSiteId, "ApplicationTheme"), CurrentSiteId);
            switch (ddlRecreatePage.SelectedValue)
            {
                case "AboutPage":
                    RecreateAboutPage(CurrentSiteId);
                    break;
                case "ContactUs":
                    RecreateContactUs(CurrentSiteId);
                    break;
                case "EmailTemplate":
                    RecreateEmailTemplate(CurrentSiteId);
                    break;
                case "DMCAPage":
                    RecreateDMCAPage(CurrentSiteId);
                    break;
            }
            litMessage.Text = ddlRecreatePage.SelectedItem.Text + " recreated";
        }

        /// <summary>
        /// Gives the current site its own copy of the county chosen in ddlCounty, with its towns and their zips.
        /// </summary>
        protected void btnAddCounty_Click(object sender, EventArgs e)
        {
            AddCountyToSite(int.Parse(ddlCounty.SelectedValue), CurrentSiteId);
            litMessage.Text = ddlCounty.SelectedItem.Text + " added";
        }

        /// <summary>
        /// Takes the current site's own copy of the county chosen in ddlCounty away, with its towns and their zips.
        /// </summary>
        protected void btnRemoveCounty_Click(object sender, EventArgs e)
        {
            RemoveCountyFromSite(int.Parse(ddlCounty.SelectedValue), CurrentSiteId);
            litMessage.Text = ddlCounty.SelectedItem.Text + " removed";
        }

        /// <summary>
        /// Adds an HTML page of the chosen type and template to the current site, once its alias is free there.
        /// </summary>
        protected void btnAddPage_Click(object sender, EventArgs e)
        {
            string error;
            if (ddlAdditionalPageType.SelectedValue == "")
            {
                litMessage.Text = "Choose the page's type.";
                return;
            }
            if (!PageAliasIsOK(CurrentSiteId, txtPageAlias.Text, out error))
            {
                litMessage.Text = error;
                return;
            }
            CreatePage("HTML", ddlAdditionalPageType.SelectedValue, int.Parse(ddlAdditionalPageTemplate.SelectedValue), txtPageAlias.Text, txtPageTitle.Text, txtPageTitle.Text, true, txtPageTitle.Text, 0, "", "", "", null, null);
            litMessage.Text = txtPageAlias.Text + " added";
        }

        List<string> CheckedOffices()
        {
            return rptOffices.Items.Cast<RepeaterItem>()
                .Select(i => i.FindControl("chkOfficeId") as CheckBox)
                .Where(c => c != null && c.Checked).Select(c => c.Text).ToList();
        }

        /// <summary>
        /// The theme's templates of the site (null: those no site owns yet, which CreateTemplates makes).
        /// </summary>
        static List<Template> ThemeTemplates(string theme, int? siteId)
        {
            return Template.AllTemplate().Where(t => t.SiteId == siteId && t.BasePath != null && t.BasePath.Contains("/" + theme + "/")).ToList();
        }
    }
}
