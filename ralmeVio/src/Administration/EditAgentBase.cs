/*
 * Edits one agent for the current site, together with its per-site contact data, picture,
 * biographies, designations and optional CMS login account. Page_Load reloads the agent from
 * AgentId on every request and checks access. On the first request it also binds the lookup lists,
 * fills the form and picks which panels show from the logged user's roles. lnkSave_Click first
 * runs ProcessUploadFile so a freshly uploaded picture gets a resource id, then writes the form
 * back, saves the agent and creates, updates or deletes its CMS user through SaveCMSUser. The
 * email and phone repeaters are rebuilt from their own posted rows when rows are added or removed,
 * and ResourceId and MediaFileName carry the picture across postbacks in view state.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.DataContext;
using ralmeVio.Data.Entities;
using ralmeVio.Files.Data.Entities;
using darrenjohnstone.net.FileUpload;
using ralmeVio.DataCore;
using System.Collections.Generic;
using System.Globalization;
using ralmeVio.Web;
using ralmeVio.CMS.Data.DataContext;
using ralmeVio.CMS;

namespace ralmeVio.Administration
{
    /// <summary>
    /// Abstract, so it is used through derived types. Every control it touches is looked up by ID
    /// at run time, so the markup must use exactly the IDs named in this class.
    /// </summary>
    public abstract class EditAgentBase : AdministrationAgentsModule
    {
        /// <summary>
        /// Reports the AGENTS permission level as the role this module belongs to.
        /// </summary>
        public override ralmeVio.CMS.PermissionLevel Role
        {
            get { return CMS.PermissionLevel.AGENTS; }
        }

        #region Properties

        /// <summary>
        /// Each of these properties runs FindControl on every read and, because of the as cast,
        /// yields null when the ID is missing or the control has another type. The Bind methods
        /// check for null, but Page_Load and the event handlers use ddlOffices, ddlTitles, the
        /// repeaters and lnkWebsite directly and expect them to exist.
        /// </summary>
        private DropDownList ddlOffices { get { return FindControl("ddlOffices") as DropDownList; } }
        private DropDownList ddlRights { get { return FindControl("ddlRights") as DropDownList; } }
        private HtmlAnchor lnkEditRights { get { return FindControl("lnkEditRights") as HtmlAnchor; } }
        private DropDownList ddlTitles { get { return FindControl("ddlTitles") as DropDownList; } }
        private CheckBox chkUseExternalWebsite { get { return FindControl("chkUseExternalWebsite") as CheckBox; } }
        private CheckBoxList chkLanguagesList { get { return FindControl("chkLanguagesList") as CheckBoxList; } }
        private Repeater rptLanguages { get { return FindControl("rptLanguages") as Repeater; } }

        /// <summary>
        /// Page_Load sets this upload control's invalid-extension message on every request,
        /// postbacks included, so the control must be present.
        /// </summary>
        private DJFileUpload fuMain { get { return FindControl("fuMain") as DJFileUpload; } }
        private Repeater rptContactEmails
        { get { return FindControl("rptContactEmails") as Repeater; } }
        private Repeater rptContactPhones
        { get { return FindControl("rptContactPhones") as Repeater; } }
        private Repeater rptDesignations
        { get { return FindControl("rptDesignations") as Repeater; } }
        private HyperLink lnkWebsite { get { return FindControl("lnkWebsite") as HyperLink; } }
        /// <summary>
        /// These two rows are hidden together by BindDesignations when the site has no
        /// designations.
        /// </summary>
        private HtmlTableRow trDesignationsHeader { get { return FindControl("trDesignationsHeader") as HtmlTableRow; } }
        private HtmlTableRow trDesignations { get { return FindControl("trDesignations") as HtmlTableRow; } }
        
        /// <summary>
        /// Used by the separate create-account flow; BindRights fills ddlCreateAccountRights from
        /// the same source as ddlRights.
        /// </summary>
        private LinkButton lnkCreateAccount { get { return FindControl("lnkCreateAccount") as LinkButton; } }
        private DropDownList ddlCreateAccountRights { get { return FindControl("ddlCreateAccountRights") as DropDownList; } }

        /// <summary>
        /// Fills the office list from the offices named by the site's DefaultOffices setting. The
        /// value field is the office Id, which lnkSave_Click parses back with int.Parse.
        /// </summary>
        private void BindOffices()
        {
            if (ddlOffices != null)
            {
                List<Office> offices = Office.GetOffices(Setting.SiteSettings(SiteId).Key("DefaultOffices"));

                ddlOffices.DataSource = offices;
                ddlOffices.DataTextField = "OfficeName";
                ddlOffices.DataValueField = "Id";
                ddlOffices.DataBind();
            }

        }
        /// <summary>
        /// Returns true exactly when the logged user is in SUPERVISOR_LEVEL. BindRights uses it to
        /// decide whether the "Admin Rights" group stays in the list.
        /// </summary>
        private bool HasAdminRights(int memberId)
        {
            if (AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.SUPERVISOR_LEVEL))
                return true;
            else
                return false;

        }
        /// <summary>
        /// Builds the rights list from every group flagged ShowInAgentPage. Each group is keyed by
        /// its Id as a string and shown under its localized name from the "Groups" resource set,
        /// and the same dictionary feeds both rights drop-downs.
        /// </summary>
        private void BindRights(int memberId)
        {
            Dictionary<string, string> source = new Dictionary<string, string>();
            List<ralmeVio.CMS.Data.Entities.Group> groups = ralmeVio.CMS.Data.Entities.Group.List().Where(g => g.ShowInAgentPage).ToList();
            // The "Admin Rights" group stays only for administrators or supervisors and is removed
            // for everyone else. Removal goes through the entity fetched by name, so it only takes
            // effect when that entity matches an element of the list.
            if (!AdministrationModule.LoggedUser.IsInRole(ralmeVio.CMS.PermissionLevel.ADMINISTRATOR_LEVEL) && !HasAdminRights(memberId))
                groups.Remove(ralmeVio.CMS.Data.Entities.Group.GetByGroupName("Admin Rights"));
            foreach (ralmeVio.CMS.Data.Entities.Group group in groups)
            {
                // Page_Load and SaveCMSUser turn the key back into a group id with int.TryParse.
                source.Add(group.Id.ToString(), syriVoResourceManager.GetString("Groups", group.Name));
            }
                
            
            

            if (ddlRights != null)
            {
                ddlRights.DataSource = source;
                ddlRights.DataTextField = "Value";
                ddlRights.DataValueField = "Key";
                ddlRights.DataBind();
            }
            if (ddlCreateAccountRights != null)
            {
                ddlCreateAccountRights.DataSource = source;
                ddlCreateAccountRights.DataTextField = "Value";
                ddlCreateAccountRights.DataValueField = "Key";
                ddlCreateAccountRights.DataBind();
            }
        }

        /// <summary>
        /// Fills the title list with the site's title names, narrowed by the DefaultMLSId site
        /// setting when that parses as an int. For example, "7" passes MLS id 7, while a missing
        /// value or "abc" passes null.
        /// </summary>
        private void BindTitles()
        {
            Dictionary<string, string> source = new Dictionary<string, string>();
            int MlsId = 0;
            int? MlsId2 = null;
            string sMlsId = Setting.SiteSettings(CurrentSite.Id, "DefaultMLSId");
            if (sMlsId != null)
            {
                if (int.TryParse(sMlsId, out MlsId))
                {
                    MlsId2 = MlsId;
                }
            }
            // MlsId2 stays null unless parsing succeeded, so Title.ListNames gets either a real id
            // or null and never the 0 left in MlsId by a failed parse.
            List<string> titles = Title.ListNames(SiteId, MlsId2);
            
            foreach (string title in titles)
            {
                // The raw title name is the value and the localized text is only for display.
                // Page_Load selects by Title.TitleName and lnkSave_Click looks the title up by the
                // selected value.
                source.Add(title, syriVoResourceManager.GetTitleString(title).ToString());
            }
            
            if (ddlTitles != null)
            {
                ddlTitles.DataSource = source;
                ddlTitles.DataTextField = "Value";
                ddlTitles.DataValueField = "Key";
                ddlTitles.DataBind();
                // A blank first item is inserted after DataBind, so "no title" can be chosen. When
                // no title matches the selection, lnkSave_Click falls back to the "Agent" title.
                ddlTitles.Items.Insert(0, new ListItem("", ""));
            }

            
        }

        /// <summary>
        /// Supports either of two language controls: a four-column check box list, where the name
        /// serves as both text and value, or a repeater with a check box and label per row. Each
        /// control fetches its own copy of the site's Languages list.
        /// </summary>
        private void BindLanguages()
        {
            if (chkLanguagesList != null)
            {
                IEnumerable<Languages> languages = Aux.List<Languages>(null, SiteId);
                chkLanguagesList.DataSource = languages;
                chkLanguagesList.RepeatColumns = 4;
                chkLanguagesList.DataTextField = "Name";
                chkLanguagesList.DataValueField = "Name";
                chkLanguagesList.DataBind();

            }
            if (rptLanguages != null)
            {
                IEnumerable<Languages> languages2 = Aux.List<Languages>(null, SiteId);
                rptLanguages.DataSource = languages2;
                rptLanguages.DataBind();
            }
        }

        /// <summary>
        /// Hides both designation rows only when the site has no designations and both rows exist.
        /// Otherwise the repeater is bound, even with an empty list.
        /// </summary>
        private void BindDesignations()
        {
            List<Designation> list = Designation.GetDesignationsForSite(SiteId);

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
        /// Ticks the languages stored in the agent's comma-separated string. "English, Spanish"
        /// splits into "English" and " Spanish", and TrimStart turns the second into "Spanish".
        /// Matching is exact and case-sensitive, and trailing spaces are not removed.
        /// </summary>
        private void CheckLanguages(string languages)
        {
            if (chkLanguagesList != null)
            {
                if (!string.IsNullOrEmpty(languages))
                {
                    string[] answers = languages.Split(',');
                    for (int i = 0; i < answers.Length; i++)
                    {
                        foreach (ListItem item in chkLanguagesList.Items)
                        {
                            if (item.Text.Equals(answers[i].TrimStart(' ')))
                            { item.Selected = true; }
                        }
                    }

                }
            }
            if (rptLanguages != null)
            {
                if (!string.IsNullOrEmpty(languages))
                {
                    string[] answers = languages.Split(',');
                    for (int i = 0; i < answers.Length; i++)
                    {
                        foreach (RepeaterItem item in rptLanguages.Items)
                        {
                            // Only data rows carry chkLanguage and lblLanguage; header and footer
                            // rows are skipped, and data rows are expected to contain both
                            // controls.
                            if (item.ItemType == ListItemType.Item || item.ItemType == ListItemType.AlternatingItem)
                            {
                                CheckBox chkLanguage = item.FindControl("chkLanguage") as CheckBox;
                                Label lblLanguage = item.FindControl("lblLanguage") as Label;
                                if (lblLanguage.Text.Equals(answers[i].TrimStart(' ')))
                                { chkLanguage.Checked = true; }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Joins the ticked language names with a comma and no space, so ticking "English" and
        /// "Spanish" gives "English,Spanish" and ticking nothing gives an empty string. Both
        /// controls append to the same string.
        /// </summary>
        private string GetLanguages()
        {
            string answer = string.Empty;
            if (chkLanguagesList != null)
            {

                foreach (ListItem item in chkLanguagesList.Items)
                {
                    if (item.Selected)
                    {
                        if (answer.Length == 0)
                            answer += item.Text;
                        else
                            answer += string.Format(",{0}", item.Text);
                    }
                }

            }
            if (rptLanguages != null)
            {
              
                foreach (RepeaterItem item in rptLanguages.Items)
                {
                    if (item.ItemType == ListItemType.Item || item.ItemType == ListItemType.AlternatingItem)
                    {
                        CheckBox chkLanguage = item.FindControl("chkLanguage") as CheckBox;
                        Label lblLanguage = item.FindControl("lblLanguage") as Label;
                        if (chkLanguage.Checked)
                        {
                            if (answer.Length == 0)
                                answer += lblLanguage.Text;
                            else
                                answer += string.Format(",{0}", lblLanguage.Text);
                        }
                    }
                }
            }
            return answer;

        }

        /// <summary>
        /// True only when the ActivateAgentSoldTab setting of the site from RewriteUrlHelper.SiteID
        /// is exactly "On". "on", "true" or a missing value all give false.
        /// </summary>
        private bool ShowSoldTab
        {
            get
            {
                bool answer = false;

                string ActivateAgentSoldTabStr = Setting.SiteSettings(Web.RewriteUrlHelper.SiteID).Key("ActivateAgentSoldTab");


                if (!string.IsNullOrEmpty(ActivateAgentSoldTabStr) && ActivateAgentSoldTabStr.Equals("On"))
                {
                    answer = true;
                }

                return answer;
            }
        }

        #endregion

        /// <summary>
        /// Holds the agent's CMS user-site record. It is set as a side effect of reading cmsUser
        /// and by SaveCMSUser, and read by the rights loop in Page_Load and by the group sync in
        /// SaveCMSUser.
        /// </summary>
        private UserSite agentUserSite { get; set; }
        /// <summary>
        /// Looks up the link between the current agent and a CMS user for SiteId again on every
        /// read; it is null when the agent has no account.
        /// </summary>
        private MemberUser memberUser
        {
            get
            {
                return MemberUser.GetByMemberId(currentAgent.Id, SiteId);
            }
        }
        /// <summary>
        /// Every read repeats both lookups, passing memberUser.UserId as the UserSite id. It also
        /// assigns agentUserSite, so code that needs agentUserSite must read cmsUser first. It
        /// returns null when there is no link or no user site.
        /// </summary>
        private User cmsUser
        {
            get
            {
                if (memberUser != null)
                {
                    UserSite userSite = UserSite.GetUserSiteById(memberUser.UserId);
                    agentUserSite = userSite;
                    if (userSite != null)
                    {
                        agentUserSite = userSite;
                        return userSite.User;
                    }

                }
                return null;
            }
        }
        /// <summary>
        /// Gates the page. A new agent (Id 0) requires CREATE_AGENTS. For an existing agent the
        /// EditAgents condition is evaluated against the loaded agent, and only when the logged
        /// user has a member record of their own (memberId not 0).
        /// </summary>
        private void CheckRights(int memberId)
        {
            if (currentAgent.Id.Equals(0))
            {
                if (!HasAccess(CMS.PermissionLevel.CREATE_AGENTS))
                    InvalidRequestOrAccessDenied();
            }
            else
            {
                if (!memberId.Equals(0))
                {
                    // A false result from evaluating the EditAgents condition against currentAgent
                    // ends in InvalidRequestOrAccessDenied.
                    if (!ralmeVio.DataCore.QueryExtensions.Evaluate(AdministrationAgentsModule.EditAgents, currentAgent, currentAgent.GetType()))
                    {
                        InvalidRequestOrAccessDenied();
                    }
                }

            }
        }

        #region ViewState

        /// <summary>
        /// Id of the agent's picture resource, kept in view state so it survives postbacks. It
        /// defaults to 0, meaning no picture; UploadFile and Page_Load set it and picture deletion
        /// resets it.
        /// </summary>
        private int ResourceId
        {
            get
            {
                if (this.ViewState["ResourceId"] != null)
                    return (int)this.ViewState["ResourceId"];
                else
                    return 0;
            }
            set { this.ViewState["ResourceId"] = value; }
        }
        /// <summary>
        /// File name of the uploaded picture, kept in view state and copied to Media.MediaFileName
        /// on save. It defaults to an empty string.
        /// </summary>
        private string MediaFileName
        {
            get
            {
                if (this.ViewState["MediaFileName"] != null)
                    return (string)this.ViewState["MediaFileName"];
                else
                    return string.Empty;
            }
            set { this.ViewState["MediaFileName"] = value; }
        }
        #endregion

        #region QueryStrings

        /// <summary>
        /// The list page's sort, search, paging and office filter, read from the query string and
        /// passed back unchanged by lnkCancel_Click. Each may be null.
        /// </summary>
        protected string SortItemsData
        {
            get
            {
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

        #endregion

        /// <summary>
        /// Parses the UseAgentTestimonials site setting with bool.TryParse. "true" or "True" give
        /// true, while a missing value, "1" or "yes" give false, because a failed parse leaves
        /// answer false.
        /// </summary>
        protected bool UseAgentTestimonials
        {
            get
            {
                bool answer = false;
                if (bool.TryParse(ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(SiteId), "UseAgentTestimonials"), out answer))
                    return answer;
                else
                    return answer;
            }
        }

        /// <summary>
        /// Runs on every request. It sets the upload message, reloads the agent and checks rights,
        /// and on the first request only binds the lists, fills the fields and sets panel
        /// visibility by role.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            fuMain.InvalidExtensionMessage = syriVoResourceManager.GetString("Admin_PageValidator", "Please select an image file(.jpg,.gif,.png,.jpeg)!");

            // Reloading on postbacks too means the click handlers, which run after Page_Load, work
            // on a freshly loaded agent.
            currentAgent = Member.GetByMemberId(AgentId);

            // The logged user's own member id, 0 when there is none. It is passed to CheckRights
            // and BindRights.
            int memberId = MemberUser.GetMemberId(AdministrationModule.LoggedUser.Id);
            CheckRights(memberId);

            // On postbacks the controls keep their state from view state and posted data, so
            // rebinding here would overwrite the user's edits.
            if (!this.Page.IsPostBack)
            {
                BindLanguages();
                BindRights(memberId);
                BindTitles();
                BindOffices();
                BindDesignations();


                // Selects the agent's office in the list filled by BindOffices just above; the
                // binding must come first.
                ddlOffices.Select(currentAgent.OfficeId);

                // An agent with a Person is filled into the form. The else branch prepares an
                // empty form for a new agent.
                if (currentAgent.Person != null)
                {
                    if (currentAgent.Title != null) ddlTitles.SelectedValue = currentAgent.Title.TitleName;

                    Web.Extensions.SetValue<string>("txtFirstName", this, currentAgent.Person.FirstName);
                    Web.Extensions.SetValue<string>("txtLastName", this, currentAgent.Person.LastName);
                    Web.Extensions.SetValue<string>("txtMiddleName", this, currentAgent.Person.MiddleName);

                    // cp is the agent's contact data for this site, holding the social links,
                    // emails, phones and picture used below.
                    ContactablePerson cp = currentAgent.ContactablePersonForSite(SiteId);
                    Web.Extensions.SetValue<string>("txtFacebook", this, cp.Facebook);
                    Web.Extensions.SetValue<string>("txtTwitter", this, cp.Twitter);
                    Web.Extensions.SetValue<string>("txtYouTube", this, cp.YouTube);
                    Web.Extensions.SetValue<string>("txtLinkedIn", this, cp.LinkedIn);
                    Web.Extensions.SetValue<string>("txtPinterest", this, cp.Pinterest);
                    Web.Extensions.SetValue<string>("txtGooglePlus", this, cp.GooglePlus);
                    Web.Extensions.SetValue<string>("txtZillow", this, cp.Zillow);
                    Web.Extensions.SetValue<string>("txtTrulia", this, cp.Trulia);
                    Web.Extensions.SetValue<string>("txtRealtor", this, cp.Realtor);
                    Web.Extensions.SetValue<string>("txtYelp", this, cp.Yelp);

                    // Emails are converted to BO_PersonEmail and stored in view state under
                    // "listBoPersonEmail" before binding. rptContactEmails_ItemDataBound then
                    // fills each row's type, show-online flag and lock state.
                    List<BO_PersonEmail> list = new List<BO_PersonEmail>();
                    if (currentAgent.ContactablePersonForSite(SiteId) != null)
                    {
                        foreach (PersonEmail pe in cp.PersonEmails)
                        {
                            list.Add(BO_PersonEmail.PersonEmailToBO(pe));
                        }
                    }
                    this.ViewState["listBoPersonEmail"] = list;
                    rptContactEmails.DataSource = list;
                    rptContactEmails.DataBind();

                    List<BO_PersonPhone> listPhones = new List<BO_PersonPhone>();
                    if (currentAgent.ContactablePersonForSite(SiteId) != null)
                    {
                        foreach (PersonPhone pp in cp.PersonPhones)
                        {
                            listPhones.Add(BO_PersonPhone.PersonPhoneToBO(pp));
                        }
                    }

                    // memberSite holds the per-site settings read below: website, sold-tab flag,
                    // sub-site flag, slide type and external-website flag. It may be null.
                    MemberSite memberSite = MemberSite.GetByMemberIdSiteId(currentAgent.Id, SiteId);

                    this.ViewState["listBoPersonPhone"] = listPhones;
                    rptContactPhones.DataSource = listPhones;
                    rptContactPhones.DataBind();

                    if (currentAgent.Title != null)
                    {
                        ddlTitles.SelectedValue = currentAgent.Title.TitleName;
                    }

                    // Without a stored website, the link points at the current page's path and
                    // query.
                    if (memberSite != null && !string.IsNullOrEmpty(memberSite.Website))
                    {
                        Web.Extensions.SetValue<string>("txtWebsite", this, memberSite.Website);
                        lnkWebsite.NavigateUrl = memberSite.Website;
                    }
                    else
                    {
                        lnkWebsite.NavigateUrl = Request.Url.PathAndQuery;
                    }

                    string ActivateAgentSoldTabStr = ralmeVio.CMS.SiteExtensions.Key(Setting.SiteSettings(Web.RewriteUrlHelper.SiteID), "ActivateAgentSoldTab");
                    // The sold-tab check box and its label are set and shown only when ShowSoldTab
                    // is on and a MemberSite exists.
                    if (ShowSoldTab)
                    {
                        if (memberSite != null)
                        {
                            Web.Extensions.SetValue<bool?>("checkboxShowSoldTab", this, memberSite.ShowOnAgentSoldTab);
                            Web.Extensions.Show("checkboxShowSoldTab", this);
                            Web.Extensions.Show("lblSoldTab", this);

                        }

                    }
                    
                    // The sub-site check box needs ActivateAgentSubSite access. The slide-type
                    // list additionally needs HasAgentSubsite to be true, and it is set from the
                    // enum's int value.
                    if(HasAccess(CMS.PermissionLevel.ActivateAgentSubSite))
                    {
                        if (memberSite != null)
                        {
                            Web.Extensions.SetValue<bool?>("checkboxHasAgentSubsite", this, memberSite.HasAgentSubsite);
                            Web.Extensions.Show("checkboxHasAgentSubsite", this);
                            Web.Extensions.Show("lblHasAgentSubsite", this);
                        }
                        if (memberSite != null && memberSite.HasAgentSubsite == true)
                        {
                            Web.Extensions.SetValue<int>("ddlAgentSubsiteSlideType", this, (int)memberSite.AgentSubsiteSlideMyListings);
                            Web.Extensions.Show("ddlAgentSubsiteSlideType", this);
                            Web.Extensions.Show("lblAgentSubsiteSlideType", this);
                        }
                    }

                    // With no MemberSite, the null-conditional passes null to the check box
                    // setter.
                    Web.Extensions.SetValue<bool?>("chkUseExternalWebsite", this, memberSite?.UseExternalWebsite);

                    CheckLanguages(currentAgent.Person.Languages);


                    // Any failure while reading the stored picture is logged and the image falls
                    // back to "../images/white.jpg".
                    try
                    {
                        if (cp.Media != null)
                        {
                            Web.Extensions.Show("lnkDeletePhoto", this);
                            Web.Extensions.SetValue<string>("lnkUpload", this, syriVoResourceManager.GetString("Administration_Agents", "Change_Image"));
                            Web.Extensions.SetValue<string>("imgAgentPicture", this, AgentPicture(cp.Media.MediaUrl));
                            // For a URL ending in "GetImageJpeg.ashx?FileId=42", the substring
                            // starts 7 characters after "FileId=" (its length) and runs to the
                            // end, so ResourceId becomes 42 and later saves keep this picture.
                            if (Web.Extensions.GetValue<string>("imgAgentPicture", this).IndexOf(".ashx?FileId=") != -1)
                            {
                                ResourceId = int.Parse(Web.Extensions.GetValue<string>("imgAgentPicture", this).Substring(Web.Extensions.GetValue<string>("imgAgentPicture", this).IndexOf("FileId=") + 7, (Web.Extensions.GetValue<string>("imgAgentPicture", this).Length - (Web.Extensions.GetValue<string>("imgAgentPicture", this).IndexOf("FileId=") + 7))));
                            }
                        }
                        else
                        {
                            Web.Extensions.Hide("lnkDeletePhoto", this);
                            Web.Extensions.SetValue<string>("lnkUpload", this, syriVoResourceManager.GetString("Administration_Agents", "Upload_Image"));
                            Web.Extensions.SetValue<string>("imgAgentPicture", this, "../images/white.jpg");
                        }


                    }
                    catch (Exception ee)
                    {
                        ralmeVio.DataCore.ObjectDumper.Error(ee);

                        Web.Extensions.SetValue<string>("imgAgentPicture", this, "../images/white.jpg");
                    }

                    // Each of the three biography types is copied into its box only when the
                    // record and its Remark exist.
                    ContactablePersonBiography cpBiography = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Default);
                    if (cpBiography != null && cpBiography.Remark != null) Web.Extensions.SetValue<string>("txtBio", this, cpBiography.Remark.Value);


                    ContactablePersonBiography cpBiographyEnhanced = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Enhanced);
                    if (cpBiographyEnhanced != null && cpBiographyEnhanced.Remark != null) Web.Extensions.SetValue<string>("txtEnhancedBio", this, cpBiographyEnhanced.Remark.Value);


                    ContactablePersonBiography cpBiographyTestimonials = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Testimonials);
                    if (cpBiographyTestimonials != null && cpBiographyTestimonials.Remark != null) Web.Extensions.SetValue<string>("txtTestimonialsBio", this, cpBiographyTestimonials.Remark.Value);

                    Web.Extensions.SetValue<string>("txtAgentId", this, currentAgent.MLSKey);


                    Web.Extensions.SetValue<DateTime?>("txtLicenseExpire", this, currentAgent.LicenseExpirationDateTime);


                    // The Show Online box reflects ShowOnAgentDirectory of the agent's MemberSite
                    // for this site; without one the box keeps its markup state.
                    MemberSite mm = currentAgent.MemberSites.Where(ms => ms.SiteId == SiteId).FirstOrDefault();
                    if (mm != null) ((CheckBox)(object)this.FindControl("chkShowOnline")).Checked = mm.ShowOnAgentDirectory;

                    // Bio panels show for the agent's own CMS user, administrators and
                    // EDIT_AGENT_ACCOUNTS holders. Enhanced bio additionally needs an
                    // administrator and a sub-site; otherwise testimonials follow
                    // UseAgentTestimonials.
                    if ((cmsUser != null && cmsUser.Id == AdministrationModule.LoggedUser.UserId) || AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.ADMINISTRATOR_LEVEL) ||
                    AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.EDIT_AGENT_ACCOUNTS))
                    {
                        if (memberSite?.HasAgentSubsite == true && AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.ADMINISTRATOR_LEVEL))
                        {
                            Web.Extensions.Show("pnlEnhancedBio", this);
                            Web.Extensions.Show("pnlTestimonials", this);
                        }
                        else
                        {
                            Web.Extensions.Hide("pnlEnhancedBio", this);
                            if (UseAgentTestimonials)
                                Web.Extensions.Show("pnlTestimonials", this);
                            else
                                Web.Extensions.Hide("pnlTestimonials", this);
                        }
                        Web.Extensions.Show("pnlBio", this);
                    }
                    else
                    {
                        Web.Extensions.Hide("pnlEnhancedBio", this);
                        Web.Extensions.Hide("pnlTestimonials", this);
                        Web.Extensions.Hide("pnlBio", this);
                    }

                    // Reading cmsUser in this condition also fills agentUserSite, which the rights
                    // loop below relies on. txtUsername gets an extra flag that is true for
                    // administrators.
                    if (cmsUser != null && (cmsUser.Id == AdministrationModule.LoggedUser.UserId || AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.ADMINISTRATOR_LEVEL) ||
                    AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.EDIT_AGENT_ACCOUNTS)))
                    {
                        Web.Extensions.Show("pnlAccountInfo", this);
                        Web.Extensions.SetValue<string>("txtUserFirstName", this, cmsUser.FirstName);
                        Web.Extensions.SetValue<string>("txtUserLastName", this, cmsUser.LastName);
                        Web.Extensions.SetValue<string>("txtUserEmail", this, cmsUser.Email);
                        Web.Extensions.SetValue<string>("txtUsername", this, cmsUser.UserName, AdministrationModule.LoggedUser.IsInRole(ralmeVio.CMS.PermissionLevel.ADMINISTRATOR_LEVEL));
                        Web.Extensions.SetValue<string>("txtPassword", this, cmsUser.Password);

                        // Selects the first rights item, in list order, whose group the agent's
                        // user site belongs to, then stops. A user in several listed groups shows
                        // only the first.
                        foreach (ListItem li in ddlRights.Items)
                        {
                            int groupId = 0;
                            int.TryParse(li.Value, out groupId);
                            CMS.Data.Entities.Group group = Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.GetEntity<CMS.Data.Entities.Group, int>(groupId);
                            if (agentUserSite != null)
                            {
                                UserGroup ug = UserGroup.GetByUserIdGroupId(agentUserSite.Id, group.Id);
                                if (ug != null)
                                {
                                    li.Selected = true;
                                    break;
                                }
                            }

                        }
                    }
                    else
                    {
                        Web.Extensions.Hide("pnlAccountInfo", this);                    
                    }
                    // Offers account creation only to supervisors, for an existing agent that has
                    // no CMS user yet.
                    if (cmsUser == null && AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.SUPERVISOR_LEVEL) && currentAgent.Id != 0)
                    {
                        Web.Extensions.Show("lnkCreateAccount", this);
                    }
                }
                else
                {
                    // A new agent gets an empty Person so later code can set names on it, and the
                    // picture area is reset.
                    currentAgent.Person = currentAgent.Person ?? new Person();

                    Web.Extensions.Hide("lnkDeletePhoto", this);
                    Web.Extensions.SetValue<string>("lnkUpload", this, syriVoResourceManager.GetString("Administration_Agents", "Upload_Image"));
                    Web.Extensions.SetValue<string>("imgAgentPicture", this, "../images/white.jpg");

                }
                // For a new agent, non-administrators see neither the account nor the bio panel.
                if (!AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.ADMINISTRATOR_LEVEL) && currentAgent.Id == 0)
                {
                    Web.Extensions.Hide("pnlAccountInfo", this);
                    Web.Extensions.Hide("pnlBio", this);
                }
                // A new agent never shows the enhanced bio; testimonials follow the site setting.
                if (currentAgent.Id == 0)
                {
                    Web.Extensions.Hide("pnlEnhancedBio", this);
                    if (UseAgentTestimonials)
                        Web.Extensions.Show("pnlTestimonials", this);
                    else
                        Web.Extensions.Hide("pnlTestimonials", this);
                }
                // Runs last, so it overrides the earlier visibility choices. Administrators always
                // get the account and bio panels and editable username and agent id. Supervisors
                // get the rights list with the agent id locked, and everyone else gets neither.
                if (AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.ADMINISTRATOR_LEVEL))
                {
                    Web.Extensions.Show("pnlAccountInfo", this);
                    Web.Extensions.Show("pnlBio", this);

                    Web.Extensions.Enable("txtUsername", this);
                    Web.Extensions.Enable("txtAgentId", this);
                    Web.Extensions.Show("ddlRights", this);
                    Web.Extensions.Show("lnkEditRights", this);
                    Web.Extensions.Show("lblRights", this);
                }
                else
                    if (AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.SUPERVISOR_LEVEL))
                {
                    Web.Extensions.Disable("txtAgentId", this);
                    Web.Extensions.Show("ddlRights", this);
                    Web.Extensions.Show("lnkEditRights", this);
                    Web.Extensions.Show("lblRights", this);
                }
                else
                {
                    Web.Extensions.Hide("ddlRights", this);
                    Web.Extensions.Hide("lnkEditRights", this);
                    Web.Extensions.Hide("lblRights", this);
                    Web.Extensions.Disable("txtAgentId", this);

                }
            }
        }


        /// <summary>
        /// Saves the whole form. Upload first, then validation, the agent's fields and Save, then
        /// the sub-site and designations, and finally the CMS account and a result script.
        /// Validation failures return before anything is written except the picture upload.
        /// </summary>
        protected void lnkSave_Click(object sender, EventArgs e)
        {
            bool isNew = false;

            // Runs first so a file uploaded in this postback is stored and its id is in ResourceId
            // before the Media fields are set further down.
            ProcessUploadFile();


            // Reloads the agent so the edits are applied to a freshly loaded entity.
            currentAgent = Member.GetByMemberId(AgentId);
            if (currentAgent.Id == 0)
            {
                // For a new agent a username already taken by another user stops the save. The
                // alert goes through ScriptManager on the parent page so it also shows after a
                // partial postback.
                if (!string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtUsername", this)))
                {
                    CMS.Data.Entities.User u = UserSite.GetUserByUsername(Web.Extensions.GetValue<string>("txtUsername", this));
                    if (u != null)
                    {
                        ScriptManager.RegisterStartupScript(this.Parent.Page, this.Parent.Page.GetType(), "SaveUserBAD", "<script type='text/javascript'>alert('Username already exists! Please use different username.'); </script>", false);
                        return;
                    }

                }
            }
            // A username without a password is rejected for new and existing agents alike.
            if (!string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtUsername", this)) && string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtPassword", this)))
            {
                ScriptManager.RegisterStartupScript(this.Parent.Page, this.Parent.Page.GetType(), "SaveUserBAD", "<script type='text/javascript'>alert('Password cannot be empty!'); </script>", false);
                return;
            }

            if (currentAgent.Person == null) currentAgent.Person = new Person();
            ContactablePerson cp = currentAgent.ContactablePersonForSite(SiteId);
            cp.Facebook = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtFacebook", this)) ? Web.Extensions.GetValue<string>("txtFacebook", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtFacebook", this) : "http://" + Web.Extensions.GetValue<string>("txtFacebook", this) : string.Empty;
            cp.Twitter = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtTwitter", this)) ? Web.Extensions.GetValue<string>("txtTwitter", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtTwitter", this) : "http://" + Web.Extensions.GetValue<string>("txtTwitter", this) : string.Empty;
            cp.YouTube = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtYouTube", this)) ? Web.Extensions.GetValue<string>("txtYouTube", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtYouTube", this) : "http://" + Web.Extensions.GetValue<string>("txtYouTube", this) : string.Empty;
            cp.LinkedIn = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtLinkedIn", this)) ? Web.Extensions.GetValue<string>("txtLinkedIn", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtLinkedIn", this) : "http://" + Web.Extensions.GetValue<string>("txtLinkedIn", this) : string.Empty;
            cp.Pinterest = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtPinterest", this)) ? Web.Extensions.GetValue<string>("txtPinterest", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtPinterest", this) : "http://" + Web.Extensions.GetValue<string>("txtPinterest", this) : string.Empty;
            cp.GooglePlus = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtGooglePlus", this)) ? Web.Extensions.GetValue<string>("txtGooglePlus", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtGooglePlus", this) : "http://" + Web.Extensions.GetValue<string>("txtGooglePlus", this) : string.Empty;
            cp.Zillow = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtZillow", this)) ? Web.Extensions.GetValue<string>("txtZillow", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtZillow", this) : "http://" + Web.Extensions.GetValue<string>("txtZillow", this) : string.Empty;
            cp.Trulia = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtTrulia", this)) ? Web.Extensions.GetValue<string>("txtTrulia", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtTrulia", this) : "http://" + Web.Extensions.GetValue<string>("txtTrulia", this) : string.Empty;
            cp.Realtor = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtRealtor", this)) ? Web.Extensions.GetValue<string>("txtRealtor", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtRealtor", this) : "http://" + Web.Extensions.GetValue<string>("txtRealtor", this) : string.Empty;
            cp.Yelp = !string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtYelp", this)) ? Web.Extensions.GetValue<string>("txtYelp", this).StartsWith("http") ? Web.Extensions.GetValue<string>("txtYelp", this) : "http://" + Web.Extensions.GetValue<string>("txtYelp", this) : string.Empty;

            // Writes each non-empty email row back. A hidden id other than 0 updates that Email in
            // place; 0 attaches a new Email to cp and sets isNew. Rows left empty are skipped, so
            // they never remove an existing email; lnkDeleteEmail_Click does that.
            foreach (RepeaterItem item in rptContactEmails.Items)
            {
                TextBox txtEmail = (TextBox)(object)item.FindControl("txtEmail");
                if (!string.IsNullOrEmpty(txtEmail.Text))
                {
                    HiddenField hid = (HiddenField)(object)item.FindControl("hidId");

                    CheckBox chkShowOnline = (CheckBox)(object)item.FindControl("chkShowOnline");
                    DropDownList ddl = (DropDownList)(object)item.FindControl("ddlEmailType");

                    if (cp == null)
                    {
                        currentAgent.Person.ContactablePerson = new System.Data.Linq.EntitySet<ContactablePerson>() { new ContactablePerson() { SiteId = SiteId, Person = currentAgent.Person } };
                    }
                    Email email;
                    int hidValue = 0;
                    int.TryParse(hid.Value, out hidValue);
                    if (hidValue != 0)
                        email = Email.GetEmailByID(hidValue);
                    else
                    {
                        email = new Email();
                        cp.PersonEmails.Add(new PersonEmail() { Email = email });
                        isNew = true;
                    }
                    email.EmailAddres = txtEmail.Text;
                    email.ShowOnline = chkShowOnline.Checked;
                    // The selected drop-down value is mapped back to an EmailType by
                    // Utils.GetEmailTypeForValue.
                    email.EmailType = Utils.GetEmailTypeForValue(ddl.SelectedValue) ;

                }
            }

            // Phones follow the same rule as emails: the hidden id picks update or insert, an
            // empty local number skips the row, and a new phone sets isNew.
            foreach (RepeaterItem item in rptContactPhones.Items)
            {
                TextBox txtLocalNumber = (TextBox)(object)item.FindControl("txtLocalNumber");
                if (!string.IsNullOrEmpty(txtLocalNumber.Text))
                {
                    HiddenField hid = (HiddenField)(object)item.FindControl("hidId");

                    TextBox txtAreaCode = (TextBox)(object)item.FindControl("txtAreaCode");
                    DropDownList ddl = (DropDownList)(object)item.FindControl("ddlPhoneType");
                    CheckBox chkShowOnline = (CheckBox)(object)item.FindControl("chkShowOnline");
                    Phone ph;

                    int hidValue = 0;
                    int.TryParse(hid.Value, out hidValue);
                    if (hidValue != 0)
                        ph = Phone.GetPhoneByID(hidValue);
                    else
                    {
                        ph = new Phone();
                        cp.PersonPhones.Add(new PersonPhone() { Phone = ph });
                        isNew = true;
                    }
                    ph.LocalNumber = txtLocalNumber.Text;
                    // The show-online box may be absent from the phone row template, in which case
                    // ShowOnline is stored as false.
                    if (chkShowOnline != null)
                        ph.ShowOnline = chkShowOnline.Checked;
                    else
                        ph.ShowOnline = false;
                    ph.PhoneType = Utils.GetPhoneTypeForValue(ddl.SelectedValue);

                }

            }

            // The default biography is always written, creating its Remark when missing and
            // tagging it with the current culture's name, such as "en-US".
            ContactablePersonBiography cpBiography = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Default);
            if (cpBiography.Remark == null) cpBiography.Remark = new Remark();
            cpBiography.Remark.Value = Web.Extensions.GetValue<string>("txtBio", this);
            cpBiography.Remark.Language = CultureInfo.CurrentCulture.Name;

            //save the biography enhanced only if
            MemberSite mSite = MemberSite.GetByMemberIdSiteId(currentAgent.Id, SiteId);
            // The enhanced biography is saved only when the agent's MemberSite has a sub-site.
            // Testimonials are saved with a sub-site or when UseAgentTestimonials is on, matching
            // the panel rules in Page_Load.
            if (mSite != null && mSite.HasAgentSubsite == true)
            {
                ContactablePersonBiography cpBiographyEnhanced = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Enhanced);
                if (cpBiographyEnhanced.Remark == null) cpBiographyEnhanced.Remark = new Remark();
                cpBiographyEnhanced.Remark.Value = Web.Extensions.GetValue<string>("txtEnhancedBio", this);
                cpBiographyEnhanced.Remark.Language = CultureInfo.CurrentCulture.Name;
            }

            if (mSite != null && (mSite.HasAgentSubsite == true || UseAgentTestimonials))
            {
                ContactablePersonBiography cpBiographyTestimonials = currentAgent.ContactablePersonBioCulture(SiteId, BiographyType.Testimonials);
                if (cpBiographyTestimonials.Remark == null) cpBiographyTestimonials.Remark = new Remark();
                cpBiographyTestimonials.Remark.Value = Web.Extensions.GetValue<string>("txtTestimonialsBio", this);
                cpBiographyTestimonials.Remark.Language = CultureInfo.CurrentCulture.Name;
            }
            // Uses the selected title when it resolves to a title record, otherwise the "Agent"
            // title.
            if (ralmeVio.Data.Entities.Title.GetTitleIdByName(ddlTitles.SelectedValue, false) != null)
                currentAgent.TitleId = ralmeVio.Data.Entities.Title.GetTitleIdByName(ddlTitles.SelectedValue, false).Id;
            else
                currentAgent.TitleId = ralmeVio.Data.Entities.Title.GetTitleIdByName("Agent").Id;

            currentAgent.Person.FirstName = Web.Extensions.GetValue<string>("txtFirstName", this);
            currentAgent.Person.LastName = Web.Extensions.GetValue<string>("txtLastName", this);
            currentAgent.Person.MiddleName = Web.Extensions.GetValue<string>("txtMiddleName", this);
            currentAgent.MLSKey = Web.Extensions.GetValue<string>("txtAgentId", this);
            currentAgent.Person.Languages = GetLanguages();

            if (mSite != null && Web.Extensions.GetValue<string>("txtWebsite", this) != "http://")
            {
                mSite.Website = Web.Extensions.GetValue<string>("txtWebsite", this);

            }
            if (mSite != null && string.IsNullOrEmpty(mSite.Website) && lnkWebsite != null)
            {
                lnkWebsite.NavigateUrl = Request.Url.PathAndQuery;
            }

            if (mSite != null && chkUseExternalWebsite != null)
                mSite.UseExternalWebsite = chkUseExternalWebsite.Checked;


            // The office is changed only when one is selected and the lookup finds it.
            if (!string.IsNullOrEmpty(ddlOffices.SelectedValue))
            {
                Office office = Office.GetByOfficeId(int.Parse(ddlOffices.SelectedValue));
                if (office != null && office != null)
                    currentAgent.Office = office;
            }

            // An empty licence box leaves the stored expiry date unchanged.
            if (!string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtLicenseExpire", this)))
                currentAgent.LicenseExpirationDateTime = Web.Extensions.GetValue<DateTime>("txtLicenseExpire", this);

            // A picture id in view state becomes the Media URL: the FilesUrlBase setting directly
            // followed by "GetImageJpeg.ashx?FileId=" and the id. With base "/files/" and id 42
            // that gives "/files/GetImageJpeg.ashx?FileId=42", so the base needs its trailing
            // slash.
            if (ResourceId != 0)
            {
                cp.Media = cp.Media ?? new Media();
                cp.Media.MediaUrl = string.Format("{0}GetImageJpeg.ashx?FileId={1}", ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID, "FilesUrlBase"), ResourceId);
                cp.Media.MediaFileName = MediaFileName;
                cp.Media.ResourceId = ResourceId;
                Web.Extensions.SetValue<string>("imgAgentPicture", this, cp.Media.MediaUrl);

            }

            // Taken before Save, so it reflects whether the agent was new as loaded.
            bool redirectToListAgentPage = false;
            if (currentAgent.Id == 0)
                redirectToListAgentPage = true;
            // The last flag of Save is always true and the second comes from the page-level Show
            // Online box.
            currentAgent.Save(SiteId, ((CheckBox)(object)this.FindControl("chkShowOnline")).Checked, true);

            // The sold-tab flag is stored only while ShowSoldTab is on.
            if (ShowSoldTab)
                currentAgent.SaveSoldTab(SiteId, currentAgent.Id, ((CheckBox)(object)this.FindControl("checkboxShowSoldTab")).Checked);

            bool isCheckedSoldTab;
            // Users with ActivateAgentSubSite access set the sub-site flag from the check box; for
            // everyone else the stored HasAgentSubsite value is passed back unchanged.
            if (HasAccess(CMS.PermissionLevel.ActivateAgentSubSite))
                isCheckedSoldTab = ((CheckBox)(object)this.FindControl("checkboxHasAgentSubsite")).Checked;
            else
                isCheckedSoldTab = mSite?.HasAgentSubsite == true;
            
            //save the agent subsite status
            AgentSubsiteSlideType agentSubsiteSlideType = Web.Extensions.GetValue<AgentSubsiteSlideType>("ddlAgentSubsiteSlideType", this);
            currentAgent.SaveHasAgentSubsite(SiteId, currentAgent.Id, isCheckedSoldTab, agentSubsiteSlideType);

            // Panel visibility is recomputed from the saved sub-site flag, since the page is not
            // re-initialised on this postback.
            if (isCheckedSoldTab)
            {
                Web.Extensions.Show("pnlEnhancedBio", this);
                Web.Extensions.Show("pnlTestimonials", this);
            }
            else
            {
                Web.Extensions.Hide("pnlEnhancedBio", this);
                if (UseAgentTestimonials)
                    Web.Extensions.Show("pnlTestimonials", this);
                else
                    Web.Extensions.Hide("pnlTestimonials", this);
            }

            //save designations
            foreach (RepeaterItem item in rptDesignations.Items)
            {
                // Only data rows carry the designation check box and hidden id. The MemberSite is
                // looked up here, after Save, and again for every row.
                if (item.ItemType == ListItemType.Item || item.ItemType == ListItemType.AlternatingItem)
                {
                    CheckBox chk = Web.Helper.FindControlRecursive(item, "chkUseDesignation") as CheckBox;
                    HiddenField hid = Web.Helper.FindControlRecursive(item, "hidDesignationId") as HiddenField;
                    if (chk != null)
                    {
                        MemberSite ms = MemberSite.GetByMemberIdSiteId(currentAgent.Id, SiteId);
                        // A ticked row calls DesignationMemberSite.Save on each save; an unticked
                        // row deletes the link only when one exists.
                        if (chk.Checked)
                        {
                            DesignationMemberSite.Save(ms.Id, int.Parse(hid.Value));
                        }
                        else
                        {
                            DesignationMemberSite desMemberSite = DesignationMemberSite.GetByMemberSiteIdDesignationId(ms.Id, int.Parse(hid.Value));
                            if (desMemberSite != null)
                                DesignationMemberSite.Delete(desMemberSite);
                        }

                    }
                }
            }



            // Only the account handling and result scripts are inside this try. Earlier failures,
            // such as in Save or the designation loop, are not caught here.
            try
            {
                string username = Web.Extensions.GetValue<string>("txtUsername", this);

                int userId = 0;
                if (cmsUser != null) userId = cmsUser.Id;

                // Supervisors with a username go through SaveCMSUser; userId is 0 when the agent
                // has no user yet, so a new user is created.
                if (!string.IsNullOrEmpty(username) && AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.SUPERVISOR_LEVEL))
                {
                    SaveCMSUser(userId, username, Web.Extensions.GetValue<string>("txtPassword", this), Web.Extensions.GetValue<string>("txtUserFirstName", this), Web.Extensions.GetValue<string>("txtUserLastName", this), Web.Extensions.GetValue<string>("txtUserEmail", this), ddlRights);
                }
                else
                {
                    // A supervisor who clears the username deletes the agent's user site,
                    // reassigning its data to ReplaceDeletedUserIdWith. A failed delete throws
                    // into the catch below and shows the error alert.
                    if (string.IsNullOrEmpty(username) && AdministrationModule.LoggedUser.IsInRole(CMS.PermissionLevel.SUPERVISOR_LEVEL))
                    {
                        UserSite u = UserSite.GetUserSiteByUserId(userId, SiteId);
                        if (cmsUser != null && u != null)
                        {
                            if (!CMS.Data.Entities.User.DeleteUser(u.Id, ReplaceDeletedUserIdWith, SiteId))
                                throw new Exception("User not deleted!");
                        }
                    }
                    else
                    {
                        // Without supervisor rights only an existing user is updated. Names and
                        // email change only when their boxes are non-empty, while the password is
                        // always taken from its box.
                        if (cmsUser != null)
                        {
                            if (!string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtUserFirstName", this))) cmsUser.FirstName = Web.Extensions.GetValue<string>("txtUserFirstName", this);
                            if (!string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtUserLastName", this))) cmsUser.LastName = Web.Extensions.GetValue<string>("txtUserLastName", this);
                            if (!string.IsNullOrEmpty(Web.Extensions.GetValue<string>("txtUserEmail", this))) cmsUser.Email = Web.Extensions.GetValue<string>("txtUserEmail", this);
                            cmsUser.Password = Web.Extensions.GetValue<string>("txtPassword", this);
                            cmsUser.SaveUser();
                        }
                    }
                }
                // Clears the site's cached member list so other pages see the changes.
                MemberSite.SiteMembersClearCache(SiteId);

                // A new agent goes to the list page and a saved agent with new email or phone rows
                // goes back to the edit page; both carry the agent's id. Otherwise only the alert
                // runs.
                if (redirectToListAgentPage)
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "SaveAgentOK", "<script>alert('Agent saved succesfully!'); window.location.href='../administration/" + ListAgentsPage + "?SiteId=" + SiteId + "&AgentId=" + currentAgent.Id + "'</script>");
                else
                {
                    if(isNew)
                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "SaveAgentOK", "<script>alert('Agent saved succesfully!'); window.location.href='../administration/" + EditAgentsPage + "?SiteId=" + SiteId + "&AgentId=" + currentAgent.Id + "'</script>");
                    else
                        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "SaveAgentOK", "<script>alert('Agent saved succesfully!'); </script>");
                }
               
            }
            catch (Exception ex)
            {
                ralmeVio.DataCore.ObjectDumper.Error(ex);
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "SaveAgentBAD", "<script>alert('Error! Agent was not saved!');</script>");
            }
        }

        /// <summary>
        /// Creates a CMS account for an agent without one. It uses the create-account username,
        /// password and rights, the agent's first and last name boxes, and the first email row's
        /// address.
        /// </summary>
        protected void lnkCreateAccountSave_Click(object sender, EventArgs e)
        {
            try
            {
                string email = string.Empty;
                if (rptContactEmails.Items.Count > 0)
                {
                    // Only the first email row is read, and the email stays empty when there are
                    // no rows.
                    TextBox txtEmail = (TextBox)rptContactEmails.Items[0].FindControl("txtEmail");
                    if (txtEmail != null)
                        email = txtEmail.Text;
                }


                SaveCMSUser(0, Web.Extensions.GetValue<string>("txtCreateAccountUsername", this), Web.Extensions.GetValue<string>("txtCreateAccountPassword", this), Web.Extensions.GetValue<string>("txtFirstName", this), Web.Extensions.GetValue<string>("txtLastName", this), email, ddlCreateAccountRights);

                MemberSite.SiteMembersClearCache(SiteId);
                this.Page.ClientScript.RegisterClientScriptBlock(this.Parent.GetType(), "SaveAgentOK", "<script>alert('Agent Account created succesfully!'); </script>");
            }
            catch (Exception ex)
            {
                ralmeVio.DataCore.ObjectDumper.Error(ex);
                this.Page.ClientScript.RegisterClientScriptBlock(this.Parent.GetType(), "SaveAgentBAD", "<script>alert('Error! Agent Account was not created!');</script>");
                // On failure it returns without redirecting, so the page can show the error alert.
                return;
            }
            // After success the browser is sent back to this agent's edit page; the false argument
            // lets the request finish.
            ResponseRedirectUtils.ResponseRedirect(EditAgentsPage + "?SiteId=" + SiteId + "&AgentId=" + currentAgent.Id, false);

        }

        /// <summary>
        /// Creates or updates the CMS user, its user site for SiteId and the member link, then
        /// makes the group picked in ddlRights the user site's only group among the groups it
        /// already had.
        /// </summary>
        protected void SaveCMSUser(int cmsUserId, string username, string password, string firstName, string lastName, string email, DropDownList ddlRights)
        {
            // User.SaveChanges returns the saved user's id, which replaces the 0 passed in for a
            // new user.
            cmsUserId = ralmeVio.CMS.Data.Entities.User.SaveChanges(cmsUserId, username, firstName, lastName, email, password, string.Empty, true, true);

            int userSiteId = 0;
            // Reuses the user's existing user site for this site; otherwise 0 asks
            // UserSite.SaveChanges to create one with the chosen rights.
            if (UserSite.GetUserSiteByUserId(cmsUserId, SiteId) != null) userSiteId = UserSite.GetUserSiteByUserId(cmsUserId, SiteId).Id;
            userSiteId = UserSite.SaveChanges(userSiteId, ddlRights, SiteId, cmsUserId);
            agentUserSite = UserSite.GetUserSiteById(userSiteId);

            // Links the agent to the user site, creating the MemberUser row when none exists and
            // updating it otherwise.
            MemberUser mu = MemberUser.GetByMemberId(currentAgent.Id, SiteId);
            if (userSiteId != 0 && mu == null)
                MemberUser.SaveChanges(0, currentAgent.Id, SiteId, userSiteId);
            else
                MemberUser.SaveChanges(mu.Id, currentAgent.Id, SiteId, userSiteId);

            // A non-numeric selection parses to group id 0.
            string groupId = ddlRights.SelectedValue;
            int iGroupId = 0;
            int.TryParse(groupId, out iGroupId);
            CMS.Data.Entities.Group group = Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.GetEntity<CMS.Data.Entities.Group, int>(iGroupId);
            if (agentUserSite != null)
            {

                List<UserGroup> uGroups = UserGroup.GetUserGroupByUserSite(agentUserSite.Id);
                bool saveGroup = false;
                // Each current group other than the selected one is removed along with its default
                // setting keys, submitting after each removal. saveGroup becomes true when the
                // selected group is already held.
                foreach (UserGroup ugroup in uGroups)
                {
                    if (ugroup.GroupId != iGroupId)
                    {

                        // When the settings source is not an IQueryable<UserSetting>, the cast
                        // yields null and no settings are removed, though the group itself still
                        // is.
                        var userSetting = UserSetting.GetUserSettingByUserSite(agentUserSite.Id).DataSource as IQueryable<UserSetting>;
                        if (userSetting != null)
                        {
                            foreach (GroupDefaultSettings gds in ugroup.Group.GroupDefaultSettings)
                            {
                                UserSetting usetting = userSetting.Where(ust => ust.SettingsKey.Equals(gds.SettingsKey)).FirstOrDefault();
                                if (usetting != null)
                                    Factory<DataCMSDataContext>.Remove<UserSetting>(usetting);

                            }

                        }
                        Factory<DataCMSDataContext>.Remove<UserGroup>(ugroup);
                        Factory<DataCMSDataContext>.SubmitChanges();

                    }
                    else
                        saveGroup = true;
                }
                // Only a group the user does not already hold is added, together with settings
                // derived from its GroupDefaultSettings.
                if (!saveGroup)
                {

                    UserGroup ug = Factory<DataCMSDataContext>.GetNewEntity<UserGroup, int>();
                    ug.InsertDate = DateTime.Now;
                    ug.LastUpdated = DateTime.Now;
                    ug.GroupId = group.Id;
                    ug.UserSiteId = agentUserSite.Id;

                    List<Setting> settings = Setting.SiteSettings(SiteId);
                    foreach (var gds in group.GroupDefaultSettings)
                    {
                        UserSetting setting = new UserSetting();
                        setting.SettingsKey = gds.SettingsKey;

                        // SettingsValueFormat is first used as the name of a site setting; when
                        // that setting has a value, the value is used as it is. Otherwise the
                        // placeholder tokens in the format are replaced.
                        string regKey = settings.Key(gds.SettingsValueFormat);
                        if (!string.IsNullOrEmpty(regKey))
                        {
                            setting.SettingsValue = regKey;
                        }
                        else
                        {
                            // On an agent site (IsAgentSite "1") "Office" is removed and the token
                            // becomes the agent id, so "OfficeAGENTS_TO_VIEW_RIGHTS" for agent 15
                            // gives "15".
                            if (gds.SettingsValueFormat.IndexOf("AGENTS_TO_VIEW_RIGHTS") != -1)
                            {
                                if (settings.Key("IsAgentSite") == "1")
                                {
                                    setting.SettingsValue = gds.SettingsValueFormat.Replace("Office", "").Replace("AGENTS_TO_VIEW_RIGHTS", string.Format("{0}", currentAgent.Id));
                                }
                                else
                                {
                                    // Otherwise DefaultOffices loses its parentheses and is split
                                    // on '@'. "(a@b@c)" gives a, b, c, and the token becomes "c".
                                    // Any other part count leaves the value null.
                                    string offices = settings.Key("DefaultOffices");
                                    offices = offices.Replace("(", "").Replace(")", "");
                                    string[] ofcs = offices.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);

                                    if (ofcs.Length == 3)
                                    {
                                        setting.SettingsValue = gds.SettingsValueFormat.Replace("AGENTS_TO_VIEW_RIGHTS", ofcs[2]);
                                    }
                                }
                            }
                            else if (gds.SettingsValueFormat.IndexOf("CURRENT_SITE_ID") != -1)
                            {
                                // The CURRENT_SITE_ID token becomes the numeric site id.
                                setting.SettingsValue = gds.SettingsValueFormat.Replace("CURRENT_SITE_ID", string.Format("{0}", SiteId));

                            }
                            else
                            {
                                setting.SettingsValue = gds.SettingsValueFormat;
                            }
                        }



                        // A setting whose value stayed null or empty is not added.
                        if (!string.IsNullOrEmpty(setting.SettingsValue))
                            agentUserSite.UserSettings.Add(setting);
                    }


                    Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.SubmitChanges();

                }
            }

            
        }

        /// <summary>
        /// Returns to the agent list with the saved sort, search, paging and office filter. A
        /// picture uploaded for an agent that was never saved has its resource removed first. Null
        /// query values format as empty strings.
        /// </summary>
        protected void lnkCancel_Click(object sender, EventArgs e)
        {
            if (ResourceId != 0 && currentAgent.Id == 0)
            {
                Resource res = Resource.GetById(ResourceId);
                Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.Remove<Resource>(res);
                Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.SubmitChanges();
            }
            ResponseRedirectUtils.ResponseRedirect(string.Format("{0}?SiteId={1}&SortItemsData={2}&SearchForText={3}&PageSize={4}&PageIndex={5}&OfficeId={6}", ListAgentsPage, SiteId, SortItemsData, SearchForText, PageSize, PageIndex, OfficeId), false);
        }

        /// <summary>
        /// Fills each phone row: the phone-type enum list and its selection, and the show-online
        /// box. Rows imported from an MLS lock the number for non-administrators. Any exception,
        /// for example a null ShowOnline, is logged and leaves the row partly filled.
        /// </summary>
        protected void rptContactPhones_ItemDataBound(System.Object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType.Equals(ListItemType.Item) || e.Item.ItemType.Equals(ListItemType.AlternatingItem))
            {
                try
                {
                    Web.Helper.BindEnum((ListControl)(DropDownList)(object)e.Item.FindControl("ddlPhoneType"), typeof(Data.PhoneType));
                    if ((((BO_PersonPhone)e.Item.DataItem).ImportedFromMlsId.HasValue) && !AdministrationModule.CurrentUser.IsInRole(CMS.PermissionLevel.ADMINISTRATOR_LEVEL))
                        ((TextBox)(object)e.Item.FindControl("txtLocalNumber")).Enabled = false;
                    ((DropDownList)(object)e.Item.FindControl("ddlPhoneType")).SelectedValue = ((BO_PersonPhone)e.Item.DataItem).PersonPhoneType.ToString();
                    ((CheckBox)(object)e.Item.FindControl("chkShowOnline")).Checked = ((BO_PersonPhone)e.Item.DataItem).ShowOnline.Value;
                }
                catch (Exception ex)
                {
                    ralmeVio.DataCore.ObjectDumper.Error(ex);
                }
            }

        }
        /// <summary>
        /// Same as the phone rows, but the TextMessaging and ContactOther types are removed from
        /// the email-type list before the stored type is selected.
        /// </summary>
        protected void rptContactEmails_ItemDataBound(System.Object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType.Equals(ListItemType.Item) || e.Item.ItemType.Equals(ListItemType.AlternatingItem))
            {
                try
                {
                    DropDownList ddl = (DropDownList)(object)e.Item.FindControl("ddlEmailType");
                    TextBox txt = (TextBox)(object)e.Item.FindControl("txtEmail");
                    CheckBox chk = (CheckBox)(object)e.Item.FindControl("chkShowOnline");
                    Web.Helper.BindEnum((ListControl)ddl, typeof(Data.EmailType));
                    ddl.Items.Remove(ddl.Items.FindByValue("TextMessaging"));
                    ddl.Items.Remove(ddl.Items.FindByValue("ContactOther"));
                    if ((((BO_PersonEmail)e.Item.DataItem).ImportedFromMlsId.HasValue) && !AdministrationModule.CurrentUser.IsInRole(CMS.PermissionLevel.ADMINISTRATOR_LEVEL))
                        txt.Enabled = false;
                    ddl.SelectedValue = ((BO_PersonEmail)e.Item.DataItem).PersonEmailType.ToString();
                    chk.Checked = ((BO_PersonEmail)e.Item.DataItem).ShowOnline.Value;
                }
                catch (Exception ex)
                {
                    ralmeVio.DataCore.ObjectDumper.Error(ex);
                }
            }
        }
        /// <summary>
        /// Removes the picture. A saved Media record is deleted along with the resource it points
        /// to. Otherwise, for an upload not yet saved, the resource id is read from the image URL.
        /// Both paths reset the image to white.jpg and ResourceId to 0.
        /// </summary>
        protected void lnkDeletePhoto_Click(object sender, EventArgs e)
        {

            if (currentAgent.ContactablePersonForSite(SiteId).Media != null)
            {
                CMS.Data.Entities.Resource res = new CMS.Data.Entities.Resource();
                if (currentAgent.ContactablePersonForSite(SiteId).Media.ResourceId.HasValue)
                {
                    res = CMS.Data.Entities.Resource.GetById(currentAgent.ContactablePersonForSite(SiteId).Media.ResourceId.Value);
                }
                Media m = new Media();
                m = currentAgent.ContactablePersonForSite(SiteId).Media;
                currentAgent.ContactablePersonForSite(SiteId).Media = null;
                Factory<ralmeVio.Data.DataContext.calviNoDataContext>.Remove<Media>(m);
                Factory<ralmeVio.Data.DataContext.calviNoDataContext>.SubmitChanges();
                
                // When Media has no ResourceId, res is still the new, unsaved Resource built
                // above, and it is passed to Remove.
                if (res != null || res != null)
                {
                    Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.Remove<Resource>(res);                    
                    Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.SubmitChanges();
                }

                Web.Extensions.Hide("lnkDeletePhoto", this);
                Web.Extensions.SetValue<string>("lnkUpload", this, syriVoResourceManager.GetString("Administration_Agents", "Upload_Image"));
                this.ResourceId = 0;
                Web.Extensions.SetValue<string>("imgAgentPicture", this, "../images/white.jpg");
            }
            else
            {
                // Any image URL not containing "white.jpg" is treated as an uploaded picture;
                // "...?FileId=42" yields resource 42.
                if (Web.Extensions.GetValue<string>("imgAgentPicture", this).IndexOf("white.jpg") == -1)
                {

                    int ix = Web.Extensions.GetValue<string>("imgAgentPicture", this).IndexOf("FileId=");
                    string ImageUrl = Web.Extensions.GetValue<string>("imgAgentPicture", this).Substring(ix + 7);

                    if (!string.IsNullOrEmpty(ImageUrl))
                    {
                        // This local ResourceId hides the view-state property, which is therefore
                        // cleared through this.ResourceId.
                        int ResourceId = 0;

                        if (int.TryParse(ImageUrl, out ResourceId))
                        {
                            CMS.Data.Entities.Resource res = CMS.Data.Entities.Resource.GetById(ResourceId);
                            Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.Remove<Resource>(res);
                            Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.SubmitChanges();

                            Web.Extensions.Hide("lnkDeletePhoto", this);
                            Web.Extensions.SetValue<string>("lnkUpload", this, syriVoResourceManager.GetString("Administration_Agents", "Upload_Image"));
                            this.ResourceId = 0;
                            Web.Extensions.SetValue<string>("imgAgentPicture", this, "../images/white.jpg");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds an empty email row. The list is rebuilt from what the user has typed in the
        /// existing rows, so unsaved input survives, and a new row with Id 0 is appended. It then
        /// rebinds and refreshes the pnlEmail update panel.
        /// </summary>
        protected void lnkAddEmail_Click(object sender, EventArgs e)
        {

            List<BO_PersonEmail> list = new List<BO_PersonEmail>();

            foreach (RepeaterItem item in rptContactEmails.Items)
            {
                BO_PersonEmail pe = new BO_PersonEmail();
                HiddenField hid = (HiddenField)(object)item.FindControl("hidId");
                HiddenField hidMls = (HiddenField)(object)item.FindControl("hidImportedFromMlsId");
                TextBox txtEmail = (TextBox)(object)item.FindControl("txtEmail");
                Label lblEmailWeight = (Label)(object)item.FindControl("lblEmailWeight");
                CheckBox chkShowOnline = (CheckBox)(object)item.FindControl("chkShowOnline");
                DropDownList ddl = (DropDownList)(object)item.FindControl("ddlEmailType");

                if (!string.IsNullOrEmpty(hid.Value))
                    pe.Id = int.Parse(hid.Value);
                else
                    pe.Id = 0;

                pe.EmailAddress = txtEmail.Text;
                if (!string.IsNullOrEmpty(hidMls.Value))
                    pe.ImportedFromMlsId = int.Parse(hidMls.Value);
                pe.ShowOnline = chkShowOnline.Checked;
                pe.PersonEmailType = ddl.SelectedValue.ToString();


                list.Add(pe);

                Web.Helper.BindEnum((ListControl)ddl, typeof(Data.EmailType));
                ddl.Items.Remove(ddl.Items.FindByValue("TextMessaging"));
                ddl.Items.Remove(ddl.Items.FindByValue("ContactOther"));
            }

            list.Add(new BO_PersonEmail { Id = 0 });
            rptContactEmails.DataSource = list;
            rptContactEmails.DataBind();
            ((UpdatePanel)(object)this.FindControl("pnlEmail")).Update();
        }

        /// <summary>
        /// Same as adding an email, for phones: the current rows are re-read from their controls, a
        /// row with Id 0 is appended and pnlPhones is refreshed.
        /// </summary>
        protected void lnkAddPhone_Click(object sender, EventArgs e)
        {
            List<BO_PersonPhone> list = new List<BO_PersonPhone>();
            foreach (RepeaterItem item in rptContactPhones.Items)
            {
                BO_PersonPhone pp = new BO_PersonPhone();
                HiddenField hid = (HiddenField)(object)item.FindControl("hidId");
                HiddenField hidMls = (HiddenField)(object)item.FindControl("hidImportedFromMlsId");
                CheckBox chkShowOnline = (CheckBox)(object)item.FindControl("chkShowOnline");
                DropDownList ddl = (DropDownList)(object)item.FindControl("ddlPhoneType");
                TextBox txtAreaCode = (TextBox)(object)item.FindControl("txtAreaCode");
                TextBox txtLocalNumber = (TextBox)(object)item.FindControl("txtLocalNumber");

                if (!string.IsNullOrEmpty(hid.Value))
                    pp.Id = int.Parse(hid.Value);
                else
                    pp.Id = 0;

                pp.LocalNumber = txtLocalNumber.Text;
                if (!string.IsNullOrEmpty(hidMls.Value))
                    pp.ImportedFromMlsId = int.Parse(hidMls.Value);
                pp.ShowOnline = chkShowOnline.Checked;
                pp.PersonPhoneType = ddl.SelectedValue.ToString();

                list.Add(pp);
            }
            list.Add(new BO_PersonPhone { Id = 0 });
            rptContactPhones.DataSource = list;
            rptContactPhones.DataBind();
            ((UpdatePanel)(object)this.FindControl("pnlPhones")).Update();
        }
        /// <summary>
        /// The command argument is the Email id. When a stored link with that id is found, the
        /// PersonEmail and the Email are deleted and the list is reloaded from the data. Otherwise
        /// the row is dropped from the posted rows only.
        /// </summary>
        protected void lnkDeleteEmail_Click(object sender, CommandEventArgs e)
        {
            int email_id = 0;
            int.TryParse(e.CommandArgument.ToString(), out email_id);
            Email em = Email.GetEmailByID(email_id);
            PersonEmail pe = null;
            foreach (PersonEmail pr in currentAgent.ContactablePersonForSite(SiteId).PersonEmails)
            {

                // There is no break, so when several links match, the last one is used.
                if (pr.Email.Id.Equals(email_id))
                {
                    pe = pr;
                }
            }
            if (pe != null && em != null)
            {

                Factory<ralmeVio.Data.DataContext.calviNoDataContext>.Remove<PersonEmail>(pe);
                Factory<ralmeVio.Data.DataContext.calviNoDataContext>.Remove<Email>(em);
                Factory<ralmeVio.Data.DataContext.calviNoDataContext>.SubmitChanges();

                List<BO_PersonEmail> list = new List<BO_PersonEmail>();
                foreach (PersonEmail p in currentAgent.ContactablePersonForSite(SiteId).PersonEmails)
                {
                    list.Add(BO_PersonEmail.PersonEmailToBO(p));
                }
                this.ViewState["listBoPersonEmail"] = list;
                rptContactEmails.DataSource = list;
                rptContactEmails.DataBind();
            }
            else
            {
                // For rows not yet saved, every row except the clicked one is rebuilt from its
                // controls. DataItem is normally null on postback, so a fresh object is filled.
                RepeaterItem itemRepeater = (RepeaterItem)((LinkButton)sender).Parent;
                Repeater rep = (Repeater)itemRepeater.Parent;
                List<BO_PersonEmail> list = new List<BO_PersonEmail>();
                foreach (RepeaterItem item in rep.Items)
                {
                    if (item.ItemIndex != itemRepeater.ItemIndex)
                    {
                        BO_PersonEmail boPersonEmail = (BO_PersonEmail)item.DataItem ?? new BO_PersonEmail { Id = 0 };
                        HiddenField hid = (HiddenField)(object)item.FindControl("hidId");
                        HiddenField hidMls = (HiddenField)(object)item.FindControl("hidImportedFromMlsId");
                        TextBox txtEmail = (TextBox)(object)item.FindControl("txtEmail");
                        Label lblEmailWeight = (Label)(object)item.FindControl("lblEmailWeight");
                        CheckBox chkShowOnline = (CheckBox)(object)item.FindControl("chkShowOnline");
                        DropDownList ddl = (DropDownList)(object)item.FindControl("ddlEmailType");

                        if (hid != null && !string.IsNullOrEmpty(hid.Value))
                            boPersonEmail.Id = int.Parse(hid.Value);
                        else
                            boPersonEmail.Id = 0;

                        boPersonEmail.EmailAddress = txtEmail.Text;
                        if (!string.IsNullOrEmpty(hidMls.Value))
                            boPersonEmail.ImportedFromMlsId = int.Parse(hidMls.Value);
                        boPersonEmail.ShowOnline = chkShowOnline.Checked;
                        boPersonEmail.PersonEmailType = ddl.SelectedValue.ToString();

                        list.Add(boPersonEmail);
                    }
                }
                rptContactEmails.DataSource = list;
                rptContactEmails.DataBind();
            }
        }

        /// <summary>
        /// Same as deleting an email, for phones: a stored phone is deleted in the data and
        /// reloaded, and an unsaved row is dropped from the posted list.
        /// </summary>
        protected void lnkDeletePhone_Click(object sender, CommandEventArgs e)
        {
            int phone_id = 0;
            int.TryParse(e.CommandArgument.ToString(), out phone_id);
            Phone ph = Phone.GetPhoneByID(phone_id);
            PersonPhone pe = null;
            foreach (PersonPhone pr in currentAgent.ContactablePersonForSite(SiteId).PersonPhones)
            {

                if (pr.Phone.Id.Equals(phone_id))
                {
                    pe = pr;
                }
            }
            if (pe != null && ph != null)
            {

                Factory<ralmeVio.Data.DataContext.calviNoDataContext>.Remove<PersonPhone>(pe);
                Factory<ralmeVio.Data.DataContext.calviNoDataContext>.Remove<Phone>(ph);
                Factory<ralmeVio.Data.DataContext.calviNoDataContext>.SubmitChanges();

                List<BO_PersonPhone> list = new List<BO_PersonPhone>();
                foreach (PersonPhone p in currentAgent.ContactablePersonForSite(SiteId).PersonPhones)
                {
                    list.Add(BO_PersonPhone.PersonPhoneToBO(p));
                }
                this.ViewState["listBoPersonPhone"] = list;
                rptContactPhones.DataSource = list;
                rptContactPhones.DataBind();
            }
            else
            {
                RepeaterItem itemRepeater = (RepeaterItem)((LinkButton)sender).Parent;
                Repeater rep = (Repeater)itemRepeater.Parent;
                List<BO_PersonPhone> list = new List<BO_PersonPhone>();
                foreach (RepeaterItem item in rep.Items)
                {
                    if (item.ItemIndex != itemRepeater.ItemIndex)
                    {
                        BO_PersonPhone pp = (BO_PersonPhone)item.DataItem ?? new BO_PersonPhone { Id = 0 };
                        HiddenField hid = (HiddenField)(object)item.FindControl("hidId");
                        HiddenField hidMls = (HiddenField)(object)item.FindControl("hidImportedFromMlsId");
                        CheckBox chkShowOnline = (CheckBox)(object)item.FindControl("chkShowOnline");
                        DropDownList ddl = (DropDownList)(object)item.FindControl("ddlPhoneType");
                        TextBox txtLocalNumber = (TextBox)(object)item.FindControl("txtLocalNumber");

                        if (!string.IsNullOrEmpty(hid.Value))
                            pp.Id = int.Parse(hid.Value);
                        else
                            pp.Id = 0;

                        pp.LocalNumber = txtLocalNumber.Text;
                        if (!string.IsNullOrEmpty(hidMls.Value))
                            pp.ImportedFromMlsId = int.Parse(hidMls.Value);
                        pp.ShowOnline = chkShowOnline.Checked;
                        pp.PersonPhoneType = ddl.SelectedValue.ToString();

                        list.Add(pp);
                    }
                }
                rptContactPhones.DataSource = list;
                rptContactPhones.DataBind();
            }
        }

        /// <summary>
        /// Fills the given Resource from the file the upload controller just received, converting
        /// PNG to JPEG, then saves it. It records its id in ResourceId and deletes the temporary
        /// upload. A non-numeric identifier gives 0 and nothing happens, and failures are logged.
        /// </summary>
        private void UploadFile(CMS.Data.Entities.Resource uploadedFile)
        {

            DJUploadController controller = DJUploadController.GetController(this.Page);
            ralmeVio.DataCore.ObjectDumper.Debug(string.Format("controller.Status --> {0}; CurrentFileIdentifier --> {1}", controller.Status, controller.Status.CurrentFileIdentifier));
            int uploadID = 0;
            try
            {
                uploadID = Convert.ToInt32(controller.Status.CurrentFileIdentifier);
            }
            catch
            {
                uploadID = 0;
            }
            if (uploadID != 0)
            {
                try
                {
                    UploadedFile upFile = UploadedFile.GetById(uploadID);
                    if (upFile != null)
                    {
                        uploadedFile.Size = controller.Status.TotalSize;
                        uploadedFile.FileName = upFile.FileName;
                        uploadedFile.MimeType = upFile.ContentType;
                        uploadedFile.ContentType = uploadedFile.FileContentType(upFile.ContentType);
                        uploadedFile.Uploaded = DateTime.Now;
                        uploadedFile.UploadedById = AdministrationModule.CurrentUser.CurrentUser.Id;
                        uploadedFile.FileContent = upFile.FileContents;
                        // PNG uploads are re-encoded as JPEG through System.Drawing and relabelled
                        // "image/jpeg", so everything stored here is served through the JPEG
                        // handler.
                        if(uploadedFile.MimeType == "image/png")
                        {
                            MemoryStream stream = new MemoryStream(upFile.FileContents.ToArray());
                            System.Drawing.Image img = System.Drawing.Image.FromStream(stream);
                            stream.Close();
                            stream.Dispose();
                            MemoryStream ms = new MemoryStream();
                            img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                            uploadedFile.FileContent = new System.Data.Linq.Binary(ms.ToArray());
                            uploadedFile.MimeType = "image/jpeg";
                            ms.Close();
                            ms.Dispose();
                        }                        
                        uploadedFile.Save();
                        // ResourceId is set only after a successful save, so the caller can tell
                        // from a non-zero value that the upload was stored.
                        ResourceId = uploadedFile.Id;
                        upFile.Delete();   
                    }
                }
                catch (Exception ex)
                {                   
                    ralmeVio.DataCore.ObjectDumper.Error(ex);
                }
            }

        }

        /// <summary>
        /// Handles a picture uploaded in this postback. It stores the file in the agent's folder
        /// under the site's image category, creating the category and folder when missing, and
        /// updates the preview. Any exception is logged and swallowed, so lnkSave_Click continues
        /// either way.
        /// </summary>
        private void ProcessUploadFile()
        {
            ralmeVio.DataCore.ObjectDumper.Debug(string.Format("{0} --> start uploading file", DateTime.Now));
            try
            {
                DJUploadController controller = DJUploadController.GetController(this.Page);
                // 0 means nothing was uploaded in this request, and the method returns before
                // touching the data.
                int uploadID = Convert.ToInt32(controller.Status.CurrentFileIdentifier);
                if (uploadID == 0)
                    return;

                #region Upload Photo

                CMS.Data.Entities.Resource res = new CMS.Data.Entities.Resource();
                // When the agent already has a picture resource it is reused and overwritten;
                // otherwise a new Resource is filled.
                if (currentAgent.ContactablePersonForSite(SiteId).Media != null)
                {
                    if (currentAgent.ContactablePersonForSite(SiteId).Media.ResourceId.HasValue)
                    {
                        res = CMS.Data.Entities.Resource.GetById(currentAgent.ContactablePersonForSite(SiteId).Media.ResourceId.Value);
                    }
                }

                // A missing image category for the site is created as a locked system category
                // named "Agents".
                CMS.Data.Entities.ResourceCategory resCategory = CMS.Data.Entities.ResourceCategory.SelResourceCategoryByType(CMS.ResourceCategoryTypes.ImagePropertyType, SiteId);
                if (resCategory == null)
                {
                    resCategory = Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.GetNewEntity<CMS.Data.Entities.ResourceCategory, int>();
                    resCategory.CategoryType = CMS.CategoryType.System;
                    resCategory.CategoryName = "Agents";
                    resCategory.IsLocked = true;
                    resCategory.SiteId = SiteId;
                    resCategory.CreatedById = AdministrationModule.CurrentUser.CurrentUser.Id;
                }
                // Each agent gets a subfolder named after Person.FullName, created when missing,
                // so a name change leads to a new folder.
                CMS.Data.Entities.ResourceCategory rootResCategory = resCategory.Subfolders.Where(s => s.CategoryName.Equals(currentAgent.Person.FullName)).FirstOrDefault();
                if (rootResCategory == null)
                {
                    rootResCategory = Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.GetNewEntity<CMS.Data.Entities.ResourceCategory, int>();
                    rootResCategory.CategoryType = CMS.CategoryType.System;
                    rootResCategory.CategoryName = currentAgent.Person.FullName;
                    rootResCategory.RootFolder = resCategory;
                    rootResCategory.IsLocked = true;
                    rootResCategory.SiteId = SiteId;
                    rootResCategory.CreatedById = AdministrationModule.CurrentUser.CurrentUser.Id;
                }
                res.ResourceCategory = rootResCategory;

                UploadFile(res);

                // Built from ResourceId as UploadFile left it. If the upload was not stored this
                // is the earlier id, or 0.
                string imageUrl = string.Format("{0}GetImageJpeg.ashx?FileId={1}", ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID, "FilesUrlBase"), ResourceId);

                // For an existing agent the new picture is attached to Media and committed at once
                // in both data contexts. A new agent only gets the preview, and lnkSave_Click
                // attaches the Media from ResourceId when it saves.
                if (currentAgent.Id != 0)
                {
                    if (ResourceId != 0)
                    {
                        this.MediaFileName = res.FileName;
                        this.ResourceId = res.Id;

                        Web.Extensions.SetValue<string>("imgAgentPicture", this, string.Format("{0}GetImageJpeg.ashx?FileId={1}", CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID, "FilesUrlBase"), ResourceId));

                        ContactablePerson cp = currentAgent.ContactablePersonForSite(SiteId);
                        cp.Media = cp.Media ?? new Media();
                        cp.Media.MediaUrl = imageUrl;
                        cp.Media.MediaFileName = this.MediaFileName;
                        cp.Media.ResourceId = this.ResourceId;

                        Factory<ralmeVio.CMS.Data.DataContext.DataCMSDataContext>.SubmitChanges();
                        Factory<ralmeVio.Data.DataContext.calviNoDataContext>.SubmitChanges();
                    }
                }

                // The preview, delete link and "Change_Image" caption are updated even for a new
                // agent that has not been saved.
                Web.Extensions.SetValue<string>("imgAgentPicture", this, imageUrl);
                Web.Extensions.Show("lnkDeletePhoto", this);
                Web.Extensions.SetValue<string>("lnkUpload", this, syriVoResourceManager.GetString("Administration_Agents", "Change_Image"));

                #endregion

            }
            catch (Exception ex)
            {
                ralmeVio.DataCore.ObjectDumper.Error(ex);
                return;
            }
            ralmeVio.DataCore.ObjectDumper.Debug(string.Format("{0} --> end uploading file", DateTime.Now));

        }

        /// <summary>
        /// Upload event handler: it runs the full save, so choosing a file also saves the rest of
        /// the form.
        /// </summary>
        protected void UploadFile(object sender, EventArgs e)
        {
            lnkSave_Click(sender, e);
        }


    }
}
