/*
 * Backs an agent-website contact form built on ContactBase. The agent id comes from view state or
 * the query string, the matching member is looked up once per request through a cache, and the
 * outgoing email goes to that agent's office or personal address before falling back to configured
 * recipients. Form values are read from named controls through Extensions.GetValue. On first load
 * the page fills its data and may redirect mail to the listing office, and after a send it clears
 * the controls. _cacheManager is created in OnInit, so CurrentAgent and To work only after
 * initialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using ralmeVio.DataCore;
using ralmeVio.Data;
using ralmeVio.Data.Entities;

using ralmeVio.Web.CacheManager;

namespace ralmeVio.Web
{
    public abstract class syriVoAgentWebsiteContactBase : ContactBase
    {
        /// <summary>
        /// {0} is the site alias id and {1} a private key; for example, alias 5 with "CurrentAgent"
        /// gives "AgentWebsite-CacheKey-SiteAliasId:5-PrivateCacheKey:CurrentAgent;".
        /// </summary>
        protected const string CACHE_KEY_FORMAT = "AgentWebsite-CacheKey-SiteAliasId:{0}-PrivateCacheKey:{1};";

        /// <summary>
        /// Null until OnInit assigns a new per-request instance.
        /// </summary>
        protected CacheManager.ICacheManager _cacheManager;

        #region Properties

        protected override int CustomAgentPOC
        {
            get
            {
                int agentId = 0;
                // View state takes priority over the query string, so once the setter has stored a
                // value, postbacks keep it.
                if (ViewState["CustomAgentPOC"] != null)
                    agentId = int.Parse(ViewState["CustomAgentPOC"].ToString());
                else
                {
                    // A missing or non-numeric query value leaves agentId at 0, because TryParse
                    // writes 0 on failure.
                    if (!String.IsNullOrEmpty(Request.QueryString["CustomAgentPOC"]))
                        int.TryParse(Request.QueryString["CustomAgentPOC"], out agentId);
                }

                return agentId;
            }
            set
            {
                ViewState["CustomAgentPOC"] = value;
            }
        }


        /// <summary>
        /// Builds a list holding at most one criterion, which filters members by CustomAgentPOC.
        /// </summary>
        List<DataCore.Criteria> SearchCriteria
        {
            get
            {
                List<DataCore.Criteria> lstCriterions = new List<DataCore.Criteria>();
                DataCore.Criteria objCriterion = new DataCore.Criteria();
                CriteriaStruct objCriteriaStruct;

                objCriteriaStruct = CriteriaDictionary.GetCriteriaStruct("AgentPageAgentId");
                // A result equal to the default struct means the key has no entry in the
                // dictionary, and the list is returned empty.
                if (!objCriteriaStruct.Equals(new CriteriaStruct()))
                {
                    objCriterion.ObjectKey = objCriteriaStruct;
                    objCriterion.Value = CustomAgentPOC;
                }
                else
                    objCriterion = null;

                if (objCriterion != null)
                {
                    // The operand is copied from the dictionary entry, so the comparison used is
                    // whatever that entry defines.
                    objCriterion.Operand = objCriteriaStruct.Operand;
                    lstCriterions.Add(objCriterion);
                }

                return lstCriterions;
            }
        }

        private int siteAliasId = 0;

        protected int SiteAliasId
        {
            get
            {
                // Zero doubles as "not yet read", so a missing or zero alias id is parsed again on
                // each access and stays 0.
                if (siteAliasId == 0)
                {
                    int.TryParse(Request.QueryString["CurrentSiteAliasId"], out siteAliasId);
                }
                return siteAliasId;
            }
        }

        protected object CurrentAgent
        {
            get
            {
                string cacheKey = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "CurrentAgent");

                // The lambda supplies the agent for this key when the cache manager has no stored
                // value, so repeated reads such as the two in To can share one lookup.
                var result = _cacheManager.Get<object>(cacheKey, () =>
                {
                    object agent = null;

                    // Page 0 with page size 1 and no ordering asks only for the first matching
                    // member.
                    IList agentList = Data.Entities.Member.List(SearchCriteria, new List<OrderByStruct>(), 0, 1, ralmeVio.Web.RewriteUrlHelper.SiteID).DataSource as IList;
                    // With no match, an anonymous object with zero ids and "N/A" strings is
                    // returned, so callers that read fields by name still get values, and To
                    // treats "N/A" as absent.
                    if (agentList.Count > 0)
                        agent = agentList[0];
                    else
                        agent = new { _IsPrimary = false, _MemberID = 0, _OfficeID = 0, RES = 0, NAME = "N/A", LAST_NAME = "N/A", FIRST_NAME = "N/A", EMAIL = "N/A", POSITION = "N/A", _OFFICE_NAME = "N/A", _OFFICE_PHONE_FAXURL = "N/A", _CITY = "N/A", _OFFICE_PHONE = "N/A", _OFFICE_NAME2 = "N/A", _PHOTO = "N/A", _STATE = "N/A", _DETAIL_PHOTO = "N/A", _OFFICE_PHONE_FAX = "N/A", _LIST_PHOTO = "N/A", _URL_NAME = "N/A", _URL_NAME2 = "N/A", _URL_PHOTO = "N/A", DETAIL_PHOTO = "N/A", EMAIL2 = "N/A", OfficeEmail = "N/A", PersonalEmail = "N/A" };

                    return agent;
                });

                return result;
            }
        }


        #endregion //Properties

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Runs after base.OnInit and before Page_Load, so the cache exists when the page first
            // reads CurrentAgent.
            _cacheManager = new CacheManager.PerRequestCacheManager(Context);
        }

        protected virtual void LoadPage()
        {
            if (!this.Page.IsPostBack)
            {
                // Only an empty title is replaced, and only on first load, so a title set
                // elsewhere is kept.
                if (string.IsNullOrEmpty(FormTitle))
                    FormTitle = syriVoResourceManager.GetString("Messages", "FillInTheContactForm");
            }
        }

        #region Private Methods

        private string ListingOfficeEmail
        {
            get
            {
                string listingOfficeEmail = string.Empty;
                if (!string.IsNullOrEmpty(Request.QueryString["ListingOfficeId"]))
                {
                    // The query value is read with int.Parse, so it must be numeric. The result is
                    // empty when the office or its display email is missing.
                    Data.Entities.Office office = Data.Entities.Office.GetByOfficeId(int.Parse(Request.QueryString["ListingOfficeId"]));
                    if (office != null && office.DisplayEmail != null)
                        listingOfficeEmail = office.DisplayEmail.EmailAddres;
                }

                return listingOfficeEmail;
            }
        }


        /// <summary>
        /// On first load it fills the data and then replaces SendEmailTo with the listing office
        /// email when there is one. Required fields and LoadPage run on every request.
        /// </summary>
        protected virtual void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                FillData();
                if (!string.IsNullOrEmpty(this.ListingOfficeEmail))
                    this.SendEmailTo = this.ListingOfficeEmail;

            }

            InitializeRequiredFields();

            LoadPage();
        }

        protected virtual void ClearForm()
        {
            Extensions.SetValue<string>("txtFirstName", this, string.Empty);
            Extensions.SetValue<string>("txtLastName", this, string.Empty);
            Extensions.SetValue<string>("txtEmail", this, string.Empty);
            Extensions.SetValue<string>("txtPhone", this, string.Empty);
            Extensions.SetValue<string>("txtSubject", this, string.Empty);
            Extensions.SetValue<string>("txtMessage", this, string.Empty);

            Extensions.SetValue<string>("txtAddress", this, string.Empty);

            Extensions.SetValue<string>("txtZip", this, string.Empty);

            // The Are You list is cleared only when it is shown, which matches AddOtherDetails.
            if(this.ShowAreYou)
                Extensions.SetValue<string>("ddlAreYou", this, string.Empty);
        }

        #endregion //Private Methods

        #region ButtonEvents
        protected void lnkSend_Click(object sender, EventArgs e)
        {
            // The send runs before the clear because the property getters read the typed values
            // from the same controls.
            this.SendEmailAndRegisterContact();
            this.ClearForm();
        }
        #endregion // ButtonEvents
        protected override ContactType ContactType
        {
            get { return ContactType.AgentWebsite; }
        }

        protected override ContactActivityType ActivityType
        {
            get { return ContactActivityType.Contact; }
        }


        public override string ActivityShortName
        {
            get
            {
                // The getter always returns the resource string for Contact; a value passed to the
                // setter is stored on the base but not read back here.
                return syriVoResourceManager.GetContactActivityString(ContactActivityType.Contact.ToString());
            }
            set
            {
                base.ActivityShortName = value;
            }
        }

        protected override string Message
        {
            get { return Extensions.GetValue<string>("txtMessage", this); }
        }

        protected override string ExtraContent
        {
            get { return string.Empty; }
        }

        protected override string Subject
        {
            // A blank subject box falls back to ActivityTypeDescription; typing "Question" returns
            // "Question".
            get { return (string.IsNullOrEmpty(Extensions.GetValue<string>("txtSubject", this))) ? ActivityTypeDescription : Extensions.GetValue<string>("txtSubject", this); }
        }

        protected override string From
        {
            get { return Extensions.GetValue<string>("txtEmail", this); }
        }

        protected override string To
        {
            get
            {
                #region DbOperation for CurrentAgent
                // The order is OfficeEmail, then PersonalEmail, then the SendEmailTo key value,
                // then the SendEmailTo property. For example, an empty OfficeEmail with a set
                // PersonalEmail returns the personal address, while the placeholder agent's "N/A"
                // values skip straight to the configured recipients.
                dynamic agentEmail = Utils.GetValue((dynamic)CurrentAgent, "OfficeEmail").ToString();

                if (!string.IsNullOrEmpty(agentEmail) && !"N/A".Equals(agentEmail))
                    return agentEmail;

                agentEmail = Utils.GetValue((dynamic)CurrentAgent, "PersonalEmail").ToString();

                if (!string.IsNullOrEmpty(agentEmail) && !"N/A".Equals(agentEmail))
                    return agentEmail;

                if (!string.IsNullOrEmpty(this.GetValueByKey("SendEmailTo")))
                    return this.GetValueByKey("SendEmailTo");
                else
                    return SendEmailTo;
                #endregion
            }
        }


        protected override string TextTo
        {
            get
            {
                // No SendTextTo value means an empty string, not null.
                if (!string.IsNullOrEmpty(this.GetValueByKey("SendTextTo")))
                    return this.GetValueByKey("SendTextTo");
                else
                    return string.Empty;
            }
        }

        protected override void AddOtherDetails(SerializableDictionary<string, string> otherDetails)
        {
            // The address is added only when typed, but Are You is added whenever it is shown,
            // even with an empty choice.
            if (!string.IsNullOrEmpty(Extensions.GetValue<string>("txtAddress", this)))
                otherDetails.Add(syriVoResourceManager.GetString("Listing", "Address"), Extensions.GetValue<string>("txtAddress", this));

            if(this.ShowAreYou)
                otherDetails.Add(syriVoResourceManager.GetString("Listing", "AreYou"), Extensions.GetValue<string>("ddlAreYou", this));
        }

        protected override string FirstName
        {
            get { return Extensions.GetValue<string>("txtFirstName", this); }
        }

        protected override string LastName
        {
            get { return Extensions.GetValue<string>("txtLastName", this); }
        }

        protected override string Phone
        {
            get { return Extensions.GetValue<string>("txtPhone", this); }
        }

        protected override string MemberId
        {
            get { return GetValueByKey("MemberId"); }
        }

        public override bool UseForLeadRotation
        {
            get
            {
                // Returns false unless the UseForLeadRotation view state entry exists; otherwise
                // the base value is used.
                if (ViewState["UseForLeadRotation"] == null)
                    return false;
                else
                    return base.UseForLeadRotation;
            }
            set
            {
                base.UseForLeadRotation = value;
            }
        }

        protected override DateTime ContactActivityDate
        {
            // Server local time at the moment of reading, so each read can differ.
            get { return DateTime.Now; }
        }
    }
}
