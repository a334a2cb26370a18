/*
 * Gives property website modules a shared base, with its own cache key prefix. Most data comes
 * from PropertyWebsite, fetched by the query-string site alias through the per-request cache
 * manager. ListingId and ListingName come from it, CurrentListing loads listing details by that
 * id, and PocList builds contact entries from the listing and the site's POCs, with the owner
 * first when one is known. LoadPage runs from Page_Load after OnInit has created the cache
 * manager. It sets page meta data, fills in a default form title and binds the POC list to
 * whichever listed-by repeater the control contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using ralmeVio.Components;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.Web.CacheManager;
using Listing = ralmeVio.Data.Entities.Listing;
using PropertyWebsite = ralmeVio.CMS.Data.Entities.PropertyWebsite;

namespace ralmeVio.Web
{
    public class syriVoPropertyWebsiteModuleBaseRoot : UserControl,IFormTitles,IMapModule
    {
        protected const string CACHE_KEY_FORMAT = "PropertyWebsite-CacheKey-SiteAliasId:{0}-PrivateCacheKey:{1};";
        protected ICacheManager _cacheManager;
        public bool IsPhoneRequired
        {
            // Each flag getter writes false into ViewState on first read when nothing is stored,
            // so an unset flag reads false and that false is then kept in ViewState.
            get { if (ViewState["IsPhoneRequired"] == null) ViewState["IsPhoneRequired"] = false; return (bool)ViewState["IsPhoneRequired"]; }
            set { ViewState["IsPhoneRequired"] = value; }
        }

        public bool IsFirstNameRequired
        {
            get { if (ViewState["IsFirstNameRequired"] == null) ViewState["IsFirstNameRequired"] = false; return (bool)ViewState["IsFirstNameRequired"]; }
            set { ViewState["IsFirstNameRequired"] = value; }
        }

        public bool IsLastNameRequired
        {
            get { if (ViewState["IsLastNameRequired"] == null) ViewState["IsLastNameRequired"] = false; return (bool)ViewState["IsLastNameRequired"]; }
            set { ViewState["IsLastNameRequired"] = value; }
        }

        public bool IsAddressRequired
        {
            get { if (ViewState["IsAddressRequired"] == null) ViewState["IsAddressRequired"] = false; return (bool)ViewState["IsAddressRequired"]; }
            set { ViewState["IsAddressRequired"] = value; }
        }

        public bool IsSubjectRequired
        {
            get { if (ViewState["IsSubjectRequired"] == null) ViewState["IsSubjectRequired"] = false; return (bool)ViewState["IsSubjectRequired"]; }
            set { ViewState["IsSubjectRequired"] = value; }
        }

        public bool ShowAddressField
        {
            get { if (ViewState["ShowAddressField"] == null) ViewState["ShowAddressField"] = false; return (bool)ViewState["ShowAddressField"]; }
            set { ViewState["ShowAddressField"] = value; }
        }

        public string MapKey
        {
            // An unset MapKey reads as an empty string, unlike FormTitle, which reads null.
            get { return ViewState["MapKey"] != null ? ViewState["MapKey"].ToString() : string.Empty; }
            set { ViewState["MapKey"] = value; }
        }

        public string FormTitle
        {
            get { return ViewState["FormTitle"] != null ? (string)ViewState["FormTitle"] : null; }
            set { ViewState["FormTitle"] = value; }
        }
        protected string PopupContactTemplateToLoad
        {
            get
            {
                return "~/ModulesPropertyWebsites/PropertyWebsitesTemplates/PropertyWebsite-PrintFlyerContactTemplate.ascx";
            }
        }
        protected string ContactTemplateToLoad
        {
            get
            {
                return "~/ModulesPropertyWebsites/PropertyWebsites-POCTemplate.ascx";
            }
        }
        protected string ContactTemplateHomeToLoad
        {
            get
            {
                return "~/ModulesPropertyWebsites/PropertyWebsites-HomePOCTemplate.ascx";
            }
        }
        public string AgentIds
        {
            get
            {
                string cacheKey = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "AgentIds");
                // Cached under "AgentIds". Null when PocList is null; otherwise whatever the
                // AgentIds extension builds from the list.
                var opc = _cacheManager.Get<string>(cacheKey, () =>
                {
                    List<ListingPoc> poc = PocList;
                    return poc?.AgentIds();
                });
                return opc;
            }
        }
        public List<ListingPoc> PocList
        {
            get
            {
                string cacheKey = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "PocList");
                List<ListingPoc> opc = _cacheManager.Get<List<ListingPoc>>(cacheKey, () =>
                {
                    // LoadPage reads PocList twice, once for the data source and once for its
                    // count; both reads go through this key.
                    return GetPocList(CurrentListing);
                });
                return opc;
            }
        }
        private List<ListingPoc> WebsitePOCs
        {
            get
            {
                int propertyID = 0;
                bool isListingWebsite = false;

                // Without a PropertyWebsite, the call gets property id 0, ListingId 0 and true for
                // its last argument, since isListingWebsite stays false.
                if (PropertyWebsite != null)
                {
                    propertyID = PropertyWebsite.Id;
                    isListingWebsite = PropertyWebsite.AgentWebsite;
                }

                return MemberSite.PropertySitePOCs(RewriteUrlHelper.SiteID, propertyID, ListingId, !isListingWebsite);
            }
        }

        protected int ListingId
        {
            get
            {
                // 0 means no property website was found for the alias.
                if (PropertyWebsite != null)
                {
                    return PropertyWebsite.ListingId;
                }
                return 0;
            }
        }

        int siteAliasId = 0;

        protected int SiteAliasId
        {
            get
            {
                // Same lazy parse as the agent base: 0 means "not parsed", so a missing or invalid
                // alias is parsed again on every read and stays 0.
                if (siteAliasId == 0)
                {
                    int.TryParse(Request.QueryString["CurrentSiteAliasId"], out siteAliasId);
                }

                return siteAliasId;
            }
        }

        protected int OwnerMemberId
        {
            get
            {
                int ownerMemberId = 0;
                // Read afresh on every access. An absent or non-numeric value gives 0, which
                // GetPocList treats as no query-string owner.
                if (Request.QueryString["OwnerMemberId"] != null)
                {
                    int.TryParse(Request.QueryString["OwnerMemberId"], out ownerMemberId);
                }

                return ownerMemberId;
            }
        }

        protected PropertyWebsite PropertyWebsite
        {
            get
            {
                // Many properties here read PropertyWebsite. Each read goes through the cache
                // manager under the "PropertyWebsite" key rather than calling GetBySiteAlias
                // directly.
                string cacheKey = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "PropertyWebsite");
                var website = _cacheManager.Get(cacheKey, () =>
                {
                    return PropertyWebsite.GetBySiteAlias(SiteAliasId);
                });
                return website;
            }
        }

        protected object CurrentListing
        {
            get
            {
                string cacheKey = string.Format(CACHE_KEY_FORMAT, SiteAliasId, "CurrentListing");
                var instruction = _cacheManager.Get<object>(cacheKey, () =>
                {
                    // ListingId is 0 when there is no property website, and that 0 is passed on as
                    // is.
                    return Listing.ListDetails(ListingId, RewriteUrlHelper.SiteID);
                });
                return instruction;
            }
        }

        protected string ListingName
        {
            get
            {
                if (PropertyWebsite != null)
                    return PropertyWebsite.ListingName;
                return string.Empty;
            }
        }
        public List<ListingPoc> GetPocList(object dataItem)
        {
            // Starts from the entries CreatePocList makes from the data item and the site's POCs.
            List<ListingPoc> baseItems = ItemBase.CreatePocList(dataItem, WebsitePOCs);
            // The query-string owner takes priority over the stored owner; with no PropertyWebsite
            // there is no stored owner.
            int? ownerid = OwnerMemberId > 0 ? (int?)OwnerMemberId : PropertyWebsite?.OwnerMemberId;
            if (ownerid != null)
                baseItems = baseItems.OrderBy(poc => poc.AgentId != ownerid).ThenBy(poc => poc.PocWeight(dataItem)).ToList();
            return baseItems;
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            _cacheManager = new PerRequestCacheManager(Context);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            LoadPage();
        }
        protected virtual void LoadPage()
        {
            // Meta description, keywords and title are set only when a property website exists for
            // the alias.
            if (PropertyWebsite != null)
            {
                ((PageBase)Page).MetaDescription = PropertyWebsite.MetaDescription;   
                ((PageBase)Page).MetaKeywords = PropertyWebsite.MetaKeywords;
                ((PageBase)Page).SetTitle(PropertyWebsite.MetaTitle);
            }
                

            // A title set before load is kept; otherwise the "FillInTheContactForm" message is
            // used.
            if (string.IsNullOrEmpty(FormTitle))
                FormTitle = syriVoResourceManager.GetString("Messages", "FillInTheContactForm");

            string templateToLoad = string.Empty;

            MultiTemplateRepeater rptListedBy = null;

            // The three lookups run in order and each hit overwrites the one before. If several
            // repeaters exist, rptHomeListedBy wins over rptListedBy, which wins over
            // rptPopupListedBy, and each is paired with its own template path.
            MultiTemplateRepeater rptPopupListedBy = (MultiTemplateRepeater)FindControl("rptPopupListedBy");
            if (rptPopupListedBy != null)
            {
                rptListedBy = rptPopupListedBy;
                templateToLoad = PopupContactTemplateToLoad;
            }
            MultiTemplateRepeater rptListedByTemp = (MultiTemplateRepeater)FindControl("rptListedBy");
            if (rptListedByTemp != null)
            {
                rptListedBy = rptListedByTemp;
                templateToLoad = ContactTemplateToLoad;
            }
            MultiTemplateRepeater rptListedByHome = (MultiTemplateRepeater)FindControl("rptHomeListedBy");
            if (rptListedByHome != null)
            {
                rptListedBy = rptListedByHome;
                templateToLoad = ContactTemplateHomeToLoad;
            }

            if (rptListedBy != null)
            {
                // The loaded template and the expression string are added together to the
                // repeater's custom item templates before the POC list is bound.
                CustomItemTemplate item = new CustomItemTemplate();
                ITemplate template = Page.LoadTemplate(templateToLoad);
                item.ItemTemplate = template;
                item.Expression = string.Format("(FullName@NotEqual@NULL)");
                rptListedBy.CustomItemTemplates.Add(item);
                // The second read of PocList supplies the total count passed along with the list.
                rptListedBy.DataSource =new CustomDataSource( PocList, PocList.Count);
                rptListedBy.DataBind();
            }
        }
        /// <summary>
        /// Builds "city, state" and appends the zip in a div with class zip. Example: Austin, TX,
        /// 78701 gives "Austin, TX&lt;div class='zip'&gt;, 78701&lt;/div&gt;", and only zip 78701
        /// gives "&lt;div class='zip'&gt;78701&lt;/div&gt;". Arguments must be non-null because
        /// each is converted with ToString. DBNull.Value converts to an empty string and is
        /// skipped.
        /// </summary>
        public static string RefactorAddress(object city, object state, object zip)
        {
            string address = string.Empty;
            string sCity = city.ToString();
            if (!string.IsNullOrEmpty(sCity))
                address = sCity;
            string sState = state.ToString();
            if (!string.IsNullOrEmpty(sState))
            {
                if (string.IsNullOrEmpty(address))
                    address = sState;
                else
                    address += ", " + sState;
            }
            string sZip = zip.ToString();
            if (!string.IsNullOrEmpty(sZip))
            {
                if (string.IsNullOrEmpty(address))
                    address = string.Format("<div class='zip'>{0}</div>", sZip);
                else
                    address += string.Format("<div class='zip'>, {0}</div>", sZip);
            }
            return address;
        }
    }
}
