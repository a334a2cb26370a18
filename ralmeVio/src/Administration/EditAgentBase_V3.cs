/*
 * Runs the server side of an admin page that creates or edits an agent record for the current
 * site. Page_Load loads the agent from AgentId and checks rights on every request; on the first
 * request it binds the lookup lists, fills the form and shows or hides panels by the logged user's
 * roles. lnkSave_Click first stores any uploaded photo, then copies form values onto the agent's
 * site-specific contact record and syncs phones and emails from hidden JSON fields. It then saves
 * the agent, its designations, and its CMS login with group rights. ViewState carries the uploaded
 * picture's ResourceId across postbacks, and reading cmsUser fills agentUserSite as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Web.Script.Serialization;

using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.CMS.Data;
using ralmeVio.Data.Entities;
using Title = ralmeVio.Data.Entities.Title;
using User = ralmeVio.CMS.Data.Entities.User;
using Group = ralmeVio.CMS.Data.Entities.Group;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.Web;
using darrenjohnstone.net.FileUpload;
using System.Globalization;
using System.IO;
using ralmeVio.DataCore;
using MediaSource = ralmeVio.Data.MediaSource;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using Newtonsoft.Json;

namespace ralmeVio.Administration
{
    /// <summary>
    /// Derived pages supply the markup. Every control below is looked up by ID on each access, so a
    /// typed property returns null when the markup lacks that control or it has another type. Only
    /// some callers guard against that.
    /// </summary>
    public abstract class EditAgentBase_V3 : AdministrationAgentsModule 
    {
        #region Control properties

        /// <summary>
        /// Gets the ddl offices.
        /// </summary>
        /// <value>The ddl offices.</value>
        private DropDownList ddlOffices
        {
            // FindControl runs on every read rather than being cached. Page_Load calls Select on
            // this one without a null check, so a derived page's markup needs ddlOffices.
            get { return FindControl("ddlOffices") as DropDownList; }
        }

        /// <summary>
        /// Gets the ddl rights.
        /// </summary>
        /// <value>The ddl rights.</value>
        private DropDownList ddlRights
        {
            // Holds group ids as values (see BindRights); SaveCMSUser reads its SelectedValue to
            // decide which group the agent's login belongs to.
            get { return FindControl("ddlRights") as DropDownList; }
        }

        /// <summary>
        /// Gets the LNK edit rights.
        /// </summary>
        /// <value>The LNK edit rights.</value>
        private HtmlAnchor lnkEditRights
        {
            get { return FindControl("lnkEditRights") as HtmlAnchor; }
        }

        /// <summary>
        /// Gets the ddl titles.
        /// </summary>
        /// <value>The ddl titles.</value>
        private DropDownList ddlTitles
        {
            // Filled by BindTitles with title names as values and a blank first item, which
            // lnkSave_Click maps to the fallback title.
            get { return FindControl("ddlTitles") as DropDownList; }
        }

        /// <summary>
        /// Gets the chk use external website.
        /// </summary>
        /// <value>The chk use external website.</value>
        private CheckBox chkUseExternalWebsite
        {
            get { return FindControl("chkUseExternalWebsite") as CheckBox; }
        }

        /// <summary>
        /// Gets the CHK languages list.
        /// </summary>
        /// <value>The CHK languages list.</value>
        private CheckBoxList chkLanguagesList
        {
            // Languages can come from this CheckBoxList or from the rptLanguages repeater. Each
            // method that touches languages handles both and skips whichever one the markup lacks.
            get { return FindControl("chkLanguagesList") as CheckBoxList; }
        }

        /// <summary>
        /// Gets the languages repeater.
        /// </summary>
        /// <value>The languages repeater.</value>
        private Repeater rptLanguages
        {
            get { return FindControl("rptLanguages") as Repeater; }
        }

        /// <summary>
        /// Gets the fu main.
        /// </summary>
        /// <value>The fu main.</value>
        private DJFileUpload fuMain
        {
            // The upload control whose stored files DJUploadController reports to UploadFile and
            // ProcessUploadFile.
            get { return FindControl("fuMain") as DJFileUpload; }
        }

        /// <summary>
        /// Gets the RPT contact emails.
        /// </summary>
        /// <value>The RPT contact emails.</value>
        private Repeater rptContactEmails { get { return FindControl("rptContactEmails") as Repeater; } }
        /// <summary>
        /// Gets the RPT contact phones.
        /// </summary>
        /// <value>The RPT contact phones.</value>
        private Repeater rptContactPhones { get { return FindControl("rptContactPhones") as Repeater; } }

        /// <summary>
        /// Gets the RPT designations.
        /// </summary>
        /// <value>The RPT designations.</value>
        private  Repeater rptDesignations { get { return FindControl("rptDesignations") as Repeater; } }

        /// <summary>
        /// Gets the LNK website.
        /// </summary>
        /// <value>The LNK website.</value>
        private HyperLink lnkWebsite { get { return FindControl("lnkWebsite") as HyperLink; } }

        /// <summary>
        /// Gets the tr designations header.
        /// </summary>
        /// <value>The tr designations header.</value>
        private HtmlTableRow trDesignationsHeader { get { return FindControl("trDesignationsHeader") as HtmlTableRow;}}
        
        /// <summary>
        /// Gets the tr designations.
        /// </summary>
        /// <value>The tr designations.</value>
        private HtmlTableRow trDesignations { get { return FindControl("trDesignations") as HtmlTableRow; } }

        /// <summary>
        /// Gets the LNK create account.
        /// </summary>
        /// <value>The LNK create account.</value>
        private LinkButton lnkCreateAccount { get { return FindControl("lnkCreateAccount") as LinkButton; } }

        /// <summary>
        /// Gets the ddl create account rights.
        /// </summary>
        /// <value>The ddl create account rights.</value>
        private DropDownList ddlCreateAccountRights { get { return FindControl("ddlCreateAccountRights") as DropDownList; } }

        #endregion

        #region Control events

        #region Page events

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set on every request, postbacks included, because it sits before the IsPostBack
            // test, so the upload control's extension check has its message whenever a file is
            // posted.
            fuMain.InvalidExtensionMessage = syriVoResourceManager.GetString("Admin_PageValidator", "Please select an image file(.jpg,.gif,.png,.jpeg)!");

            // Reloaded on every request, since the click handlers run after Page_Load and rely on
            // this instance. Code throughout treats an Id of 0 as an agent that has not been saved
            // yet.
            currentAgent = Member.GetByMemberId(AgentId);
            // The logged user's own member id. CheckRights evaluates the edit rule only when it is
            // not 0, and BindRights compares it with the edited agent through HasAdminRights.
            int memberId = ralmeVio.Data.Entities.MemberUser.GetMemberId(AdministrationModule.LoggedUser.Id);

            // Runs before any binding so that a denied request stops before the form is filled.
            CheckRights(memberId);

            // Lists and field values are set only on the first request. On postbacks the controls
            // keep what view state and the posted form hold, and rebinding here would discard the
            // user's edits.
            if (!Page.IsPostBack)
            {
                // Binding must come before the selection steps below, because ddlOffices.Select,
                // ddlTitles.SelectedValue, CheckLanguages and the rights preselect all look for
                // items these calls create.
                BindLanguages();
                BindRights(memberId);
                BindTitles();
                BindOffices();
                BindDesignations();

                ddlOffices.Select(currentAgent.OfficeId);

                #region Direct fields

                // With no Person the form stays blank apart from the placeholder picture set in
                // the else branch.
                if (currentAgent.Person != null)
                {
                    //Personal Information
                    if (currentAgent.Title != null) ddlTitles.SelectedValue = currentAgent.Title.TitleName;
                    "txtFirstName".SetValue(this, currentAgent.Person.FirstName);
                    "txtLastName".SetValue(this, currentAgent.Person.LastName);
                    "txtMiddleName".SetValue(this, currentAgent.Person.MiddleName);
                    "txtFacebook".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).Facebook);
                    "txtTwitter".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).Twitter);
                    "txtYouTube".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).YouTube);
                    "txtLinkedIn".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).LinkedIn);
                    "txtPinterest".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).Pinterest);
                    "txtGooglePlus".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).GooglePlus);
                    "txtZillow".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).Zillow);
                    "txtTrulia".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).Trulia);
                    "txtRealtor".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).Realtor);
                    "txtZillowScreenName".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).ZillowScreenName);
                    "txtYouTubePlaylistId".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).YouTubePlaylistId);
                    "txtInstagram".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).Instagram);
                    "txtYelp".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).Yelp);

                    "txtVideoBioTitle".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).VideoBioTitle);
                    "txtVideoBioUrl".SetValue(this, currentAgent.ContactablePersonForSite(SiteId).VideoBioUrl);

                    // The hidden JSON fields written here are the ones UpdateEmails and
                    // UpdatePhoneNumbers read back on save with Json.NET into the BO_*_JSON types.
                    // Property names therefore have to line up between
                    // BO_PersonEmail/BO_PersonPhone and those types.
                    var serializer = new JavaScriptSerializer();

                    if (currentAgent.ContactablePersonForSite(SiteId) != null) {
                        var emails = new List<BO_PersonEmail>();
                        var phones = new List<BO_PersonPhone>();

                        // Each stored email is converted to BO_PersonEmail for serialising; phones
                        // go the same way just below.
                        foreach (var email in currentAgent.ContactablePersonForSite(SiteId).PersonEmails) {
                            emails.Add(BO_PersonEmail.PersonEmailToBO(email));
                        }
                        // A field is written only when there is at least one entry. An agent with
                        // none leaves the field as the markup has it, and the save-side sync then
                        // has nothing to process for that list.
                        if (emails.Count > 0) {
                            "hidAgentEmailsJson".SetValue(this, serializer.Serialize(emails));
                        }

                        foreach (var phone in currentAgent.ContactablePersonForSite(SiteId).PersonPhones) {
                            phones.Add(BO_PersonPhone.PersonPhoneToBO(phone));
                        }
                        if (phones.Count > 0) {
                            "hidAgentPhonesJson".SetValue(this, serializer.Serialize(phones));
                        }
                    }

                    

                    // Link between this agent and the current site. It is null when none exists,
                    // so each use below checks it.
                    var ms = MemberSite.GetByMemberIdSiteId(currentAgent.Id, SiteId);

                    if (currentAgent.Title != null)
                    {
                        ddlTitles.SelectedValue = currentAgent.Title.TitleName;
                    }
                    // Without a stored website, the preview link points back at the current page's
                    // path and query rather than at an empty URL.
                    if (ms != null && !string.IsNullOrEmpty(ms.Website))
                    {
                        "txtWebsite".SetValue(this, ms.Website);
                        lnkWebsite.NavigateUrl = ms.Website;
                    }
                    else
                    {
                        lnkWebsite.NavigateUrl = Request.Url.PathAndQuery;
                    }

                    // The alias box is filled only when an alias is stored.
                    if (ms != null && !string.IsNullOrEmpty(ms.Alias))
                        "txtAgentAlias".SetValue(this, ms.Alias);


                    string showSoldTab = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("ActivateAgentSoldTab");
                    // ShowSoldTab is true only for the exact setting value On. The sold-tab
                    // controls appear only then, and only when the site link exists; otherwise
                    // they keep their markup visibility.
                    if (ShowSoldTab)
                    {
                        if (ms != null)
                        {
                            "checkboxShowSoldTab".SetValue(this, ms.ShowOnAgentSoldTab);
                            "checkboxShowSoldTab".Show(this);
                            "lblSoldTab".Show(this);
                        }
                    }

                    //HasAgentSubsite
                    if (HasAccess(PermissionLevel.HasAgentSubsiteRights)) {
                        // Users with HasAgentSubsiteRights see and can change the subsite flag.
                        // For everyone else, lnkSave_Click keeps the stored flag.
                        if (ms != null) {
                            "checkboxHasAgentSubsite".SetValue(this, ms.HasAgentSubsite);
                            "checkboxHasAgentSubsite".Show(this);
                            "lblHasAgentSubsite".Show(this);
                        }

                        // The slide-type picker appears only while the subsite is on. The enum is
                        // written as its int value and read back as AgentSubsiteSlideType on save.
                        if (ms != null && ms.HasAgentSubsite == true) {
                            "ddlAgentSubsiteSlideType".SetValue(this, (int)ms.AgentSubsiteSlideMyListings);
                            "ddlAgentSubsiteSlideType".Show(this);
                            "lblAgentSubsiteSlideType".Show(this);
                        }
                    }

                    if (ms != null) "chkUseExternalWebsite".SetValue(this, ms.UseExternalWebsite);

                    // Ticks each language from the agent's comma-separated list; see
                    // CheckLanguages for the matching rule.
                    CheckLanguages(currentAgent.Person.Languages);

                    //	Agent's image
                    try
                    {
                        // Any failure while building the picture, including a bad id in the URL
                        // below, is logged and ends with the white placeholder.
                        if (currentAgent.ContactablePersonForSite(SiteId).Media != null)
                        {
                            // Only pictures with MediaSource.Internal offer the delete link;
                            // pictures from other sources can only be replaced through an upload.
                            if (currentAgent.ContactablePersonForSite(SiteId).Media.MediaSource == MediaSource.Internal)
                                "lnkDeletePhoto".Show(this);
                            else
                                "lnkDeletePhoto".Hide(this);

                            "lnkUpload".SetValue(this, syriVoResourceManager.GetString("Administration_Agents", "Change_Image"));

                            "imgAgentPicture".SetValue(this, AgentPicture(currentAgent.ContactablePersonForSite(SiteId).Media.MediaUrl));
                            // A URL containing .ashx?FileId= marks an uploaded picture, and its id
                            // is the text after FileId= (7 characters) up to the end. For
                            // ...GetImageJpeg.ashx?FileId=42 the start index lands on the 4, so
                            // ResourceId becomes 42 and is kept in view state for delete, cancel
                            // and save. Extra text after the number makes int.Parse throw, which
                            // the catch turns into the placeholder.
                            if ("imgAgentPicture".GetValue<string>(this).IndexOf(".ashx?FileId=") != -1) //	If the agent has custom image
                            {
                                ResourceId =
                                    int.Parse(
                                        "imgAgentPicture".GetValue<string>(this).Substring("imgAgentPicture".GetValue<string>(this).IndexOf("FileId=") + 7,
                                    "imgAgentPicture".GetValue<string>(this).Length - ("imgAgentPicture".GetValue<string>(this).IndexOf("FileId=") + 7)));
                            }
                        }
                        else
                        {
                            "lnkDeletePhoto".Hide(this);

                            "lnkUpload".SetValue(this, syriVoResourceManager.GetString("Administration_Agents", "Upload_Image"));
                            "imgAgentPicture".SetValue(this, "../images/white.jpg");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged rather than rethrown, so a broken picture record does not stop
                        // the rest of the form from loading.
                        ObjectDumper.Error(ex);
                        "imgAgentPicture".SetValue(this, "../images/white.jpg");
                    }

                    //	Bio
                    var bio = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Regular);
                    // Each biography type is filled separately, and only when a record with a
                    // Remark exists, so a missing bio leaves its box empty.
                    if (bio != null && bio.Remark != null)
                        "txtBio".SetValue(this, bio.Remark.Value);

                    //  Enhanced Bio
                    var enhancedbio = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Enhanced);
                    if (enhancedbio != null && enhancedbio.Remark != null)
                        "txtEnhancedBio".SetValue(this, enhancedbio.Remark.Value);

                    //  Testimonials
                    var testimonialsbio = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Testimonials);
                    if (testimonialsbio != null && testimonialsbio.Remark != null)
                        "txtTestimonialsBio".SetValue(this, testimonialsbio.Remark.Value);

                    //	Contact Information
                    "txtAgentId".SetValue(this, currentAgent.MLSKey);
                    "txtLicenseExpire".SetValue(this, currentAgent.LicenseExpirationDateTime);

                    // Looked up through the agent's MemberSites collection rather than the ms
                    // query above; both select the row for SiteId.
                    var memberSite = currentAgent.MemberSites.Where(site => site.SiteId == SiteId).FirstOrDefault();
                    if (memberSite != null)
                    {
                        ((CheckBox)FindControl("chkShowOnline")).Checked = memberSite.ShowOnAgentDirectory;

                        // This checkbox is optional in the markup, hence the null check, while
                        // chkShowOnline is cast directly and must exist.
                        var chkShowLanguagesOnline = ((CheckBox)FindControl("chkShowLanguagesOnline"));
                        if (chkShowLanguagesOnline != null)
                            chkShowLanguagesOnline.Checked = memberSite.ShowLanguages == true;
                    }
                    //modificare pagina de agent: account code
                    if ((cmsUser != null && cmsUser.Id == AdministrationModule.LoggedUser.UserId) || AdministrationModule.LoggedUser.IsInRole(PermissionLevel.ManagementRights)
                        || AdministrationModule.LoggedUser.IsInRole(PermissionLevel.SiteAgentRights))
                    {
                        // Enhanced bio and testimonials are shown together only when a manager
                        // edits an agent that has a subsite. Otherwise the enhanced bio is hidden
                        // and testimonials follow the UseAgentTestimonials site setting.
                        if (ms != null && ms.HasAgentSubsite == true && AdministrationModule.LoggedUser.IsInRole(PermissionLevel.ManagementRights))
                        {
                            "pnlEnhancedBio".Show(this);
                            "pnlTestimonials".Show(this);
                        }
                        else
                        {
                            "pnlEnhancedBio".Hide(this);
                            if (UseAgentTestimonials)
                                "pnlTestimonials".Show(this);
                            else
                                "pnlTestimonials".Hide(this);
                        }
                        "pnlBio".Show(this);
                    }
                    else
                    {
                        "pnlEnhancedBio".Hide(this);
                        "pnlTestimonials".Hide(this);
                        "pnlBio".Hide(this);
                    }

                    //	Account
                    if (cmsUser != null && (cmsUser.Id == AdministrationModule.LoggedUser.UserId || AdministrationModule.LoggedUser.IsInRole(PermissionLevel.ManagementRights) || AdministrationModule.LoggedUser.IsInRole(PermissionLevel.SiteAgentRights)))
                    {
                        "pnlAccountInfo".Show(this);
                        "pnlRights".Show(this);
                        "pnlCreateAccountButton".Hide(this);
                        
                        "txtUserFirstName".SetValue(this, cmsUser.FirstName);
                        "txtUserLastName".SetValue(this, cmsUser.LastName);
                        "txtUserEmail".SetValue(this, cmsUser.Email);
                        "txtUsername".SetValue(this, cmsUser.UserName, AdministrationModule.LoggedUser.IsInRole(PermissionLevel.ManagementRights));
                        "txtPassword".SetValue(this, cmsUser.Password);

                        // Preselects the first group, in list order, that the agent's login
                        // already belongs to. agentUserSite was filled by the cmsUser read in the
                        // condition just above, which is why it can be used here without a lookup
                        // of its own.
                        foreach (ListItem ri in ddlRights.Items)
                        {
                            int groupId = 0;
                            // A non-numeric item value leaves groupId at 0.
                            int.TryParse(ri.Value,out groupId);
                            Group group = Factory<DataCMSDataContext>.GetEntity<Group,int>(groupId);
                            if (agentUserSite != null) {
                                UserGroup userGroup = UserGroup.GetByUserIdGroupId(agentUserSite.Id, group.Id);
                                if (userGroup != null)
                                {
                                    ri.Selected = true;
                                    // Stopping at the first hit matches the single selection a
                                    // DropDownList allows.
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        "pnlAccountInfo".Hide(this);
                        "pnlRights".Hide(this);
                        "pnlCreateAccountButton".Show(this);
                    }

                    // An agent-manager can create a login for a saved agent that has none.
                    if (cmsUser == null && AdministrationModule.LoggedUser.IsInRole(PermissionLevel.AgentManagementRights)
                        && currentAgent.Id != 0)
                    {
                        "lnkCreateAccount".Show(this);
                    }

                    // An unsaved agent cannot get a login yet, so all account controls are hidden.
                    if (cmsUser == null && currentAgent.Id == 0)
                    {
                        "lnkCreateAccount".Hide(this);
                        "pnlAccountInfo".Hide(this);
                        "lblRightsText".Hide(this);
                        "ddlRights".Hide(this);
                        "lnkEditRights".Hide(this);
                    }
                }
                else
                {
                    // Gives the agent an empty Person so that later code reading Person does not
                    // meet null.
                    currentAgent.Person = currentAgent.Person ?? new Person();

                    "lnkDeletePhoto".Hide(this);

                    "lnkUpload".SetValue(this, syriVoResourceManager.GetString("Administration_Agents", "Upload_Image"));
                    "imgAgentPicture".SetValue(this, "../images/white.jpg");
                }

                // Runs after both branches, so an unsaved agent ends up without bio extras and
                // account controls whatever the branches above showed.
                if (currentAgent.Id == 0)
                {
                    "pnlEnhancedBio".Hide(this);
                    "pnlTestimonials".Hide(this);
                    "lnkCreateAccount".Hide(this);
                    "pnlAccountInfo".Hide(this);
                    "lblRightsText".Hide(this);
                        "ddlRights".Hide(this);
                        "lnkEditRights".Hide(this);
                }
               

                #region check rights
                // These role checks run last and so override the visibility set above. Managers
                // see every account panel and can edit the username and MLS key. Agent-managers
                // get the rights picker but a locked agent id, and anyone else loses the rights
                // picker and has the agent id box locked.
                if(AdministrationModule.LoggedUser.IsInRole(PermissionLevel.ManagementRights))
                {
                    "pnlAccountInfo".Show(this);
                    "pnlRights".Show(this);
                    "pnlCreateAccountButton".Hide(this);
                    "pnlBio".Show(this);
                    "txtUsername".Enable(this);
                    "txtAgentId".Enable(this);
                    "ddlRights".Show(this);
                    "lnkEditRights".Show(this);
                    "lblRightsText".Show(this);
                }
                else if(AdministrationModule.LoggedUser.IsInRole(PermissionLevel.AgentManagementRights))
                {

                    "txtAgentId".Disable(this);
                    "ddlRights".Show(this);
                    "lnkEditRights".Show(this);
                    "lblRightsText".Show(this);
                }
                else
                {
                    
                    "ddlRights".Hide(this);
                    "lnkEditRights".Hide(this);
                    "lblRightsText".Hide(this);
                    "txtAgentId".Disable(this);
                }

                #endregion
                #endregion
            }
        }

        /// <summary>
        /// Handles the Click event of the lnkSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void lnkSave_Click(object sender, EventArgs e)
        {
            bool b = false;
            //	Upload originally selected image

            ProcessUploadFile();

            // Fetched again after ProcessUploadFile, which worked on the instance loaded in
            // Page_Load; everything below changes and saves this new instance.
            currentAgent = Member.GetByMemberId(AgentId);

            // For an unsaved agent, a username that already exists aborts the save with an alert
            // before any field is written. An uploaded picture stays pending in ResourceId.
            if (currentAgent.Id == 0)
            {
                if (!string.IsNullOrEmpty("txtUsername".GetValue<string>(this)))
                {
                    var user = UserSite.GetUserByUsername("txtUsername".GetValue<string>(this));
                    if (user != null || user != null)
                    {
                        // ScriptManager's startup script is used so that the alert also runs when
                        // the click arrives as an UpdatePanel partial postback.
                        ScriptManager.RegisterStartupScript(Parent.Page, Parent.Page.GetType(), "SaveUserBAD",
                                "<script type='text/javascript'>alert('Username already exists! Please use different username.'); </script>",
                                false);

                        return;
                    }
                }
            }


            // A username with an empty password stops the save for new and existing agents alike;
            // nothing below runs.
            if (!string.IsNullOrEmpty("txtUsername".GetValue<string>(this)) && string.IsNullOrEmpty("txtPassword".GetValue<string>(this)))
            {
                ScriptManager.RegisterStartupScript(Parent.Page, Parent.Page.GetType(), "SaveUserBAD",
                        "<script type='text/javascript'>alert('Password cannot be empty!'); </script>",
                        false);
            }
            else
            {
                // Person may be null for a record that never had one, and it must exist before
                // names are copied onto it.
                if (currentAgent.Person == null) currentAgent.Person = new Person();
                // All social and contact fields are written to this site-specific contact record,
                // not to Person.
                var contactablePerson = currentAgent.ContactablePersonForSite(SiteId);

                contactablePerson.Facebook = !string.IsNullOrEmpty("txtFacebook".GetValue<string>(this)) ? "txtFacebook".GetValue<string>(this).StartsWith("http") ? "txtFacebook".GetValue<string>(this) : "http://" + "txtFacebook".GetValue<string>(this) : string.Empty;
                contactablePerson.Twitter = !string.IsNullOrEmpty("txtTwitter".GetValue<string>(this)) ? "txtTwitter".GetValue<string>(this).StartsWith("http") ? "txtTwitter".GetValue<string>(this) : "http://" + "txtTwitter".GetValue<string>(this) : string.Empty;
                contactablePerson.YouTube = !string.IsNullOrEmpty("txtYouTube".GetValue<string>(this)) ? "txtYouTube".GetValue<string>(this).StartsWith("http") ? "txtYouTube".GetValue<string>(this) : "http://" + "txtYouTube".GetValue<string>(this) : string.Empty;
                contactablePerson.LinkedIn = !string.IsNullOrEmpty("txtLinkedIn".GetValue<string>(this)) ? "txtLinkedIn".GetValue<string>(this).StartsWith("http") ? "txtLinkedIn".GetValue<string>(this) : "http://" + "txtLinkedIn".GetValue<string>(this) : string.Empty;
                contactablePerson.Pinterest = !string.IsNullOrEmpty("txtPinterest".GetValue<string>(this)) ? "txtPinterest".GetValue<string>(this).StartsWith("http") ? "txtPinterest".GetValue<string>(this) : "http://" + "txtPinterest".GetValue<string>(this) : string.Empty;
                contactablePerson.GooglePlus = !string.IsNullOrEmpty("txtGooglePlus".GetValue<string>(this)) ? "txtGooglePlus".GetValue<string>(this).StartsWith("http") ? "txtGooglePlus".GetValue<string>(this) : "http://" + "txtGooglePlus".GetValue<string>(this) : string.Empty;
                contactablePerson.Zillow = !string.IsNullOrEmpty("txtZillow".GetValue<string>(this)) ? "txtZillow".GetValue<string>(this).StartsWith("http") ? "txtZillow".GetValue<string>(this) : "http://" + "txtZillow".GetValue<string>(this) : string.Empty;
                contactablePerson.Trulia = !string.IsNullOrEmpty("txtTrulia".GetValue<string>(this)) ? "txtTrulia".GetValue<string>(this).StartsWith("http") ? "txtTrulia".GetValue<string>(this) : "http://" + "txtTrulia".GetValue<string>(this) : string.Empty;
                contactablePerson.Realtor = !string.IsNullOrEmpty("txtRealtor".GetValue<string>(this)) ? "txtRealtor".GetValue<string>(this).StartsWith("http") ? "txtRealtor".GetValue<string>(this) : "http://" + "txtRealtor".GetValue<string>(this) : string.Empty;
                contactablePerson.Yelp = !string.IsNullOrEmpty("txtYelp".GetValue<string>(this)) ? "txtYelp".GetValue<string>(this).StartsWith("http") ? "txtYelp".GetValue<string>(this) : "http://" + "txtYelp".GetValue<string>(this) : string.Empty;

                // Screen name and video title are stored exactly as typed, with no URL prefixing.
                contactablePerson.ZillowScreenName = "txtZillowScreenName".GetValue<string>(this);
                contactablePerson.VideoBioTitle = "txtVideoBioTitle".GetValue<string>(this);
                contactablePerson.VideoBioUrl = !string.IsNullOrEmpty("txtVideoBioUrl".GetValue<string>(this)) ? "txtVideoBioUrl".GetValue<string>(this).StartsWith("http") ? "txtVideoBioUrl".GetValue<string>(this) : "http://" + "txtVideoBioUrl".GetValue<string>(this) : string.Empty;

                // A pasted playlist URL is reduced to the value of its list query parameter, so a
                // URL whose query is ?list=PL123 stores PL123. A URL without list, or a plain id
                // such as PL123, is stored unchanged.
                var playlistId = "txtYouTubePlaylistId".GetValue<string>(this);
                if (!string.IsNullOrEmpty(playlistId) && playlistId.StartsWith("http")) {
                    var uri = new Uri(playlistId);
                    var queryString = System.Web.HttpUtility.ParseQueryString(uri.Query);
                    var listKey = queryString.Get("list");

                    if (!string.IsNullOrEmpty(listKey))
                        playlistId = listKey;
                }

                contactablePerson.YouTubePlaylistId = playlistId;

                contactablePerson.Instagram = !string.IsNullOrEmpty("txtInstagram".GetValue<string>(this)) ? "txtInstagram".GetValue<string>(this).StartsWith("http") ? "txtInstagram".GetValue<string>(this) : "http://" + "txtInstagram".GetValue<string>(this) : string.Empty;

                // Both sync methods save Phone and Email rows themselves, and they read the hidden
                // JSON fields rather than the repeaters.
                UpdatePhoneNumbers();
                UpdateEmails();

                //Setting bio remark
                var bio = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Regular);
                // A missing Remark is created before writing. Its Language is the current culture
                // name, for example en-US.
                if (bio.Remark == null) bio.Remark = new Remark();
                bio.Remark.Value = "txtBio".GetValue<string>(this);
                bio.Remark.Language = CultureInfo.CurrentCulture.Name;

                var memberSite = MemberSite.GetByMemberIdSiteId(currentAgent.Id, SiteId);
                // Enhanced and testimonial texts are written only when the site link exists and
                // the agent has a subsite or the site uses testimonials; otherwise those boxes are
                // ignored.
                if (memberSite != null && (memberSite.HasAgentSubsite == true || UseAgentTestimonials)) {
                    var enhancedbio = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Enhanced);
                    if (enhancedbio.Remark == null) enhancedbio.Remark = new Remark();
                    enhancedbio.Remark.Value = "txtEnhancedBio".GetValue<string>(this);
                    enhancedbio.Remark.Language = CultureInfo.CurrentCulture.Name;

                    var testimonialsbio = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Testimonials);
                    if (testimonialsbio.Remark == null) testimonialsbio.Remark = new Remark();
                    testimonialsbio.Remark.Value = "txtTestimonialsBio".GetValue<string>(this);
                    testimonialsbio.Remark.Language = CultureInfo.CurrentCulture.Name;
                }

                // When no title matches the selected name, as with the blank first item from
                // BindTitles, the title named Agent is used.
                if (Title.GetTitleIdByName(ddlTitles.SelectedValue, false) != null)
                    currentAgent.TitleId = Title.GetTitleIdByName(ddlTitles.SelectedValue, false).Id;
                else
                    currentAgent.TitleId = currentAgent.TitleId = Title.GetTitleIdByName("Agent").Id;

                //Setting name
                currentAgent.Person.FirstName = "txtFirstName".GetValue<string>(this).Trim();
                currentAgent.Person.LastName = "txtLastName".GetValue<string>(this).Trim();
                currentAgent.Person.MiddleName = "txtMiddleName".GetValue<string>(this).Trim();

                //Setting agent id
                currentAgent.MLSKey = "txtAgentId".GetValue<string>(this).Trim();

                // GetLanguages returns the ticked languages joined with commas, the format
                // CheckLanguages reads.
                currentAgent.Person.Languages = GetLanguages();

                if (memberSite != null && "txtWebsite".GetValue<string>(this) != "http://")
                {
                    memberSite.Website = "txtWebsite".GetValue<string>(this);
                }

                // Mirrors Page_Load's fallback so the preview link stays usable after saving
                // without a website.
                if (memberSite != null && string.IsNullOrEmpty(memberSite.Website)
                    && lnkWebsite != null)
                {
                    lnkWebsite.NavigateUrl = Request.Url.PathAndQuery;
                }

                // The external-website checkbox is optional in the markup.
                if (memberSite != null && chkUseExternalWebsite != null)
                    memberSite.UseExternalWebsite = chkUseExternalWebsite.Checked;

                if (memberSite != null)
                    memberSite.Alias = "txtAgentAlias".GetValue<string>(this);

                //Setting office
                if (!string.IsNullOrEmpty(ddlOffices.SelectedValue))
                {
                    // BindOffices uses the office Id as the item value, so the selection parses as
                    // an office id.
                    Office o = Office.GetByOfficeId(int.Parse(ddlOffices.SelectedValue));
                    if (o != null && o != null) currentAgent.Office = o;
                }

                // An empty date box leaves the stored license expiry as it was.
                if (!string.IsNullOrEmpty("txtLicenseExpire".GetValue<string>(this)))
                    currentAgent.LicenseExpirationDateTime = "txtLicenseExpire".GetValue<DateTime>(this);

                //	Apply temporal image change
                if (ResourceId != 0)
                {
                    // Applies the pending picture from view state; ResourceId comes from
                    // ProcessUploadFile or from Page_Load's URL parse. The URL is FilesUrlBase
                    // followed by GetImageJpeg.ashx?FileId=id, so base B and id 42 give
                    // BGetImageJpeg.ashx?FileId=42. This is the step that attaches a new agent's
                    // picture, since ProcessUploadFile links media only for saved agents.
                    contactablePerson.Media = contactablePerson.Media ?? new Media();
                    contactablePerson.Media.MediaUrl = string.Format("{0}GetImageJpeg.ashx?FileId={1}", Setting.SiteSettings(RewriteUrlHelper.SiteID, "FilesUrlBase"), ResourceId);
                    contactablePerson.Media.MediaFileName = MediaFileName;
                    contactablePerson.Media.ResourceId = ResourceId;
                    "imgAgentPicture".SetValue(this, contactablePerson.Media.MediaUrl);
                }

                // Taken before Save because the code after it uses currentAgent.Id as the agent's
                // id for designations and the redirect, so the Id 0 test only works beforehand.
                bool isNewAgent = false;
                if (currentAgent.Id == 0) isNewAgent = true;

                // Defaults to showing languages when the markup has no such checkbox.
                bool showLanguagesOnline = true;
                var chkShowLanguagesOnline = ((CheckBox)FindControl("chkShowLanguagesOnline"));
                if (chkShowLanguagesOnline != null)
                    showLanguagesOnline = chkShowLanguagesOnline.Checked;

                // chkShowOnline is cast without a null check, so the markup must contain it.
                currentAgent.Save(SiteId, ((CheckBox)FindControl("chkShowOnline")).Checked, showLanguagesOnline);

                // The sold-tab flag is saved only while the ActivateAgentSoldTab setting is On,
                // matching when Page_Load shows the checkbox.
                if (ShowSoldTab) currentAgent.SaveSoldTab(SiteId, currentAgent.Id, ((CheckBox)FindControl("checkboxShowSoldTab")).Checked);

                //HasAgentSubsite
                var bHasAgentSubsite = HasAccess(PermissionLevel.HasAgentSubsiteRights) ? ((CheckBox)FindControl("checkboxHasAgentSubsite")).Checked :
                    memberSite != null && memberSite.HasAgentSubsite == true ? true : false;
                // Users with HasAgentSubsiteRights set the subsite flag from the checkbox. For
                // others the stored flag is kept, or false when there is no site link. The slide
                // type is saved along with the flag in either case.
                var slideType = "ddlAgentSubsiteSlideType".GetValue<AgentSubsiteSlideType>(this);
                currentAgent.SaveHasAgentSubsite(SiteId, currentAgent.Id, bHasAgentSubsite, slideType);

                // Page_Load's panel setup runs only on the first request, so the panels are
                // adjusted here to follow the flag just saved.
                if (bHasAgentSubsite) {
                    "pnlEnhancedBio".Show(this);
                    "pnlTestimonials".Show(this);
                }
                else {
                    if (!UseAgentTestimonials) {
                        "pnlTestimonials".Hide(this);
                    }
                    "pnlEnhancedBio".Hide(this);
                }

                // Each designation row adds or removes the link to this agent's site row: checked
                // saves it, unchecked deletes an existing link. The site row is fetched after Save
                // so that a just-created agent's row is found.
                foreach (RepeaterItem item in rptDesignations.Items)
                {
                    // Header and footer rows have no checkbox and are skipped.
                    if (item.ItemType == ListItemType.Item || item.ItemType == ListItemType.AlternatingItem)
                    {
                        var chkUseDesignation = item.FindControlRecursive("chkUseDesignation") as CheckBox;
                        var hidDesignationId = item.FindControlRecursive("hidDesignationId") as HiddenField;
                        if (chkUseDesignation != null)
                        {
                            var memberSiteObj = MemberSite.GetByMemberIdSiteId(currentAgent.Id, SiteId);
                            if (chkUseDesignation.Checked)
                            {
                                DesignationMemberSite.Save(memberSiteObj.Id, int.Parse(hidDesignationId.Value));
                            }
                            else
                            {
                                var memberSiteDesignation = DesignationMemberSite.GetByMemberSiteIdDesignationId(memberSiteObj.Id,
                                                                                       int.Parse(hidDesignationId.Value));
                                if (memberSiteDesignation != null)
                                    DesignationMemberSite.Delete(memberSiteDesignation);
                            }
                        }
                    }
                }

                //	Update user information
                try
                {
                    // Only this login part sits inside the try. The agent, bios and designations
                    // are already saved when a failure here shows the error alert.
                    string username = "txtUsername".GetValue<string>(this);
                    int ucmsUserId = 0;
                    if (cmsUser != null) ucmsUserId = cmsUser.Id;
                    // Agent-managers who enter a username create or update the login; ucmsUserId
                    // is 0 when the agent has no login yet.
                    if (!string.IsNullOrEmpty(username) && AdministrationModule.LoggedUser.IsInRole(PermissionLevel.AgentManagementRights))
                    {
                        SaveCMSUser(ucmsUserId, username, "txtPassword".GetValue<string>(this), "txtUserFirstName".GetValue<string>(this),
                                    "txtUserLastName".GetValue<string>(this), "txtUserEmail".GetValue<string>(this), ddlRights);
                    }
                    else if (string.IsNullOrEmpty(username) && AdministrationModule.LoggedUser.IsInRole(PermissionLevel.AgentManagementRights))
                    {
                        // Clearing the username as an agent-manager removes the agent's login for
                        // this site. A failed delete throws, so the error alert appears.
                        var currentCmsUser = UserSite.GetUserSiteByUserId(ucmsUserId, SiteId);
                        if (cmsUser != null && currentCmsUser != null)
                        {
                            if (
                                !User.DeleteUser(currentCmsUser.Id, ReplaceDeletedUserIdWith, SiteId))
                                throw new Exception("User not deleted!");
                        }
                    }
                    else if (cmsUser != null)
                    
                     {
                        // Users without agent-management rights update the existing login. Names
                        // and email change only when their boxes are non-empty, while the password
                        // box is always copied.
                        if (!string.IsNullOrEmpty("txtUserFirstName".GetValue<string>(this)))
                            cmsUser.FirstName = "txtUserFirstName".GetValue<string>(this);

                        if (!string.IsNullOrEmpty("txtUserLastName".GetValue<string>(this)))
                            cmsUser.LastName = "txtUserLastName".GetValue<string>(this);

                        if (!string.IsNullOrEmpty("txtUserEmail".GetValue<string>(this)))
                            cmsUser.Email = "txtUserEmail".GetValue<string>(this);

                        cmsUser.Password = "txtPassword".GetValue<string>(this);

                        cmsUser.SaveUser();

                    }

                    // Clears the site's cached member list so that listings show the saved values.
                    MemberSite.SiteMembersClearCache(SiteId);

                    // After the alert, a new agent is sent to ListAgentsPage with its new AgentId;
                    // an existing one stays on the page.
                    if (isNewAgent) Page.ClientScript.RegisterClientScriptBlock(GetType(), "SaveAgentOK", "<script>alert('Agent saved succesfully!'); window.location.href='../administration/" + ListAgentsPage + "?SiteId=" + SiteId + "&AgentId=" + currentAgent.Id + "'</script>");
                    else
                    {
                        if (b) Page.ClientScript.RegisterClientScriptBlock(GetType(), "SaveAgentOK", "<script>alert('Agent saved succesfully!'); window.location.href='../administration/" + EditAgentsPage + "?SiteId=" + SiteId + "&AgentId=" + currentAgent.Id + "'</script>");
                        else Page.ClientScript.RegisterClientScriptBlock(GetType(), "SaveAgentOK", "<script>alert('Agent saved succesfully!'); </script>");
                    }
                }
                catch (Exception ex)
                {
                    ObjectDumper.Error(ex);
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "SaveAgentBAD", "<script>alert('Error! Agent was not saved!');</script>");
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the lnkCreateAccountSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void lnkCreateAccountSave_Click(object sender, EventArgs e)
        {
            try
            {
                // The account email comes from the first row of the contact-email repeater, or
                // stays empty when the repeater has no rows.
                string emailAddress = string.Empty;
                if (rptContactEmails != null && rptContactEmails.Items.Count > 0)
                {
                    TextBox txtEmail = (TextBox)rptContactEmails.Items[0].FindControl("txtEmail");
                    if (txtEmail != null)
                        emailAddress = txtEmail.Text;
                }
                // Username and password come from the create-account boxes, names from the agent's
                // own name fields, and the group from ddlCreateAccountRights. A cmsUserId of 0
                // asks SaveCMSUser for a new login.
                SaveCMSUser(0, "txtCreateAccountUsername".GetValue<string>(this), "txtCreateAccountPassword".GetValue<string>(this),
                "txtFirstName".GetValue<string>(this), "txtLastName".GetValue<string>(this), emailAddress, ddlCreateAccountRights);
                MemberSite.SiteMembersClearCache(SiteId);
                Page.ClientScript.RegisterClientScriptBlock(Parent.GetType(), "SaveAgentOK", "<script>alert('Agent Account created succesfully!'); </script>");
            }
            catch (Exception ex)
            {
                ObjectDumper.Error(ex);
                Page.ClientScript.RegisterClientScriptBlock(Parent.GetType(), "SaveAgentBAD", "<script>alert('Error! Agent Account was not created!');</script>");
                // Returning here skips the redirect, so the error alert is rendered on this page.
                return;
            }
            // Redirects to this agent's edit page so that Page_Load runs as a first request and
            // shows the new account.
            ResponseRedirectUtils.ResponseRedirect(EditAgentsPage + "?SiteId=" + SiteId + "&AgentId=" + currentAgent.Id, false);
        }

        /// <summary>
        /// Saves the CMS user.
        /// </summary>
        /// <param name="cmsUserId">The CMS user id.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="firstName">The first name.</param>
        /// <param name="lastName">The last name.</param>
        /// <param name="email">The email.</param>
        /// <param name="ddlRights">The DDL rights.</param>
        protected void SaveCMSUser(int cmsUserId, string username, string password, string firstName, string lastName, string email, DropDownList ddlRights)
        {
            // The returned user id replaces the argument, so a 0 passed in becomes the new user's
            // id for the steps below.
            cmsUserId = User.SaveChanges(cmsUserId, username, firstName, lastName, email, password, string.Empty, true, true);
            int ucmsUserSiteId = 0;
            // An existing site link for this user is reused; otherwise 0 lets UserSite.SaveChanges
            // create one.
            if (UserSite.GetUserSiteByUserId(cmsUserId, SiteId) != null)
                ucmsUserSiteId = UserSite.GetUserSiteByUserId(cmsUserId, SiteId).Id;

            ucmsUserSiteId = UserSite.SaveChanges(ucmsUserSiteId, ddlRights, SiteId, cmsUserId);

            // Refreshes the shared agentUserSite so that the group sync below, and later readers,
            // work with the link just saved.
            agentUserSite = UserSite.GetUserSiteById(ucmsUserSiteId);

            MemberUser memberUser = MemberUser.GetByMemberId(currentAgent.Id,SiteId);
            // Links the agent to the login: a new MemberUser row is created when none exists,
            // otherwise the existing row is updated.
            if (ucmsUserSiteId != 0 && memberUser == null)
                MemberUser.SaveChanges(0, currentAgent.Id, SiteId, ucmsUserSiteId);
            else
                MemberUser.SaveChanges(memberUser.Id,currentAgent.Id, SiteId, ucmsUserSiteId);

            // The selected group id; a non-numeric value gives 0.
            string RightsChoose = ddlRights.SelectedValue;
            int groupId = 0;
            int.TryParse(RightsChoose,out groupId);
            Group userGroup = Factory<DataCMSDataContext>.GetEntity<Group, int>(groupId);
            if (agentUserSite != null)
            {
                var userGroups = UserGroup.GetUserGroupByUserSite(agentUserSite.Id);
                bool match = false;
                // Brings memberships in line with the single selected group. For example,
                // memberships 3 and 5 with 5 selected remove 3 and keep 5, so nothing is added.
                // With 7 selected, both go and 7 is added below.
                foreach (var userGroup1 in userGroups)
                {
                    if (userGroup1.GroupId != groupId)
                    {

                        // Settings the old group brought in are removed by key, but only for keys
                        // listed in that group's default settings. The query is used only when the
                        // DataSource is an IQueryable.
                        var query = UserSetting.GetUserSettingByUserSite(agentUserSite.Id).DataSource as IQueryable<UserSetting>;
                        if (query != null)
                        {
                            foreach (var gds in userGroup1.Group.GroupDefaultSettings)
                            {
                                var userSetting = query.Where(ust => ust.SettingsKey.Equals(gds.SettingsKey)).FirstOrDefault();
                                if (userSetting != null) Factory<DataCMSDataContext>.Remove(userSetting);
                            }
                        }

                        Factory<DataCMSDataContext>.Remove(userGroup1);
                        // Changes are submitted separately for each removed group.
                        Factory<DataCMSDataContext>.SubmitChanges();
                    }
                    else
                        match = true;
                }

                if (!match)
                {
                    // A new membership gets both timestamps set to now.
                    UserGroup ug = Factory<DataCMSDataContext>.GetNewEntity<UserGroup, int>();
                    ug.InsertDate = DateTime.Now;
                    ug.LastUpdated = DateTime.Now;
                    ug.GroupId = userGroup.Id;
                    ug.UserSiteId = agentUserSite.Id;

                    // Each default setting value is resolved in order. The format is first tried
                    // as a site-setting key; failing that, an AGENTS_TO_VIEW_RIGHTS or
                    // CURRENT_SITE_ID placeholder is filled; otherwise the format is stored as is.
                    var siteSettings = Setting.SiteSettings(SiteId);
                    foreach (GroupDefaultSettings gds in userGroup.GroupDefaultSettings)
                    {
                        UserSetting us = new UserSetting();
                        us.SettingsKey = gds.SettingsKey;

                        var value = siteSettings.Key(gds.SettingsValueFormat);

                        if (!string.IsNullOrEmpty(value))
                        {
                            us.SettingsValue = value;
                        }
                        else if (gds.SettingsValueFormat.IndexOf("AGENTS_TO_VIEW_RIGHTS") != -1)
                        {
                            // On agent sites (IsAgentSite is 1), the word Office is dropped and
                            // the placeholder becomes this agent's id. With agent 12,
                            // OfficeIds=AGENTS_TO_VIEW_RIGHTS becomes Ids=12.
                            if (Setting.SiteSettings(SiteId).Key("IsAgentSite") == "1")
                            {
                                us.SettingsValue = gds.SettingsValueFormat
                                    .Replace("Office", "")
                                    .Replace("AGENTS_TO_VIEW_RIGHTS", string.Format("{0}", currentAgent.Id));
                            }
                            else
                            {
                                //Agents can see only the agents in their office
                                var offices = siteSettings.Key("DefaultOffices");
                                // DefaultOffices is stripped of parentheses and split on @, with
                                // empty parts dropped, so (a)@(b)@(c) gives a, b and c. The third
                                // part fills the placeholder. Any other part count leaves the
                                // value null, so the setting is skipped.
                                offices = offices.Replace("(", "").Replace(")", "");
                                var offToList = offices.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);

                                if (offToList.Length == 3)
                                {
                                    us.SettingsValue = gds.SettingsValueFormat
                                        .Replace("AGENTS_TO_VIEW_RIGHTS", offToList[2]);
                                }
                            }
                        }
                        else if (gds.SettingsValueFormat.IndexOf("CURRENT_SITE_ID") != -1)
                        {
                            // With SiteId 4, a format containing CURRENT_SITE_ID gets 4 in its
                            // place.
                            us.SettingsValue = gds.SettingsValueFormat
                                .Replace("CURRENT_SITE_ID", string.Format("{0}", SiteId));
                        }
                        else
                        {
                            us.SettingsValue = gds.SettingsValueFormat;
                        }

                        // Settings that resolved to null or empty are not added.
                        if (!string.IsNullOrEmpty(us.SettingsValue)) agentUserSite.UserSettings.Add(us);
                    }

                    // One submit stores the new membership together with all its settings.
                    Factory<DataCMSDataContext>.SubmitChanges();
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the lnkCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void lnkCancel_Click(object sender, EventArgs e)
        {
            //	Before save there is a selected photo
            if (ResourceId != 0 && currentAgent.Id == 0)
            {
                // Applies only to an unsaved agent, whose uploaded resource nothing references
                // yet, so cancelling deletes it. A saved agent's upload was already linked by
                // ProcessUploadFile and stays.
                Resource s = Resource.GetById(ResourceId);
                Factory<DataCMSDataContext>.Remove(s);
                Factory<DataCMSDataContext>.SubmitChanges();
            }

            // Returns to the list with the sort, search, paging and office values this page
            // received, so the list opens as the user left it. Missing values become empty text in
            // the URL.
            ResponseRedirectUtils.ResponseRedirect(string.Format("{0}?SiteId={1}&SortItemsData={2}&SearchForText={3}&PageSize={4}&PageIndex={5}&OfficeId={6}",
                ListAgentsPage, SiteId, SortItemsData, SearchForText, PageSize, PageIndex, OfficeId), false);
        }

        /// <summary>
        /// Handles the ItemDataBound event of the rptContactPhones control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.RepeaterItemEventArgs"/> instance containing the event data.</param>
        protected void rptContactPhones_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Runs for each bound phone row. Rows with ImportedFromMlsId set keep their number
            // read-only unless the current user has management rights. Any failure is logged, so
            // one bad row does not stop the binding.
            if (e.Item.ItemType.Equals(ListItemType.Item) || e.Item.ItemType.Equals(ListItemType.AlternatingItem))
            {
                try
                {
                    // The type choices are bound before the row's type is selected, since
                    // SelectedValue needs the items to exist.
                    Helper.BindEnum((DropDownList)e.Item.FindControl("ddlPhoneType"), typeof(PhoneType));
                    if (((BO_PersonPhone)e.Item.DataItem).ImportedFromMlsId.HasValue
                        && !AdministrationModule.CurrentUser.IsInRole(PermissionLevel.ManagementRights))
                        ((TextBox)e.Item.FindControl("txtLocalNumber")).Enabled = false;

                    ((DropDownList)e.Item.FindControl("ddlPhoneType")).SelectedValue = ((BO_PersonPhone)e.Item.DataItem).PersonPhoneType.ToString();
                    ((CheckBox)e.Item.FindControl("chkShowOnline")).Checked = (bool)((BO_PersonPhone)e.Item.DataItem).ShowOnline;
                }
                catch (Exception ex)
                {
                    ObjectDumper.Error(ex);
                }
            }
        }

        /// <summary>
        /// Handles the ItemDataBound event of the rptContactEmails control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.RepeaterItemEventArgs"/> instance containing the event data.</param>
        protected void rptContactEmails_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Same per-row setup as for phones: rows with ImportedFromMlsId are read-only for
            // non-managers, and errors are logged per row.
            if (e.Item.ItemType.Equals(ListItemType.Item) || e.Item.ItemType.Equals(ListItemType.AlternatingItem))
            {
                try
                {
                    Helper.BindEnum((DropDownList)e.Item.FindControl("ddlEmailType"), typeof(ralmeVio.Data.EmailType));
                    if (((BO_PersonEmail)e.Item.DataItem).ImportedFromMlsId.HasValue
                         && !AdministrationModule.CurrentUser.IsInRole(PermissionLevel.ManagementRights))
                        ((TextBox)e.Item.FindControl("txtEmail")).Enabled = false;

                    ((DropDownList)e.Item.FindControl("ddlEmailType")).SelectedValue = ((BO_PersonEmail)e.Item.DataItem).PersonEmailType.ToString();
                    ((CheckBox)e.Item.FindControl("chkShowOnline")).Checked = (bool)((BO_PersonEmail)e.Item.DataItem).ShowOnline;
                }
                catch (Exception ex)
                {
                    ObjectDumper.Error(ex);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the lnkDeletePhoto control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void lnkDeletePhoto_Click(object sender, EventArgs e)
        {
            // A saved picture is removed in two steps: first the Media row, detached from the
            // contact record, then the resource it pointed to.
            if (currentAgent.ContactablePersonForSite(SiteId).Media != null)
            {
                Resource resource = new Resource();
                if (currentAgent.ContactablePersonForSite(SiteId).Media.ResourceId.HasValue)
                {
                    resource = Resource.GetById(currentAgent.ContactablePersonForSite(SiteId).Media.ResourceId.Value);
                }
                Media media = new Media();
                media = currentAgent.ContactablePersonForSite(SiteId).Media;

                // Detaching first keeps the contact record from pointing at a deleted Media row
                // when the changes are submitted.
                currentAgent.ContactablePersonForSite(SiteId).Media = null;
                Factory<calviNoDataContext>.Remove(media);
                Factory<calviNoDataContext>.SubmitChanges();

                if (resource != null || resource != null)
                {
                    Factory<DataCMSDataContext>.Remove(resource);
                    Factory<DataCMSDataContext>.SubmitChanges();
                }

                "lnkDeletePhoto".Hide(this);

                "lnkUpload".SetValue(this, syriVoResourceManager.GetString("Administration_Agents", "Upload_Image"));
                // Clearing ResourceId stops a later save from reattaching the deleted picture.
                ResourceId = 0;
                "imgAgentPicture".SetValue(this, "../images/white.jpg");
            }
            else
            {
                // With no saved Media, an uploaded but unsaved picture is found from the picture
                // URL, unless that URL is the white placeholder. For ...FileId=42 the text after
                // FileId= is 42, and resource 42 is deleted. Text that does not parse deletes
                // nothing.
                if ("imgAgentPicture".GetValue<string>(this).IndexOf("white.jpg") == -1)
                {
                    int sf = "imgAgentPicture".GetValue<string>(this).IndexOf("FileId=");
                    string ex = "imgAgentPicture".GetValue<string>(this).Substring(sf + 7);

                    if (!string.IsNullOrEmpty(ex))
                    {
                        int fid = 0;

                        if (int.TryParse(ex, out fid))
                        {
                            Resource res = Resource.GetById(fid);
                            Factory<DataCMSDataContext>.Remove(res);
                            Factory<DataCMSDataContext>.SubmitChanges();

                            "lnkDeletePhoto".Hide(this);

                            "lnkUpload".SetValue(this, syriVoResourceManager.GetString("Administration_Agents", "Upload_Image"));
                            ResourceId = 0;
                            "imgAgentPicture".SetValue(this, "../images/white.jpg");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows from the posted values so typed text survives the rebind, appends one
        /// blank row with Id 0, and refreshes only the pnlEmail update panel. DataBind runs
        /// rptContactEmails_ItemDataBound for every row, which restores the type lists and their
        /// selections.
        /// </summary>
        protected void lnkAddEmail_Click(object sender, EventArgs e)
        {
            List<BO_PersonEmail> data = new List<BO_PersonEmail>();

            foreach (RepeaterItem itm in rptContactEmails.Items)
            {
                BO_PersonEmail obj = new BO_PersonEmail();

                HiddenField hidId = (HiddenField)itm.FindControl("hidId");
                HiddenField hidImportedFromMlsId = (HiddenField)itm.FindControl("hidImportedFromMlsId");
                TextBox txtEmail = (TextBox)itm.FindControl("txtEmail");
                Label lblEmailWeight = (Label)itm.FindControl("lblEmailWeight");
                CheckBox chkShowOnline = (CheckBox)itm.FindControl("chkShowOnline");
                DropDownList ddlEmailType = (DropDownList)itm.FindControl("ddlEmailType");

                // An empty hidden id marks a row that is not saved yet, kept as Id 0.
                if (!string.IsNullOrEmpty(hidId.Value)) obj.Id = int.Parse(hidId.Value);
                else
                    obj.Id = 0;

                obj.EmailAddress = txtEmail.Text;
                if (!string.IsNullOrEmpty(hidImportedFromMlsId.Value))
                    obj.ImportedFromMlsId = int.Parse(hidImportedFromMlsId.Value);
                obj.ShowOnline = chkShowOnline.Checked;
                obj.PersonEmailType = ddlEmailType.SelectedValue.ToString();
                data.Add(obj);

                Helper.BindEnum(ddlEmailType, typeof(EmailType));
            }

            data.Add(new BO_PersonEmail { Id = 0 });
            rptContactEmails.DataSource = data;
            rptContactEmails.DataBind();

            UpdatePanel m = (UpdatePanel)this.FindControl("pnlEmail");
            m.Update();
        }


        /// <summary>
        /// Same as adding an email: the current rows are rebuilt from posted values, one blank row
        /// is appended, and only pnlPhones is refreshed.
        /// </summary>
        protected void lnkAddPhone_Click(object sender, EventArgs e)
        {
            List<BO_PersonPhone> data = new List<BO_PersonPhone>();

            foreach (RepeaterItem itm in rptContactPhones.Items)
            {
                BO_PersonPhone obj = new BO_PersonPhone();

                HiddenField hidId = (HiddenField)itm.FindControl("hidId");
                HiddenField hidImportedFromMlsId = (HiddenField)itm.FindControl("hidImportedFromMlsId");
                CheckBox chkShowOnline = (CheckBox)itm.FindControl("chkShowOnline");
                DropDownList ddlPhoneType = (DropDownList)itm.FindControl("ddlPhoneType");
                TextBox txtAreaCode = (TextBox)itm.FindControl("txtAreaCode");
                TextBox txtLocalNumber = (TextBox)itm.FindControl("txtLocalNumber");

                if (!string.IsNullOrEmpty(hidId.Value)) obj.Id = int.Parse(hidId.Value);
                else
                    obj.Id = 0;

                obj.LocalNumber = txtLocalNumber.Text;
                if (!string.IsNullOrEmpty(hidImportedFromMlsId.Value))
                    obj.ImportedFromMlsId = int.Parse(hidImportedFromMlsId.Value);
                obj.ShowOnline = chkShowOnline.Checked;
                obj.PersonPhoneType = ddlPhoneType.SelectedValue.ToString();
                data.Add(obj);
            }

            data.Add(new BO_PersonPhone { Id = 0 });
            rptContactPhones.DataSource = data;
            rptContactPhones.DataBind();

            UpdatePanel m = (UpdatePanel)this.FindControl("pnlPhones");
            m.Update();
        }


        /// <summary>
        /// The command argument carries the email id; a non-numeric one gives 0.
        /// </summary>
        protected void lnkDeleteEmail_Click(object sender, CommandEventArgs e)
        {
            int emailId = 0;
            int.TryParse(e.CommandArgument.ToString(), out emailId);
            Email em = Email.GetEmailByID(emailId);

            PersonEmail personEmailToBeDeleted = null;
            // Searches only this agent's emails for the site; if several match, the last one is
            // kept.
            foreach (PersonEmail personEmail in currentAgent.ContactablePersonForSite(SiteId).PersonEmails)
            {
                if (personEmail.Email.Id.Equals(emailId))
                {
                    personEmailToBeDeleted = personEmail;
                }
            }

            // For a saved email of this agent, the link and the Email row are deleted together.
            // The repeater is then rebound from the agent's remaining emails, and that list is
            // also kept in view state.
            if (personEmailToBeDeleted != null && em != null)
            {
                Factory<calviNoDataContext>.Remove(personEmailToBeDeleted);
                Factory<calviNoDataContext>.Remove(em);
                Factory<calviNoDataContext>.SubmitChanges();


                List<BO_PersonEmail> l = new List<BO_PersonEmail>();

                foreach (PersonEmail personEmail in currentAgent.ContactablePersonForSite(SiteId).PersonEmails)
                {
                    l.Add(BO_PersonEmail.PersonEmailToBO(personEmail));
                }

                ViewState["listBoPersonEmail"] = l;

                rptContactEmails.DataSource = l;
                rptContactEmails.DataBind();
            }
            else
            {
                // Otherwise the row is unsaved. The link button's parent must be the RepeaterItem,
                // and the other rows are rebuilt from their posted values without the clicked one.
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent;
                Repeater rpt = (Repeater)ri.Parent;

                List<BO_PersonEmail> l = new List<BO_PersonEmail>();

                foreach (RepeaterItem itm in rpt.Items)
                {
                    if (itm.ItemIndex != ri.ItemIndex)
                    {
                        // DataItem is set only during data binding, so on a postback it is null
                        // and a new object is made.
                        BO_PersonEmail obj = (BO_PersonEmail)itm.DataItem;

                        if (obj == null)
                        {
                            obj = new BO_PersonEmail();
                            obj.Id = 0;
                        }

                        HiddenField hidId = (HiddenField)itm.FindControl("hidId");
                        HiddenField hidImportedFromMlsId = (HiddenField)itm.FindControl("hidImportedFromMlsId");
                        TextBox txtEmail = (TextBox)itm.FindControl("txtEmail");
                        Label lblEmailWeight = (Label)itm.FindControl("lblEmailWeight");
                        CheckBox chkShowOnline = (CheckBox)itm.FindControl("chkShowOnline");
                        DropDownList ddlEmailType = (DropDownList)itm.FindControl("ddlEmailType");

                        if (hidId != null && !string.IsNullOrEmpty(hidId.Value)) obj.Id = int.Parse(hidId.Value);
                        else
                            obj.Id = 0;

                        obj.EmailAddress = txtEmail.Text;
                        if (!string.IsNullOrEmpty(hidImportedFromMlsId.Value))
                            obj.ImportedFromMlsId = int.Parse(hidImportedFromMlsId.Value);
                        obj.ShowOnline = chkShowOnline.Checked;
                        obj.PersonEmailType = ddlEmailType.SelectedValue.ToString();
                        l.Add(obj);

                    }
                }

                rptContactEmails.DataSource = l;
                rptContactEmails.DataBind();
            }
        }

        /// <summary>
        /// Same two cases as deleting an email: a saved phone of this agent is deleted from the
        /// database, otherwise the clicked row is dropped from the posted rows.
        /// </summary>
        protected void lnkDeletePhone_Click(object sender, CommandEventArgs e)
        {
            int phoneId = 0;
            int.TryParse(e.CommandArgument.ToString(), out phoneId);
            Phone phone = Phone.GetPhoneByID(phoneId);

            PersonPhone personPhoneToBeDeleted = null;
            foreach (PersonPhone personPhone in currentAgent.ContactablePersonForSite(SiteId).PersonPhones)
            {
                if (personPhone.Phone.Id.Equals(phoneId))
                {
                    personPhoneToBeDeleted = personPhone;
                }
            }

            if (personPhoneToBeDeleted != null && phone != null)
            {
                Factory<calviNoDataContext>.Remove(personPhoneToBeDeleted);
                Factory<calviNoDataContext>.Remove(phone);
                Factory<calviNoDataContext>.SubmitChanges();


                List<BO_PersonPhone> l = new List<BO_PersonPhone>();

                foreach (PersonPhone personPhone in currentAgent.ContactablePersonForSite(SiteId).PersonPhones)
                {
                    l.Add(BO_PersonPhone.PersonPhoneToBO(personPhone));
                }

                ViewState["listBoPersonPhone"] = l;

                rptContactPhones.DataSource = l;
                rptContactPhones.DataBind();
            }
            else
            {
                RepeaterItem ri = (RepeaterItem)((LinkButton)sender).Parent;
                Repeater rpt = (Repeater)ri.Parent;

                List<BO_PersonPhone> l = new List<BO_PersonPhone>();

                foreach (RepeaterItem itm in rpt.Items)
                {
                    if (itm.ItemIndex != ri.ItemIndex)
                    {
                        BO_PersonPhone obj = (BO_PersonPhone)itm.DataItem;

                        if (obj == null)
                        {
                            obj = new BO_PersonPhone();
                            obj.Id = 0;
                        }

                        HiddenField hidId = (HiddenField)itm.FindControl("hidId");
                        HiddenField hidImportedFromMlsId = (HiddenField)itm.FindControl("hidImportedFromMlsId");
                        CheckBox chkShowOnline = (CheckBox)itm.FindControl("chkShowOnline");
                        DropDownList ddlPhoneType = (DropDownList)itm.FindControl("ddlPhoneType");
                        TextBox txtLocalNumber = (TextBox)itm.FindControl("txtLocalNumber");

                        if (!string.IsNullOrEmpty(hidId.Value)) obj.Id = int.Parse(hidId.Value);
                        else
                            obj.Id = 0;

                        obj.LocalNumber = txtLocalNumber.Text;
                        if (!string.IsNullOrEmpty(hidImportedFromMlsId.Value))
                            obj.ImportedFromMlsId = int.Parse(hidImportedFromMlsId.Value);
                        obj.ShowOnline = chkShowOnline.Checked;
                        obj.PersonPhoneType = ddlPhoneType.SelectedValue.ToString();
                        l.Add(obj);

                    }
                }

                rptContactPhones.DataSource = l;
                rptContactPhones.DataBind();
            }
        }
        #endregion
     
        #endregion

        #region Control methods

        #region Contact Information
        /// <summary>
        /// Syncs the agent's site phones with the JSON list posted in hidAgentPhonesJson. In the
        /// first pass, each entry with a number updates the phone with its id, or for id 0 creates
        /// one linked to the contact record; the saved id is written back into the entry. In the
        /// second pass, for saved agents only, every stored phone whose id is missing from the list
        /// is deleted. An empty field skips both passes.
        /// </summary>
        private void UpdatePhoneNumbers()
        {
            var jsonListPhones = "hidAgentPhonesJson".GetValue<string>(this);

            if (!string.IsNullOrEmpty(jsonListPhones)) {
                var agentPhones = JsonConvert.DeserializeObject<List<BO_PersonPhone_JSON>>(jsonListPhones);

                foreach (var apj in agentPhones) {
                    if (!string.IsNullOrEmpty(apj.LocalNumber)) {
                        Phone phone;
                        int cp = 0;
                        // A missing or non-numeric id gives 0, which means a new phone.
                        int.TryParse(apj.Id, out cp);

                        if (cp != 0) {
                            var ownPhone = currentAgent.Person.ContactablePerson.Where(person => person.SiteId == SiteId).FirstOrDefault().PersonPhones
                                .FirstOrDefault(pp => pp.Phone != null && pp.Phone.Id == cp);
                            // Ids that are not among this agent's phones are skipped, so a posted
                            // id can only change a phone the agent already has.
                            if (ownPhone == null)
                                continue;
                            phone = ownPhone.Phone;
                        }
                        else {
                            phone = new Phone();
                            currentAgent.Person.ContactablePerson.Where(person => person.SiteId == SiteId).FirstOrDefault().PersonPhones
                                .Add(new PersonPhone { Phone = phone });
                        }

                        phone.LocalNumber = apj.LocalNumber.Trim();
                        phone.PhoneType = Utils.GetPhoneTypeForValue(apj.PersonPhoneType);
                        phone.ShowOnline = apj.ShowOnline;
                        Phone.SaveOrUpdate(phone);

                        // Writing the saved id back lets the second pass recognise this phone as
                        // kept.
                        apj.Id = phone.Id.ToString();
                    }
                }

                if (currentAgent.Id != 0) {
                    var deletedList = new List<int>();
                    foreach (var pp in currentAgent.Person.ContactablePerson.Where(person => person.SiteId == SiteId).FirstOrDefault().PersonPhones) {
                        // The flag stays true when no posted entry carries this phone's id, and
                        // that marks the row for deletion. For example, with stored phones 10 and
                        // 11 and only 10 posted, 11 is deleted. An entry whose number was blanked
                        // keeps its id, so that phone is neither updated nor deleted.
                        var itemExists = true;

                        var oldLocalNumber = pp.Phone.LocalNumber;
                        var oldPPId = pp.PhoneId.ToString();
                        var oldPhoneType = pp.Phone.PhoneType;

                        foreach (var apj in agentPhones) {
                            if (!string.IsNullOrEmpty(apj.Id) && apj.Id != "0" && oldPPId.Equals(apj.Id)) {
                                itemExists = false;
                                break;
                            }
                        }

                        if (itemExists) {
                            deletedList.Add(pp.Id);
                        }
                    }

                    // Deletion happens after the scan, because deleting inside it would change the
                    // collection being enumerated.
                    foreach (var itemId in deletedList) {
                        ContactablePerson.DeletePersonPhone(currentAgent.Person.ContactablePerson.Where(person => person.SiteId == SiteId).FirstOrDefault(), itemId);
                    }
                }
            }
        }

        /// <summary>
        /// The same two-pass sync as UpdatePhoneNumbers, applied to emails from hidAgentEmailsJson.
        /// </summary>
        private void UpdateEmails()
        {
            var jsonListEmails = "hidAgentEmailsJson".GetValue<string>(this);

            if (!string.IsNullOrEmpty(jsonListEmails)) {
                var agentEmails = JsonConvert.DeserializeObject<List<BO_PersonEmail_JSON>>(jsonListEmails);

                foreach (var aej in agentEmails) { 
                    if (!string.IsNullOrEmpty(aej.EmailAddress)) {
                        Email email;
                        int ce = 0;
                        int.TryParse(aej.Id, out ce);

                        if (ce != 0) {
                            var ownEmail = currentAgent.Person.ContactablePerson.Where(person => person.SiteId == SiteId).FirstOrDefault().PersonEmails
                                .FirstOrDefault(pe => pe.Email != null && pe.Email.Id == ce);
                            if (ownEmail == null)
                                continue;
                            email = ownEmail.Email;
                        }
                        else {
                            email = new Email();
                            currentAgent.Person.ContactablePerson.Where(person => person.SiteId == SiteId).FirstOrDefault().PersonEmails
                                .Add(new PersonEmail { Email = email});
                        }

                        email.EmailAddres = aej.EmailAddress.Trim();
                        email.EmailType = Utils.GetEmailTypeForValue(aej.PersonEmailType);
                        email.ShowOnline = aej.ShowOnline;
                        Email.SaveOrUpdate(email);

                        aej.Id = email.Id.ToString();
                    }
                }

                var deletedList = new List<int>();

                if (currentAgent.Id != 0) {
                    foreach (var pe in currentAgent.Person.ContactablePerson.Where(person => person.SiteId == SiteId).FirstOrDefault().PersonEmails) {
                        // Emails of type InternalUse are never removed by the sync, even when the
                        // posted list omits them.
                        if (pe.Email.EmailType == EmailType.InternalUse)
                            continue;

                        var itemExists = true;
                        var oldEmailAddress = pe.Email.EmailAddres;
                        var oldPEId = pe.EmailId.ToString();
                        var oldEmailType = pe.Email.EmailType;

                        foreach (var aej in agentEmails) { 
                            if (!string.IsNullOrEmpty(aej.Id) && aej.Id != "0" && oldPEId.Equals(aej.Id)) {
                                itemExists = false;
                                break;
                            }
                        }

                        if (itemExists) {
                            deletedList.Add(pe.Id);
                        }
                    }

                    foreach (var itemId in deletedList) {
                        ContactablePerson.DeletePersonEmail(currentAgent.Person.ContactablePerson.Where(person => person.SiteId == SiteId).FirstOrDefault(), itemId);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Binds the offices.
        /// </summary>
        private void BindOffices()
        {
            if (ddlOffices != null)
            {
                // Offices come from the list named in the DefaultOffices site setting; Id is the
                // value lnkSave_Click parses.
                var l = Office.GetOffices(Setting.SiteSettings(SiteId).Key("DefaultOffices"));
                ddlOffices.DataSource = l;
                ddlOffices.DataTextField = "OfficeName";
                ddlOffices.DataValueField = "Id";
                ddlOffices.DataBind();
            }
        }

        private bool HasAdminRights(int memberId)
        {
            // True only when an agent-manager edits the agent record that is their own member.
            if (AdministrationModule.LoggedUser.IsInRole(PermissionLevel.AgentManagementRights)
                && currentAgent.Id == memberId)
                return true;
            return false;
        }

        /// <summary>
        /// Binds the rights.
        /// </summary>
        private void BindRights(int memberId)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            // Lists groups marked ShowInAgentPage in Weight order. The group named Admin Rights is
            // offered only to super admins, or to agent-managers editing their own record.
            var list = Group.List().Where(g => g.ShowInAgentPage).OrderBy(g => g.Weight).ToList();
            if (!AdministrationModule.LoggedUser.IsInRole(PermissionLevel.SuperAdminRights) && !HasAdminRights(memberId))
                list.Remove(Group.GetByGroupName("Admin Rights"));

            foreach (Group g in list)
            {
                // Keys are group ids and text is the localized group name; both rights dropdowns
                // share this data.
                data.Add(g.Id.ToString(), syriVoResourceManager.GetString("Groups", g.Name));
            }

            if (ddlRights != null)
            {
                ddlRights.DataSource = data;
                ddlRights.DataTextField = "Value";
                ddlRights.DataValueField = "Key";
                ddlRights.DataBind();
            }

            if (ddlCreateAccountRights != null)
            {
                ddlCreateAccountRights.DataSource = data;
                ddlCreateAccountRights.DataTextField = "Value";
                ddlCreateAccountRights.DataValueField = "Key";
                ddlCreateAccountRights.DataBind();
            }

        }

        /// <summary>
        /// Binds the titles.
        /// </summary>
        private void BindTitles()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            int result = 0;
            int? mlsId = null;
            // DefaultMLSId narrows the titles, and a missing or non-numeric setting passes null. A
            // setting of 7 gives mlsId 7, while abc gives null.
            string mls = Setting.SiteSettings(CurrentSite.Id, "DefaultMLSId");
            if (mls != null)
            {
                if (Int32.TryParse(mls, out result))
                {
                    mlsId = result;
                }
            }

            var list = Title.ListNames(SiteId, mlsId);
            foreach (string t in list)
            {
                // Title names are the values, matching what Page_Load selects and what
                // lnkSave_Click looks up by name.
                data.Add(t, syriVoResourceManager.GetTitleString(t).ToString());
            }

            if (ddlTitles != null)
            {
                ddlTitles.DataSource = data;
                ddlTitles.DataTextField = "Value";
                ddlTitles.DataValueField = "Key";
                ddlTitles.DataBind();
                // The blank first item is added after binding so that no title can be chosen;
                // saving it falls back to the Agent title.
                ddlTitles.Items.Insert(0, new ListItem("", ""));
            }
        }

        /// <summary>
        /// Binds the languages.
        /// </summary>
        private void BindLanguages()
        {
            if (chkLanguagesList != null)
            {
                // Name serves as both text and value, and CheckLanguages and GetLanguages match on
                // the text.
                var l = Aux.List<Languages>(null, SiteId);
                chkLanguagesList.DataSource = l;
                chkLanguagesList.RepeatColumns = 4;
                chkLanguagesList.DataTextField = "Name";
                chkLanguagesList.DataValueField = "Name";
                chkLanguagesList.DataBind();
            }

            if (rptLanguages != null)
            {
                var l = Aux.List<Languages>(null, SiteId);
                rptLanguages.DataSource = l;
                rptLanguages.DataBind();
            }
        }

        /// <summary>
        /// Binds the designations.
        /// </summary>
        private void BindDesignations()
        {
            var list = Designation.GetDesignationsForSite(SiteId);

            // With no designations, the two table rows are hidden, provided both rows exist in the
            // markup; otherwise the repeater is bound.
            if (list.Count == 0 && trDesignationsHeader != null && trDesignations != null)
            {
                trDesignationsHeader.Visible = false;
                trDesignations.Visible = false;
            }
            else
            {
                if (rptDesignations != null)
                {
                    rptDesignations.DataSource = list;
                    rptDesignations.DataBind();
                }
            }
        }

        /// <summary>
        /// Checks the languages a agent speaks.
        /// </summary>
        /// <param name="languages">The languages.</param>
        private void CheckLanguages(string languages)
        {
            if (chkLanguagesList != null)
            {
                if (!string.IsNullOrEmpty(languages))
                {
                    // Splits on commas, trims only leading spaces, then matches item text exactly
                    // and case-sensitively. For "English, Spanish" both items are ticked, but a
                    // trailing space after a name would prevent its match.
                    string[] languagesList = languages.Split(new[] { ',' });
                    for (int i = 0; i < languagesList.Length; i++)
                    {
                        foreach (ListItem itm in chkLanguagesList.Items)
                        {
                            if (itm.Text.Equals(languagesList[i].TrimStart(new[] { ' ' })))
                            {
                                itm.Selected = true;
                            }
                        }
                    }
                }
            }

            if (rptLanguages != null)
            {
                if (!string.IsNullOrEmpty(languages))
                {
                    string[] languagesList = languages.Split(new char[] { ',' });
                    for (int i = 0; i < languagesList.Length; i++)
                    {
                        foreach (RepeaterItem itm in rptLanguages.Items)
                        {
                            if (itm.ItemType == ListItemType.Item || itm.ItemType == ListItemType.AlternatingItem)
                            {
                                CheckBox chkLanguage = itm.FindControl("chkLanguage") as CheckBox;
                                Label lblLanguage = itm.FindControl("lblLanguage") as Label;
                                if (lblLanguage.Text.Equals(languagesList[i].TrimStart(new[] { ' ' })))
                                {
                                    chkLanguage.Checked = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the selected languages for this agent.
        /// </summary>
        /// <returns></returns>
        private string GetLanguages()
        {
            string result = string.Empty;
            if (chkLanguagesList != null)
            {
                foreach (ListItem itm in chkLanguagesList.Items)
                {
                    if (itm.Selected)
                    {
                        // Joins with a bare comma, so ticking English and French gives
                        // English,French, which CheckLanguages splits back.
                        if (result.Length == 0)
                            result += itm.Text;
                        else
                            result += string.Format(",{0}", itm.Text);
                    }
                }
            }

            // When the markup has both controls, the repeater's ticks are appended after the
            // CheckBoxList's.
            if (rptLanguages != null)
            {
                foreach (RepeaterItem itm in rptLanguages.Items)
                {
                    if (itm.ItemType == ListItemType.Item || itm.ItemType == ListItemType.AlternatingItem)
                    {
                        CheckBox chkLanguage = itm.FindControl("chkLanguage") as CheckBox;
                        Label lblLanguage = itm.FindControl("lblLanguage") as Label;
                        if (chkLanguage.Checked)
                        {
                            if (result.Length == 0)
                                result += lblLanguage.Text;
                            else
                                result += string.Format(",{0}", lblLanguage.Text);
                        }
                    }
                }
            }
            return result;
        }

        private bool ShowSoldTab
        {
            get
            {
                bool result = false;

                var setting = Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("ActivateAgentSoldTab");

                // Requires the exact, case-sensitive value On; any other value, or none, hides the
                // sold tab.
                if (!string.IsNullOrEmpty(setting) && setting.Equals("On"))
                {
                    result = true;
                }

                return result;
            }
        }

        /// <summary>
        /// Filled by the cmsUser getter and by SaveCMSUser, and read by the rights preselect and
        /// the group sync.
        /// </summary>
        private UserSite agentUserSite { get; set; }
        /// <summary>
        /// Queried again on every read; nothing is cached.
        /// </summary>
        private MemberUser memberUser { get { return MemberUser.GetByMemberId(currentAgent.Id,SiteId); } }
        /// <summary>
        /// Gets the CMS User.
        /// </summary>
        /// <value>The CMS User.</value>
        private User cmsUser
        {
            get
            {
                // Each read runs the lookups again and resets agentUserSite, to null when the
                // user-site row is missing. Null is returned when the agent has no link or no user
                // site.
                if (memberUser != null && memberUser != null)
                {
                    var user = UserSite.GetUserSiteById(memberUser.UserId);
                    agentUserSite = user;
                    if (user != null)
                    {
                        agentUserSite = user;
                        return user.User;
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Checks the rights.
        /// </summary>
        private void CheckRights(int memberId)
        {
            // An unsaved agent requires AgentPageCreateRights. For a saved agent, the EditAgents
            // rule is evaluated when the logged user's member id is not 0, and
            // InvalidRequestOrAccessDenied handles a failed check.
            if (currentAgent.Id.Equals(0))
            {
                if (!HasAccess(PermissionLevel.AgentPageCreateRights)) InvalidRequestOrAccessDenied();
            }
            else
            {
                if (!memberId.Equals(0))
                {
                    if (!AdministrationAgentsModule.EditAgents.Evaluate(currentAgent, currentAgent.GetType()))
                    {
                        InvalidRequestOrAccessDenied();
                    }
                }
            }
        }

        #endregion

        #region Properties

        public override PermissionLevel Role
        {
            get
            {
                // The permission level this module reports through Role.
                return PermissionLevel.AgentEditRights;
            }
        }

        protected string SortItemsData
        {
            get
            {
                // Query-string values are passed through raw and are null when absent; they serve
                // to rebuild the list URL on cancel.
                return Request.QueryString["SortItemsData"];
            }
        }

        protected string OfficeId
        {
            get
            {
                return Request.QueryString["OfficeId"];
            }
        }

        protected string SearchForText
        {
            get
            {
                return Request.QueryString["SearchForText"];
            }
        }

        protected string PageSize
        {
            get
            {
                return Request.QueryString["PageSize"];
            }
        }

        protected string PageIndex
        {
            get
            {
                return Request.QueryString["PageIndex"];
            }
        }

        protected bool UseAgentTestimonials {
            get {
                var useAgentTestimonials = false;
                // bool.TryParse accepts true or false in any letter case; anything else, or a
                // missing setting, counts as false.
                if (bool.TryParse(Setting.SiteSettings(SiteId).Key("UseAgentTestimonials"), out useAgentTestimonials))
                    return useAgentTestimonials;

                return useAgentTestimonials;
            }
        }

        protected bool EnableYouTubeReviews {
            get {
                // Only the exact text On enables it.
                return "On".Equals(Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("EnableYouTubeReviews"));
            }
        }

        protected bool EnableZillowReviews {
            get {
                return "On".Equals(Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("EnableZillowReviews"));
            }
        }
        #endregion

        #region Upload

        /// <summary>
        /// Gets the ID of the selected ResourceId.
        /// </summary>
        private int ResourceId
        {
            get
            {
                // Stored in view state so that the picked or uploaded picture survives postbacks;
                // 0 means none.
                if(this.ViewState["ResourceId"]!=null) return (int)this.ViewState["ResourceId"];
                else return 0;
            }
            set
            {
                this.ViewState["ResourceId"] = value;
            }

        }

        /// <summary>
        /// Gets the name of the physical file for the current selected ResourceId.
        /// </summary>
        private string MediaFileName
        {
            get
            {
                // Stays empty until ProcessUploadFile records a file name for a saved agent.
                if (this.ViewState["MediaFileName"] != null) return (string)this.ViewState["MediaFileName"];
                else return string.Empty;
            }
            set
            {
                this.ViewState["MediaFileName"] = value;
            }
        }

        /// <summary>
        /// Copies the file received by the upload controller into the given resource and saves it,
        /// converting PNG images to JPEG.
        /// </summary>
        /// <param name="uploadedFile">The uploaded file.</param>
        void UploadFile(Resource uploadedFile)
        {
            // The upload controller's status names the file the upload control stored. A missing
            // or unconvertible identifier leaves fileId at 0, and then nothing happens.
            DJUploadController controller = DJUploadController.GetController(Page);

            ObjectDumper.Debug(string.Format("controller.Status --> {0}; CurrentFileIdentifier --> {1}", 
                controller.Status, controller.Status.CurrentFileIdentifier));

            int fileId = 0;

            try
            {
                fileId = Convert.ToInt32(controller.Status.CurrentFileIdentifier);
            }
            catch
            {
                fileId = 0;
            }

            if (fileId != 0)
            {
                try
                {
                    Files.Data.Entities.UploadedFile submitedFile = Files.Data.Entities.UploadedFile.GetById(fileId);
                    if (submitedFile != null)
                    {
                        // Copies the uploaded file's metadata and content onto the given resource,
                        // which may be the agent's existing one being overwritten.
                        uploadedFile.Size = controller.Status.TotalSize;
                        uploadedFile.FileName = submitedFile.FileName;
                        uploadedFile.MimeType = submitedFile.ContentType;
                        uploadedFile.ContentType = uploadedFile.FileContentType(submitedFile.ContentType);
                        uploadedFile.Uploaded = DateTime.Now;
                        uploadedFile.UploadedById = AdministrationModule.CurrentUser.CurrentUser.Id;
                        uploadedFile.FileContent = submitedFile.FileContents;

                        // PNG uploads are re-encoded as JPEG through System.Drawing and their MIME
                        // type is switched, so the stored content and type are JPEG; other types
                        // are kept as uploaded.
                        if (uploadedFile.MimeType == "image/png") {
                            MemoryStream mem = new MemoryStream(submitedFile.FileContents.ToArray());
                            System.Drawing.Image png = System.Drawing.Image.FromStream(mem);

                            MemoryStream jpegToSave = new MemoryStream();
                            png.Save(jpegToSave, System.Drawing.Imaging.ImageFormat.Jpeg);
                            png.Dispose();
                            mem.Close();
                            mem.Dispose();

                            uploadedFile.FileContent = new Binary(jpegToSave.ToArray());
                            uploadedFile.MimeType = "image/jpeg";

                            jpegToSave.Close();
                            jpegToSave.Dispose();
                        }

                        uploadedFile.Save();
                        // The saved id becomes the pending ResourceId, and the temporary upload
                        // record is deleted afterwards.
                        ResourceId = uploadedFile.Id;

                        submitedFile.Delete();
                    }
                }
                catch(Exception ex)
                {
                    ObjectDumper.Error(ex);
                }
            }
        }

        /// <summary>
        /// Saves the selected image if the user saves.
        /// </summary>
        private void ProcessUploadFile()
        {
            ObjectDumper.Debug(string.Format("{0} --> start uploading file", DateTime.Now));

            try
            {
                DJUploadController controller = DJUploadController.GetController(Page);
                // No selected file means no change to the picture.
                int fileId = Convert.ToInt32(controller.Status.CurrentFileIdentifier);

                // (if no file selected, do nothing on save)
                if (fileId == 0)
                    return;

                // The agent's existing resource is reused when its Media points to one, so the
                // upload replaces that file; otherwise a new resource is made.
                Resource resource = new Resource();

                if (currentAgent.ContactablePersonForSite(SiteId).Media != null) {
                    if (currentAgent.ContactablePersonForSite(SiteId).Media.ResourceId.HasValue) {
                        resource = Resource.GetById(currentAgent.ContactablePersonForSite(SiteId).Media.ResourceId.Value);
                    }
                }

                // Pictures are filed under the site's image category, created as Agents when
                // missing, and a subfolder named after the agent's full name. Agents with
                // identical full names share one subfolder.
                ResourceCategory categoryAgent = ResourceCategory.SelResourceCategoryByType(ResourceCategoryTypes.IMAGE, SiteId);

                if (categoryAgent == null) {
                    categoryAgent = Factory<DataCMSDataContext>.GetNewEntity<ResourceCategory, int>();
                    categoryAgent.CategoryType = CategoryType.Image;
                    categoryAgent.CategoryName = "Agents";
                    categoryAgent.IsLocked = true;
                    categoryAgent.SiteId = SiteId;
                    categoryAgent.CreatedById = AdministrationModule.CurrentUser.CurrentUser.Id;
                }

                ResourceCategory subCategoryAgent = categoryAgent.Subfolders
                    .Where(s => s.CategoryName.Equals(currentAgent.Person.FullName)).FirstOrDefault();

                if (subCategoryAgent == null) {

                    subCategoryAgent = Factory<DataCMSDataContext>.GetNewEntity<ResourceCategory, int>();
                    subCategoryAgent.CategoryType = CategoryType.Image;
                    subCategoryAgent.CategoryName = currentAgent.Person.FullName;
                    subCategoryAgent.RootFolder = categoryAgent;
                    subCategoryAgent.IsLocked = true;
                    subCategoryAgent.SiteId = SiteId;
                    subCategoryAgent.CreatedById = AdministrationModule.CurrentUser.CurrentUser.Id;

                }

                resource.ResourceCategory = subCategoryAgent;
                // UploadFile fills and saves the resource and sets ResourceId, which the URL below
                // uses.
                UploadFile(resource);

                //	Image relative path
                var mediaUrl = string.Format("{0}GetImageJpeg.ashx?FileId={1}",
                    Setting.SiteSettings(RewriteUrlHelper.SiteID, "FilesUrlBase"), ResourceId);

                // Only saved agents get Media linked here, and both data contexts are submitted.
                // For an unsaved agent, the picture stays pending in ResourceId until
                // lnkSave_Click applies it.
                if (currentAgent.Id != 0) {
                   
                    //	Save this as Media
                    if (ResourceId != 0) {
                        MediaFileName = resource.FileName;
                        ResourceId = resource.Id;

                        "imgAgentPicture".SetValue(this, string.Format("{0}GetImageJpeg.ashx?FileId={1}",
                            Setting.SiteSettings(RewriteUrlHelper.SiteID, "FilesUrlBase"), ResourceId));

                        var personObj = currentAgent.ContactablePersonForSite(SiteId);
                        // Media is created when missing and marked Internal, which lets Page_Load
                        // offer the delete link next time.
                        personObj.Media = personObj.Media ?? new Media();
                        personObj.Media.MediaUrl = mediaUrl;
                        personObj.Media.MediaFileName = MediaFileName;
                        personObj.Media.ResourceId = ResourceId;
                        personObj.Media.MediaSource = MediaSource.Internal;

                        Factory<DataCMSDataContext>.SubmitChanges();
                        Factory<calviNoDataContext>.SubmitChanges();
                    }
                }

                "imgAgentPicture".SetValue(this, mediaUrl);
                "lnkDeletePhoto".Show(this);
                "lnkUpload".SetValue(this, syriVoResourceManager.GetString("Administration_Agents", "Change_Image"));
            }
            catch (Exception ex)
            {
                ObjectDumper.Error(ex);
                // On failure, the end-of-upload debug line is not written.
                return;
            }

            ObjectDumper.Debug(string.Format("{0} --> end uploading file", DateTime.Now));
        }

        /// <summary>
        /// Handles the click event of the Upload button of the fuMain control
        /// by saving the agent.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void UploadFile(object sender, EventArgs e)
        {
            // Pressing upload runs the full save, so the picture and every other field on the form
            // are saved together.
            lnkSave_Click(sender, e);
        }

        #endregion

       

        
    }
}
