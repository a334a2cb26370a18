/*
 * Defines the string values the web layer uses to name its settings, page options and form fields,
 * as public const fields grouped by feature area, plus one static method, BindSettings, that lists
 * them all through reflection. Most values are the constant's words in Pascal case, so
 * ADMIN_DEFAULT_PAGE_SIZE holds "AdminDefaultPageSize"; several keep upper case, underscores or a
 * different wording, and only the value matters at run time. Because each member is a compile-time
 * constant, its value is copied into every calling assembly, so a changed value reaches other
 * projects only after they are rebuilt. BindSettings sorts by value, so every public field must
 * stay static and hold a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ralmeVio.Web
{
    /// <summary>
    /// The class has no instance members. BindSettings calls typeof(Constants).GetFields() with no
    /// binding flags, which returns public fields only, so any public field added here joins its
    /// output and private ones do not. That method reads each field with GetValue(null), which
    /// works only for static fields; a public instance field would make it throw. It orders the
    /// results with the default object comparer, which compares strings with string.CompareTo; a
    /// constant of another type, such as an int, would meet a string in that comparison and raise
    /// an ArgumentException.
    /// </summary>
    public class Constants
    {
    #region AdminConstants
        /// <summary>
        /// Admin keys. This value, "AdminAllowListingDuplication", shows the usual pattern here:
        /// the constant name is upper case with underscores, and the value is the same words joined
        /// in Pascal case.
        /// </summary>
        public const string ADMIN_ALLOW_LISTING_DUPLICATION = "AdminAllowListingDuplication";
        /// <summary>
        /// Distinct from DEFAULT_PAGE_SIZE further down, whose value is "DefaultPageSize", so the
        /// admin page size and the general page size are two separate keys even though both
        /// describe a page size.
        /// </summary>
        public const string ADMIN_DEFAULT_PAGE_SIZE         = "AdminDefaultPageSize";
        #endregion
        #region Instagram
        /*
        /// 1.	Go to http://instagram.com/developer/
        /// 2.	Login to Instagram as yourself and not your client
        /// 3.	Create a client using your own information
        /// 4.	It doesn't matter what you put for website or redirect_uri
        /// 5.	Enter the redirect link given back after the client has been created
        /// 6.	Enter code into Code Form
        /// 7.	Gets turned into an auth_token
        /// 8.	auth_token is used in the url to any other requests following format https://api.instagram.com/v1/ENDPOINT?access_token=ACCESS-TOKEN
        /// 9.	For google maps geo codes, use iPhone Google code
        */
        public const string INSTAGRAM_CLIENT_ID = "InstagramClientId";
        /// <summary>
        /// Every Instagram value starts with "Instagram", so none of these keys can clash with the
        /// general keys below, such as the bare "Code" or "AccessToken" text that appears nowhere
        /// else in the class.
        /// </summary>
        public const string INSTAGRAM_EXPIRED_TOKEN = "InstagramExpiredToken";
        /// <summary>
        /// Holds only the key text "InstagramClientSecret", not a secret; the same is true of the
        /// access token, code and redirect keys beside it.
        /// </summary>
        public const string INSTAGRAM_CLIENT_SECRET = "InstagramClientSecret";
        public const string INSTAGRAM_REDIRECT_URI = "InstagramRedirectUri";
        public const string INSTAGRAM_CODE = "InstagramCode";
        public const string INSTAGRAM_ACCESS_TOKEN = "InstagramAccessToken";
        public const string INSTAGRAM_TAG_NAME = "InstagramTagName";
        public const string INSTAGRAM_PROFILE_PAGE = "InstagramProfilePage";
        public const string INSTAGRAM_MEDIA_TYPE = "InstagramMediaType";
        /// <summary>
        /// The unit, minutes, appears only in the key text itself. Nothing in this class converts
        /// or checks the value stored under this key.
        /// </summary>
        public const string INSTAGRAM_CACHE_EXPIRATION_IN_MINUTES = "InstagramCacheExpirationInMinutes";
        /// <summary>
        /// Key for a count of Instagram items; this class sets no default, lower bound or upper
        /// bound for it.
        /// </summary>
        public const string INSTAGRAM_HOW_MANY = "InstagramHowMany";
        #endregion
        #region Zillow
        /// <summary>
        /// Zillow keys. The value ends in "ID" in upper case, unlike the "Id" endings used by most
        /// other identifiers here, such as "InstagramClientId". Any case-sensitive comparison must
        /// use the value exactly as written.
        /// </summary>
        public const string ZILLOW_WEB_SERVICES_ID = "ZillowWebServicesID";
        /// <summary>
        /// The enable flag and the review limit are separate keys, so a site can hold a
        /// MaxZillowReviews entry while the reviews stay switched off.
        /// </summary>
        public const string ENABLE_ZILLOW_REVIEWS = "EnableZillowReviews";
        public const string ZILLOW_SCREEN_NAME = "ZillowScreenName";
        public const string MAX_ZILLOW_REVIEWS = "MaxZillowReviews";
        #endregion
        #region Youtube
        /// <summary>
        /// The value is spelled "YouTube" with a capital T while the constant name uses YOUTUBE;
        /// only the value is compared at run time, so the name's casing has no effect.
        /// </summary>
        public const string YOUTUBE_API_KEY = "YouTubeApiKey";
        public const string ENABLE_YOUTUBE_REVIEWS = "EnableYouTubeReviews";
        public const string YOUTUBE_PLAYLIST_ID = "YouTubePlaylistId";
        public const string YOUTUBE_MAXITEMS = "YouTubeMaxItems";
        /// <summary>
        /// This value and the next contain an underscore, "YouTubeViewMoreButton_Visible" and
        /// "YouTubeViewAllButton_Visible", so they cannot be rebuilt from their constant names by
        /// the usual Pascal-case pattern.
        /// </summary>
        public const string YOUTUBE_VIEWMORE_VISIBLE = "YouTubeViewMoreButton_Visible";
        public const string YOUTUBE_VIEWALL_VISIBLE = "YouTubeViewAllButton_Visible";

        #endregion
        #region Assets and CSS files
        /// <summary>
        /// The region is named for assets and CSS, but it also holds DEFAULT_VIEW_TIPS. The four
        /// keys after it separate page styles, popup styles, scripts and agent subsite styles, so
        /// each can be set on its own.
        /// </summary>
        public const string DEFAULT_VIEW_TIPS = "DefaultViewTips";
        public const string PAGES_CSS_FILES = "PagesCssFiles";
        public const string POPUPS_CSS_FILES = "PopupsCssFiles";
        public const string JS_FILES = "JsFiles";
        public const string AGENT_SUBSITE_CSS_FILES = "AgentSubsiteCssFiles";
        #endregion
    #region Contact
        /// <summary>
        /// The region labelled Contact runs to the line before the xml document region. It holds
        /// many more than contact keys: page names, SEO formats, search, featured items, maps, form
        /// fields, notification rules and cookie settings.
        /// </summary>
        public const string CONTACT_TYPE = "ContactType";
        public const string FILESURLBASE = "FilesUrlBase";
        /// <summary>
        /// The value repeats the constant name's own spelling, "SiteDefaultPageExtenssion", so any
        /// stored entry must use that exact text.
        /// </summary>
        public const string SITE_DEFAULT_PAGE_EXTENSSION = "SiteDefaultPageExtenssion";
        public const string APPLICATIONTHEME = "ApplicationTheme";
        public const string CITIESCOUNT = "CitiesCount";
        public const string COUNTIESCOUNT = "CountiesCount";
        public const string CULTURE = "Culture";
        public const string REMOVE_FADING = "RemoveFading";
        public const string LOGINMASTERPAGE = "LoginMasterPage";
        /// <summary>
        /// A second login master page key kept beside LOGINMASTERPAGE; the two values differ only
        /// by the "V25" prefix.
        /// </summary>
        public const string V25LOGINMASTERPAGE = "V25LoginMasterPage";
        public const string DETAILS_PAGE = "DetailsPage";
        public const string SEARCH_PAGE = "SearchPage";
        public const string SEARCH_RESULTS_PAGE = "SearchResultsPage";
        public const string RESULTS_PHOTO_WIDTH = "ResultsPhotoWidth";
        public const string IS_IFRAME = "IsIframe";
        public const string IS_HOME_PAGE_SEARCH = "IsHomePageSearch";
        public const string ENABLE_MULTIPLE_TOWN_SEARCH = "EnableMultipleTownSearch";
        public const string ORDER_BY_STRING = "OrderByString";
        /// <summary>
        /// The three plain meta format keys here and the three SEO_ ones below have different
        /// values, "TitleMetaFormat" against "SeoTitleMetaFormat", so setting one group does not
        /// set the other.
        /// </summary>
        public const string TITLEMETAFORMAT = "TitleMetaFormat";
        public const string DESCRIPTIONMETAFORMAT = "DescriptionMetaFormat";
        public const string KEYWORDSMETAFORMAT = "KeywordsMetaFormat";
        public const string SEO_TITLEMETAFORMAT = "SeoTitleMetaFormat";
        public const string SEO_DESCRIPTIONMETAFORMAT = "SeoDescriptionMetaFormat";
        public const string SEO_KEYWORDSMETAFORMAT = "SeoKeywordsMetaFormat";
        public const string SEO_INCLUDEDOMAININTITLE = "SeoIncludeDomainInTitle";
        public const string REAL_PING_ID = "RealPingId";
        public const string REWRITE_AGENTS = "RewriteAgents";
        public const string REWRITE_AGENTS_IGNORE_PAGE = "RewriteAgentsIgnorePage";
        /// <summary>
        /// Unlike its neighbours, the value is the constant name unchanged, upper case with an
        /// underscore. AGENTS_TO_VIEW_RIGHTS, CURRENT_SITE_ID, MASTERPAGE_ADMIN and DEVELOPMENT
        /// follow the same form.
        /// </summary>
        public const string TEMPLATE_ID = "TEMPLATE_ID";
        public const string FORM_ACTIVITY_TYPE = "FormActivityType";
        public const string PREFERREDPAGECOMMUNICATOR = "PreferredPageCommunicator";
        public const string METADESCRIPTION = "MetaDescription";
        public const string METAKEYWORDS = "MetaKeywords";
        public const string METATITLE = "MetaTitle";
        /// <summary>
        /// Key for query-string parameters to ignore; this class does not fix how several parameter
        /// names are separated inside the stored value.
        /// </summary>
        public const string IGNORED_QS_PARAMS = "IgnoredQSParams";
        public const string UICULTURE = "UICulture";
        public const string CURRENCYSYMBOL = "CurrencySymbol";
        public const string GLOBAL_EMAIL_CC = "GlobalEmailCc";
        public const string ADDITIONAL_SUBJECT = "AdditionalSubject";
        public const string ADDITIONAL_JS = "AdditionalJS";
        public const string GLOBAL_EMAIL_BCC = "GlobalEmailBcc";
        public const string DEFAULTCRITERIA = "DefaultCriteria";
        public const string DEFAULTOFFICES = "DefaultOffices";
        public const string DEFAULTMOBILEOFFICES = "DefaultMobileOffices";
        /// <summary>
        /// The value drops the FORMS prefix and is just "SuccessMessage", so searching for
        /// "FormsSuccessMessage" will not find this key.
        /// </summary>
        public const string FORMS_SUCCESSMESSAGE = "SuccessMessage";
        public const string USE_MAIL_SENDER = "UseMailSender";
        public const string DIRECTIONSADDRESS = "DirectionsAddress";
        /// <summary>
        /// The user pair holds "EditListings" and "ViewListings" with no User prefix, while
        /// ADMINEDITLISTINGS and ADMINVIEWLISTINGS keep their Admin prefix. All four values are
        /// therefore different, and a user right never matches an admin right.
        /// </summary>
        public const string USEREDITLISTINGS = "EditListings"; //ConstantsCore.USER_EDIT_LISTINGS, "EditListings", "ViewListings" ("UserEditListings", "UserViewListings")
        public const string USERVIEWLISTINGS = "ViewListings";
        public const string ADMINEDITLISTINGS = "AdminEditListings"; //ConstantsCore.ADMIN_EDIT_LISTINGS, "AdminEditListings"
        public const string SITEMAPLISTINGS = "SitemapListings";
        public const string SITEMAPPROPERTYPAGETYPE = "SitemapPropertyPageType";
        public const string ALLOW_EXPORT_LISTINGS_TO_EXCEL = "AllowExportListingsToExcel";
        public const string ALLOW_EXPORT_LISTINGS_TO_PDF = "AllowExportListingsToPDF";
        public const string OPENHOUSELISTINGS = "OpenHouseListings";
        public const string NO_OPEN_HOUSES_LINK = "NoOpenHousesLink";
        public const string NO_OPEN_HOUSES_LINK_TEXT = "NoOpenHousesLinkText";
        public const string GET_SOCIAL_EMAIL_TO = "GetSocialEmailTo";
        public const string GET_SOCIAL_EMAIL_FROM = "GetSocialEmailFrom";
        public const string ADMINVIEWLISTINGS = "AdminViewListings"; //ConstantsCore.ADMIN_VIEW_LISTINGS, "AdminViewListings"
        /// <summary>
        /// The value begins in lower case and contains an underscore,
        /// "syriVo_RETSConnectionString", so it does not follow the Pascal-case pattern and must be
        /// matched exactly as written.
        /// </summary>
        public const string SYRIVO_RETSCONNECTIONSTRING = "syriVo_RETSConnectionString"; // used for Retslib2 connectionstrings

        /// <summary>
        /// Featured agent and featured listing keys. Selection, type, supported types and the
        /// photos-only flag are separate keys, so each option is stored on its own.
        /// </summary>
        public const string FEATUREDAGENTSSELECTION = "FeaturedAgentsSelection";
        public const string FEATUREDLISTINGS = "FeaturedListings";
        public const string FEATUREDLISTINGSSELECTION = "FeaturedListingsSelection";
        public const string FEATUREDLISTINGSTYPE = "FeaturedListingsType";
        public const string FEATUREDTYPESSUPPORTED = "FeaturedTypesSupported";
        public const string FEATUREDLISTINGSONLYWITHPHOTOS = "FeaturedListingsOnlyWithPhotos";
        public const string SLIDESHOWSHOWCAPTION = "SlideShowShowCaption";
        public const string FORMTITLE = "FormTitle";
        public const string OFFICEID = "OfficeId";
        public const string PROPERTYTYPESUSED = "PropertyTypesUsed";
        public const string PROPERTYSUBTYPESUSED = "PropertySubTypesUsed";
        public const string REWRITEURL = "RewriteUrl";
        public const string SENDEMAILTO = "SendEmailTo";
        public const string ENABLE_EXCEPTIONS_EMAIL = "EnableExceptionsEmail";
        public const string USE_LEAD_EMAIL_AS_FROM_ADDRESS = "UseLeadEmailAsFromAddress";
        public const string MYACCOUNTAUTOLOGIN = "MyAccountAutoLogin";
        public const string SELECTED_TAB = "SelectedTab";
        public const string SEND_TEXT_TO = "SendTextTo";

        /// <summary>
        /// Register copy address and register email switch. These keys stay apart from SENDEMAILTO
        /// above, so registration mail can be routed differently from the general form address.
        /// </summary>
        public const string SENDEMAILCC_REGISTER = "SendEmailCcRegister";
        public const string SEND_CONTACT_REGISTERED_EMAILS = "SendContactRegisteredEmails";

        /// <summary>
        /// Site launch flag, followed by the slideshow size, type, parameters and style-file keys
        /// that sit between the featured groups.
        /// </summary>
        public const string SITELAUNCHED = "SiteLaunched";
        public const string OVERRIDEMANAGINGAGENT = "OverrideManagingAgent"; //ConstantsCore.OVERRIDEMANAGINGAGENT
        public const string SLIDESHOWHEIGHT = "SlideShowHeight";
        public const string SLIDESHOWPARAMS = "SlideShowParams";
        public const string SLIDESHOWTYPE = "SlideShowType";
        public const string SLIDESHOWWIDTH = "SlideShowWidth";
        public const string SLIDESHOWCSSFILE = "SlideShowCssFile";
        public const string WEBSITELISTINGS = "WebsiteListings";
        public const string FEATURED_AREA = "FeaturedArea";
        #region Analytics: Use Cases
        /// 	2009-12-23	1.	New Site, only want to collect google or visistat metrics, use the following settings
        /// 			VisistatStatCaster setting would not exist
        /// 			VisistatStatCaster	{}
        /// 			Visistat		{}
        /// 
        /// 			Settings table
        /// 			GoogleAnalytics=true
        /// 			
        /// 	2009-12-23	2.	Existing site, will only populate google metrics, use the following settings
        /// 
        /// 			Settings table
        /// 			GoogleAnalytics=true
        /// 			VisistatStatCaster=true
        /// 			
        /// 			VisistatStatCaster setting(xml):
        /// 			<root>
        ///  			<login></login>
        ///  			<password></password>
        ///  			<did></did>
        /// 			</root>
        /// 
        /// 	2009-12-23	3.	Existing site, will populate google and visistat metrics, use the following settings
        /// 
        /// 			Settings table
        /// 			GoogleAnalytics=true
        /// 			VisistatStatCaster=true
        /// 			
        /// 			VisistatStatCaster setting(xml):
        /// 			<root>
        ///  			<login>123</login>
        ///  			<password>123</password>
        ///  			<did>123</did>
        /// 			</root>
        /// 
        /// 	2009-12-23	4.	Existing site, will populate google and visistat metrics, use the following settings
        /// 
        /// 			GoogleAnalytics=true
        /// 			VisistatStatCaster=true
        /// 
        /// 			Settings table
        /// 	<root>
        ///	<login>123</login>
        ///  			<password>123</password>
        ///  			<did>123</did>
        /// 	<wldid></wldid>
        /// 	</root>
        /// 
        /*
        /// Use Cases
        /// I. does the client have visistat account?
        /// II. Does the settings xml exist?
        /// 
        /// I. YES, II. YES
        /// Not yet converted, use analytics setting only
        ///        
        ///	Check for analytics setting.  This is required to graph visistat so if the setting doesn't exist throw flag
        ///    
        /// I. YES, II. NO
        /// Not migrated conversion, create xml setting and use analytics setting only
        ///        
        ///	Default xml setting.  This will populate the four values required to build the search string
        ///	Settings:
        /// Analytics=Enabled
        /// VisistatStatCaster=Enabled
        /// VisistatPassword=
        /// VisistatLogin=
        /// VisistatDID
        /// VisistatWLDID
        /// 
        /// I. NO, II. NO
        /// migrated conversion, use new xml and use analytics setting only
        /// 
        /// ********
        /// Run xml override for these entries.
        ///
        /// I. NO, II. YES
        ///    Use xml, do not use analytics setting
        */
        #endregion
        /// <summary>
        /// xml node that stores: wldid, did, login, password
        /// </summary>
        public const string VISISTATSTATCASTER = "VisistatStatCaster";
        /// <summary>
        /// store login in xml node
        /// </summary>
        public const string VISISTATSTATLOGIN = "VisistatLogin";
        /// <summary>
        /// store password in xml node
        /// </summary>
        public const string VISISTATSTATPASSWORD = "VisistatPassword";
        /// <summary>
        /// store did in xml node
        /// </summary>
        public const string VISISTATSTATDID = "VisistatDID";

        /// <summary>
        /// Site verification and the site-wide Google Analytics id. CLIENT_GOOGLE_ANALYTICS_UAID
        /// below is a separate key, "ClientGoogleAnalyticsUAid", so a site can carry both ids at
        /// once.
        /// </summary>
        public const string GOOGLESITEVERIFICATION = "GoogleSiteVerification";
        public const string GOOGLE_ANALYTICS_UAID = "GoogleAnalyticsUAid";

        /// 2019-03-18	Facebook pixel Implementation.  Enabled globally, disabled per page, also parked pages get alternative codes
        public const string FACEBOOK_PIXEL_ID = "FacebookPixelId";

        /// <summary>
        /// The Facebook pixel id sits just above this line. The enabled flag, the page aliases list
        /// and the flag that turns that list on are three further keys, so the pixel id can stay
        /// stored while the pixel is switched off.
        /// </summary>
        public const string GOOGLE_TAGS_ENABLED = "GoogleTagsEnabled";
        public const string FACEBOOK_PIXEL_ENABLED = "FacebookPixelEnabled";
        public const string FACEBOOK_PIXEL_PAGE_ALIASES = "FacebookPixelPageAliases";
        public const string FACEBOOK_PIXEL_ENABLE_PAGE_ALIASES = "FacebookPixelEnablePageAliases";
        /// <summary>
        /// A retargeting key stored apart from the Google and Facebook tracking keys around it.
        /// </summary>
        public const string ALTICE_MEDIA_SALES_RETARGETING = "AlticeMediaSalesRetargeting";

        /// <summary>
        /// The analytics type key is followed by the client id and the user and password keys; the
        /// password constant holds only the key text, not a credential.
        /// </summary>
        public const string ANALYTICS_TYPE = "AnalyticsType";
        public const string CLIENT_GOOGLE_ANALYTICS_UAID = "ClientGoogleAnalyticsUAid";
        public const string GOOGLE_ANALYTICS_USER = "GoogleAnalyticsUser";
        public const string GOOGLE_ANALYTICS_PASSWORD = "GoogleAnalyticsPassword";
        public const string FILEMANAGEMENTVIEW = "FileManagementView"; //ConstantsCore.FileManagement.View = "FileManagementView"
        public const string FILEMANAGEMENTEDIT = "FileManagementEdit"; //ConstantsCore.FileManagement.Edit = "FileManagementEdit"
        public const string SEARCHINSAMEPAGE = "SearchInSamePage";
        public const string SHOWSALEORRENT = "ShowSaleOrRent";
        public const string SEARCHINPAGE = "SearchInPage";
        /// <summary>
        /// The maximum featured listings count and the backup criteria key are separate; this class
        /// gives the count no default and no range.
        /// </summary>
        public const string MAXFEATUREDLISTINGSNUMBER = "MaxFeaturedListingsNumber";
        public const string FEATUREDLISTINGS_BACKUP_CRITERIA = "FeaturedListingsBackupCriteria";
        public const string IS_AGENT_SITE = "IsAgentSite";
        public const string FEATUREDAGENTS = "FeaturedAgents";
        public const string FEATURED_ORDER_STRING = "FeaturedOrderString";
        public const string SHOWSAVESEARCH = "ShowSaveSearch";
        public const string SHOWMODIFYSEARCH = "ShowModifySearch";
        public const string USEFULLINKSCATEGORIESDEFAULTCRITERIA = "UsefulLinksCategoriesDefaultCriteria";
        public const string USEFULLINKSITEMSDEFAULTCRITERIA = "UsefulLinksItemsDefaultCriteria";
        public const string MAXFEATUREDAGENTSNUMBER = "MaxFeaturedAgentsNumber";
        public const string SHOWWEBSITELISTINGSFIRST = "ShowWebsiteListingsFirst";
        /// <summary>
        /// Four ordering keys: general listings, sold listings, useful links and offices. Each has
        /// its own value, so one sort order never stands in for another.
        /// </summary>
        public const string DEFAULTORDERBY = "DefaultOrderBy";
        public const string DEFAULTSOLDORDERBY = "DefaultSoldOrderBy";
        public const string DEFAULTORDERBY_USEFUL_LINKS = "DefaultOrderByUsefulLinks";
        public const string DEFAULTOFFICEORDERBY = "DefaultOfficeOrderBy";
        public const string FEATUREDLINKS = "FeaturedLinks";
        public const string CATEGORYFEATUREDLINKS = "CategoryFeaturedLinks";
        public const string SHOWADDRESSFORLISTINGS = "ShowAddressForListings";
        public const string SHOWADDRESSFORBRSLISTINGS = "ShowAddressForBRSListings";
        public const string ACTIONS_TO_SHOW = "ActionsToShow";
        public const string ISPHONEREQUIRED = "IsPhoneRequired";

        public const string ACTIVITYSHORTNAME = "ActivityShortName";
        public const string SECTIONACTIVITYTYPE = "SectionActivityType";
        /// <summary>
        /// Activity short name, section activity type and master settings keys.
        /// MASTER_SETTINGS_KEYS names a key in the same way as the rest; this class shows nothing
        /// about how a list inside it is laid out.
        /// </summary>
        public const string MASTER_SETTINGS_KEYS = "MasterSettingsKeys";

        //Video Settings
        public const string ENABLE_SHOW_VIDE_IN_PAGE = "EnableShowVideoInPage";
        // Map Settings
        public const string ENABLE_ENHANCED_MAP_PICTURE = "EnableEnhancedMapPicture";
        /// <summary>
        /// Street view, satellite and road map each have their own switch beside the general
        /// ENABLE_ENHANCED_MAP_PICTURE key just above. The satellite value is spelled "Sattelite",
        /// as in its constant name, and must be matched that way.
        /// </summary>
        public const string ENABLE_ENHANCED_MAP_PICTURE_STREETVIEW = "EnableEnhancedMapPictureStreetView";
        public const string ENABLE_ENHANCED_MAP_PICTURE_SATTELITE = "EnableEnhancedMapPictureSattelite";
        public const string ENABLE_ENHANCED_MAP_PICTURE_ROADMAP = "EnableEnhancedMapPictureRoadMap";

        /// <summary>
        /// RSS address key, followed by the switches for listing order, no-results display and My
        /// Account behaviour.
        /// </summary>
        public const string RSS_URL = "RssUrl";
        public const string SHOW_AGENT_LISTINGS_FIRST = "ShowAgentListingsFirst";
        public const string SHOW_NO_RESULTS = "ShowNoResults";
        public const string HAS_MY_ACCOUNT = "HasMyAccount";
        public const string AUTOMATICALLY_CREATE_MY_ACCOUNT = "AutomaticallyCreateMyAccount";
        public const string DETAILS_PAGE_TARGET_BLANK = "DetailsPageTargetBlank";
        public const string IS_MYACCOUNTSEARCHEDIT = "IsMyAccountSearchEdit";
        /// <summary>
        /// OVERRIDE_MLSID and DEFAULT_MLSID hold distinct values, "OverrideMLSId" and
        /// "DefaultMLSId", and MLS_ID further down holds "MlsId" with different casing. These are
        /// three separate keys.
        /// </summary>
        public const string OVERRIDE_MLSID = "OverrideMLSId";
        public const string DEFAULT_MLSID = "DefaultMLSId";
        public const string SITE_MULTIPLE_MLS_SYSTEMS = "SiteMultipleMlsSystems";
        public const string SHOW_AGENTPICKS = "ShowAgentPicks"; //ConstantsCore.SHOW_AGENTPICKS
        public const string MAPTYPE = "MapType";
        public const string HIDEMAPBYDEFAULT = "HideMapByDefault";
        public const string USE_GOOGLE_MAP_STREET_VIEW_WHERE_AVAILABLE = "UseGoogleMapStreetViewWhereAvailable";
        public const string USE_GOOGLE_GEOCODING = "UseGoogleGeoCoding";
        public const string GOOGLE_MAP_SHOW_STREETVIEW_OPTION = "GoogleMapShowStreetViewOption";
        /// <summary>
        /// Zoom level and map type for Google maps. MAPTYPE above holds "MapType", a different key
        /// from "GoogleMapType", so the two map type settings are independent.
        /// </summary>
        public const string GOOGLE_MAP_ZOOM_LEVEL = "GoogleMapZoomLevel";
        public const string GOOGLE_MAP_TYPE = "GoogleMapType";
        /// <summary>
        /// Holds only the key text "MapKey", not a map key itself; the same applies to the
        /// reCAPTCHA key constants near the end of the class.
        /// </summary>
        public const string MAP_KEY = "MapKey";
        public const string HIDE_MAP_BY_CRITERIA = "HideMapByCriteria";
        public const string HIDE_MAP_PIN = "HideMapPin";
        public const string USE_GOOGLE_EMBED_MAPS = "UseGoogleEmbedMaps";
        public const string EXISTING_CONTACT_ASSIGN_MESSAGE = "ExistingContactAssignedMessage";
        public const string BEGIN_SLIDE_SHOW = "BeginSlideShow";
        public const string CANCHANGEIMPORTEDPICTURES = "CanChangeImportedPictures";
        public const string LISTINGNAMEANDADDRESSINTITLEBAR = "ListingNameAndAddressInTitleBar";
        /// <summary>
        /// Required-field flags for contact forms. Each field has its own key, so making zip
        /// required says nothing about city or address; the show flags further down are separate
        /// keys again.
        /// </summary>
        public const string ISZIPREQUIRED = "IsZipRequired";
        public const string ISFIRSTNAMEREQUIRED = "IsFirstNameRequired";
        public const string ISLASTNAMEREQUIRED = "IsLastNameRequired";
        public const string ISADDRESSREQUIRED = "IsAddressRequired";
        public const string ISCITYREQUIRED = "IsCityRequired";
        public const string ISSUBJECTREQUIRED = "IsSubjectRequired";
        public const string ISPROPERTYINFOREQUIRED = "IsPropertyInfoRequired";
        /// <summary>
        /// The value is the constant name unchanged, upper case with underscores, so it differs
        /// from the Pascal-case pattern used by AGENT_ID just below.
        /// </summary>
        public const string AGENTS_TO_VIEW_RIGHTS = "AGENTS_TO_VIEW_RIGHTS";
        public const string AGENT_ID = "AgentId"; //CmsConstants.AGENT_ID Removed redundant statement = "AgentId";
        /// <summary>
        /// Also the constant name unchanged; PARENT_SITE_ID and DEVELOPMENT_SITE_ID further down
        /// use the Pascal-case form instead.
        /// </summary>
        public const string CURRENT_SITE_ID = "CURRENT_SITE_ID";
        public const string SQFT_SELECTION = "SqftSelection";
        public const string LISTWITHME_PRICELABEL = "ListWithMe_PriceLabel";
        public const string SHOW_FORECLOSE = "ShowForeclose";
        public const string SHOW_SHORTSALE = "ShowShortSale";
        public const string AGENT_DETAILS_PAGE_EMAIL_TYPE = "AgentDetailsPageEmailType";
        public const string COMMERCIAL_LEASE_SUBTYPES = "CommercialLeaseSubtypes";
        public const string COMMERCIAL_SALE_SUBTYPES = "CommercialSaleSubtypes";
        public const string MASTERPAGE_ADMIN = "MASTERPAGE_ADMIN"; //ConstantsCore.MASTERPAGE_ADMIN = "MASTERPAGE_ADMIN"
        public const string STRING_RESOURCE_TYPE = "StringResourceType";
        public const string STRING_RESOURCE_KEY = "StringResourceKey";
        public const string STRING_RESOURCE_FOR_TIPS_TITLE = "StringResourceForTipsTitle";
        public const string SITE_HAS_HAD_ADVERTISING = "SiteHasHadAdvertising";
        /// <summary>
        /// MLS-related keys. MLSSTRATUSKEY holds only the key text. MLS_ID holds "MlsId", which
        /// differs in casing from "DefaultMLSId" and "OverrideMLSId" above.
        /// </summary>
        public const string MLSSTRATUSKEY = "MLSStratusKey";
        public const string MLS_ID = "MlsId";
        public const string MAILSUBJECTPRE = "MailSubjectPre";
        /// <summary>
        /// Two keys for a listings feed. The address flag and the agent flag are stored separately.
        /// </summary>
        public const string DISPLAYADDRESSONTRULIA = "DisplayAddressOnTrulia";
        public const string INCLUDE_AGENT_ON_TRULIA = "IncludeAgentOnTruliaFeed";
        public const string ITEMSDEFAULTCRITERIA = "ItemsDefaultCriteria";
        public const string FLOWERHILLLINKNEWSTOPAGE = "FlowerHillLinkNewsToPage";
        public const string CATEGORIESDEFAULTCRITERIA = "CategoriesDefaultCriteria";
        public const string TITLESTOSHOW = "TitlesToShow";
        public const string SHOWADDRESSFIELD = "ShowAddressField";
        public const string SHOWSUBJECT = "ShowSubject";
        public const string SHOWPHONE = "ShowPhone";
        public const string SHOWTOWN = "ShowTown";
        public const string SHOWZIPFIELD = "ShowZipField";
        public const string SHOWAREYOU = "ShowAreYou";
        /// <summary>
        /// The last of the contact-form show flags. Like the others, it controls one field only.
        /// </summary>
        public const string SHOW_HOW_DID_YOU_HEAR_ABOUT_US = "ShowHowDidYouHearAboutUs";
        public const string ASSIGN_LEAD_EMAIL_CC = "AssignLeadEmailCC";
        public const string SEND_EMAILS_TO_MANAGING_AGENT = "SendEmailsToManagingAgent";
        public const string SEND_AUTORESPONDER_FROM = "SendAutoresponderFrom";
        public const string LIST_AGENTS_PAGE = "ListAgentsPage";
        public const string EDIT_AGENTS_PAGE = "EditAgentsPage";
        public const string USE_AUTOASSIGN_LIST = "UseAutoAssignList";
        /// <summary>
        /// Look-back period for the RSS feed; the value names no unit, and this class does not set
        /// one.
        /// </summary>
        public const string RSS_FEED_LOOKBACK_PERIOD = "RssFeedLookBackPeriod";
        public const string SHOWFORSITE = "ShowForSite";
        public const string SHOW_SCHOOL_STATISTICS = "ShowSchoolStatistics";
        public const string TOWNS_SEARCH_CRITERIA = "TownsSearchCriteria";
        public const string DEFAULT_VALUES = "DefaultValues";
        public const string TOWN_LINKS_DEFAULT_VALUES = "TownLinksDefaultValues";
        public const string TOWN_LINKS_TOWN_PAGES = "TownLinksTownPages";
        /// <summary>
        /// Notification keys: contact activity, send to friend, text messages, agent BCC, default
        /// agent and lead rotation. Each is an independent key.
        /// </summary>
        public const string CONTACT_ACTIVITY_IGNORE_NOTIFICATION = "ContactActivityIgnoreNotification";
        public const string CONTACT_SEND_TO_FRIEND_ENABLED = "ContactSendToFriendEnabled";
        public const string ENABLE_TEXT_NOTIFICATION = "EnableTextNotification";
        public const string ENABLE_TEXT_MESSAGE_IN_AGENT_DETAILS = "EnableTextMessageInAgentDetails";
        public const string NOTIFICATION_SEND_BCC_TO_AGENT = "NotificationSendBCCToAgent";
        public const string CONTACT_DEFAULT_AGENT_ID = "ContactDefaultAgentId";
        public const string GET_UPDATED_LISTINGS_FOR_NOTIFICATIONS = "GetUpdatedListingsForNotifications";
        public const string USE_FOR_LEAD_ROTATION = "UseForLeadRotation";
        /// <summary>
        /// Key for what replaces a deleted user id; this class gives no default and no rule for
        /// missing or empty values.
        /// </summary>
        public const string REPLACE_DELETED_USERID_WITH = "ReplaceDeletedUserIdWith";
        public const string INCLUDE_ITEM_WITH_NO_PHOTOS = "IncludeItemsWithNoPhotos";

        /// <summary>
        /// The cookie name and its lifetime in days are separate keys; the days unit appears only
        /// in the key text.
        /// </summary>
        public const string CONTACT_US_MODAL_COOKIE_NAME = "ContactUsModalCookieName";
        public const string CONTACT_US_MODAL_COOKIE_EXPIRE_DAYS = "ContactUsModalCookieExpireDays";
        /// <summary>
        /// Address key for listing contact forms. It is kept apart from SENDEMAILTO and
        /// LISTING-neutral form keys, so listing forms can be routed on their own.
        /// </summary>
        public const string LISTING_CONTACT_FORMS_SEND_EMAIL_TO = "ListingContactFormsSendEmailTo";

        #endregion

        #region xml document and xml document queryname
        /// <summary>
        /// as used in the SiteSettings table to capture the ResourceFile key to look up the XMLDocument
        /// </summary>
        public const string VISISTATSTATWLDID = "VisistatWLDID";
        //v25
        public const string SETTINGSKEY = "SettingsKey";
        /// <summary>
        /// Three separate price-list keys for rent, sale and other, sitting in the xml document
        /// region after SETTINGSKEY.
        /// </summary>
        public const string FORRENTPRICES = "ForRentPrices";
        public const string FORSALEPRICES = "ForSalePrices";
        public const string OTHERPRICES = "OtherPrices";
        #endregion

        /// <summary>
        /// Support address key, then subpage keys; SUBPAGES_MAX_PER_PAGE holds
        /// "Subpages_MaxPerPage" with an underscore, as does the parent page types key after it.
        /// </summary>
        public const string GLOBAL_SUPPORT_EMAIL = "GlobalSupportEmail";
        public const string SUBPAGES_MAX_PER_PAGE = "Subpages_MaxPerPage";
        // v25
        public const string SUBPAGES_PARENT_PAGE_TYPES = "Subpages_ParentPageTypes";
        public const string META_PAGE_TYPES = "MetaPageTypes";
        /// <summary>
        /// The slideshow custom description is split into a format key and an array key, kept apart
        /// from the slideshow size and type keys above.
        /// </summary>
        public const string SLIDESHOWCUSTOMDESCRIPTIONFORMAT = "SlideShowCustomDescriptionFormat";
        public const string SLIDESHOWCUSTOMDESCRIPTIONARRAY = "SlideShowCustomDescriptionArray";

        /// <summary>
        /// Agent directory keys. DEFAULT_PAGE_SIZE holds "DefaultPageSize", separate from the admin
        /// page size at the top of the class.
        /// </summary>
        public const string DEFAULTAGENTSCRITERIA = "DefaultAgentsCriteria";
        public const string DISPLAY_AGENT_EMAIL = "DisplayAgentEmail";
        public const string DISPLAY_AGENT_PRINT_BIO = "DisplayAgentPrintBio";
        public const string USE_AGENT_TESTIMONIALS = "UseAgentTestimonials";
        public const string DEFAULT_PAGE_SIZE = "DefaultPageSize";
        public const string DEFAULT_AGENT_DIRECTORY_STATUSES = "DefaultAgentDirectoryStatuses";
        public const string TOWNSUSED = "TownsUsed";
        public const string QUICK_SEARCH_HIDE_ELEMENTS = "QuickSearchHideElements";
        /// <summary>
        /// The stored value is "IsTownQuichSearch", so any lookup must use that exact text rather
        /// than text built from the constant name.
        /// </summary>
        public const string ISTOWNQUICKSEARCH = "IsTownQuichSearch";
        public const string COUNTIESUSED = "CountiesUsed";
        public const string PROPERTYSTYLEUSED = "PropertyStyleUsed";
        public const string SHOW_QUICK_SEARCH_EXPANDED = "ShowQuickSearchExpanded";
        public const string SHOW_FULL_SEARCH_EXPANDED = "ShowFullSearchExpanded";
        public const string HIDE_WATERMARK_SIGN = "HideWatermarkSign";
        public const string SHOW_FORM_TITLE = "ShowFormTitle";
        public const string SHOW_MESSAGE = "ShowMessage";
        public const string SHOW_FIRST_NAME = "ShowFirstName";
        public const string SHOW_LAST_NAME = "ShowLastName";
        public const string FORM_DEFAULT_SUBJECT = "FormDefaultSubject";
        /// <summary>
        /// The best time to reach and watermark keys belong with the form show flags above, even
        /// though they sit among the search keys.
        /// </summary>
        public const string SHOW_BEST_TIME_TO_REACH = "ShowBestTimeToReach";
        public const string DISPLAY_TEXTBOX_WATERMARK = "DisplayTextboxWatermark";
        public const string HAS_MLS_ID_SEARCH = "HasMlsIdSearch";
        public const string HAS_AGENTS_SEARCH = "HasAgentsSearch";
        public const string AUTOCOMPLETESEARCH = "AutocompleteSearch";
        public const string USE_PRICE_DROPDOWNS = "UsePriceDropDowns";
        public const string OPEN_IN = "OpenIn";
        public const string REDIRECT_DETAILS_LINK_TO_PROPERTY_WEBSITE = "RedirectDetailsLinkToPropertyWebsite";
        public const string AGENT_DIRECTORY_PHOTO_WIDTH = "AgentDirectoryPhotoWidth";
        public const string AGENT_DIRECTORY_PHOTO_HEIGHT = "AgentDirectoryPhotoHeight";
        public const string ACTIVATE_AGENT_SOLD_TAB = "ActivateAgentSoldTab";
        /// <summary>
        /// SEO URL keys. The value "ShowAddressForSEO_URL" keeps an underscore, and "SEOAddress"
        /// and "SEORewriteQS" use an upper-case SEO prefix, unlike the "Seo" prefix used earlier
        /// for meta formats.
        /// </summary>
        public const string SHOW_ADDRESS_FOR_SEO_URL = "ShowAddressForSEO_URL";
        public const string DEFAULT_STATE = "DefaultState";
        public const string SEO_ADDRESS = "SEOAddress";
        public const string SEO_REWRITE_QS = "SEORewriteQS";
        /// <summary>
        /// Short, general values, "QueryString", "Keyword" and "Page". KEYWORD_SEARCH drops the
        /// word Search, so its value is just "Keyword".
        /// </summary>
        public const string QUERY_STRING = "QueryString";
        public const string KEYWORD_SEARCH = "Keyword";
        public const string PAGE = "Page";
        /// <summary>
        /// Agent flyer and print keys. The custom point-of-contact switch and its content are two
        /// separate keys.
        /// </summary>
        public const string ENABLE_AGENT_CUSTOM_POC = "EnableAgentCustomPOC";
        public const string ENABLE_ENHANCED_PRINT_FLYER = "EnableEnhancedPrintFlyer";
        public const string CUSTOM_AGENT_POC = "CustomAgentPOC";
        public const string ENABLE_PRINT_TO_PDF = "EnablePrintToPdf";
        public const string IS_AGENT_SUBSITE = "IsAgentSubsite";
        public const string ENABLE_AGENT_FLYER = "EnableAgentFlyer";
        public const string MAX_RSS_ITEMS = "MaxRssItems";
        /// <summary>
        /// Two feed address keys. XML_STYLE_FILE_URL and XML_FEED_URL differ in casing,
        /// "XMLStyleFileUrl" against "XmlFeedURL", so each must be matched exactly.
        /// </summary>
        public const string XML_STYLE_FILE_URL = "XMLStyleFileUrl";
        public const string XML_FEED_URL = "XmlFeedURL";
        public const string XPRESS_DOCS_COMPANY_ID = "XpressDocsCompanyId";
        public const string DEFAULT_LEAD_TYPE = "DefaultLeadType";
        public const string FORCE_LOGIN_IS_NOT_AUTHENTICATED = "ForceLoginIsNotAuthenticated";
        /// <summary>
        /// Key for a development site id, separate from the plain DEVELOPMENT value further down.
        /// </summary>
        public const string DEVELOPMENT_SITE_ID = "DevelopmentSiteId";

        //Synergy related settings
        public const string PageView_Authentication_Enable = "PageView_Authentication_Enable";
        /// <summary>
        /// The page-view authentication group keeps mixed-case constant names whose values are the
        /// names unchanged, so PageView_Authentication_Count holds "PageView_Authentication_Count".
        /// </summary>
        public const string PageView_Authentication_Count = "PageView_Authentication_Count";
        public const string PageView_Authentication_Module = "PageView_Authentication_Module";
        public const string PageView_Authentication_RegisterModule = "PageView_Authentication_RegisterModule";
        public const string PageView_Authentication_RegisterModule_Title = "PageView_Authentication_RegisterModule_Title";
        public const string PageView_Authentication_AllowFreeView = "PageView_Authentication_AllowFreeView";

        /// <summary>
        /// This is the only member of its group whose value differs from its constant name.
        /// </summary>
        public const string PageView_Authentication_CookieName = "PV_Au_CC"; //Page View Authentication Count Cookie

        /// <summary>
        /// One routing key for each of the 50 states, plus District of Columbia and Guam, 52 in
        /// all. Each value is "SendEmail_" followed by the place name with spaces removed, such as
        /// "SendEmail_NorthCarolina". District of Columbia keeps a lower-case "of", giving
        /// "SendEmail_DistrictofColumbia".
        /// </summary>
        public const string SENDEMAIL_Alabama = "SendEmail_Alabama";
        public const string SENDEMAIL_Alaska = "SendEmail_Alaska";
        public const string SENDEMAIL_Arizona = "SendEmail_Arizona";
        public const string SENDEMAIL_Arkansas = "SendEmail_Arkansas";
        public const string SENDEMAIL_California = "SendEmail_California";
        public const string SENDEMAIL_Colorado = "SendEmail_Colorado";
        public const string SENDEMAIL_Connecticut = "SendEmail_Connecticut";
        public const string SENDEMAIL_Delaware = "SendEmail_Delaware";
        public const string SENDEMAIL_DistrictofColumbia = "SendEmail_DistrictofColumbia";
        public const string SENDEMAIL_Florida = "SendEmail_Florida";
        public const string SENDEMAIL_Georgia = "SendEmail_Georgia";
        public const string SENDEMAIL_Guam = "SendEmail_Guam";
        public const string SENDEMAIL_Hawaii = "SendEmail_Hawaii";
        public const string SENDEMAIL_Idaho = "SendEmail_Idaho";
        public const string SENDEMAIL_Illinois = "SendEmail_Illinois";
        public const string SENDEMAIL_Indiana = "SendEmail_Indiana";
        public const string SENDEMAIL_Iowa = "SendEmail_Iowa";
        public const string SENDEMAIL_Kansas = "SendEmail_Kansas";
        public const string SENDEMAIL_Kentucky = "SendEmail_Kentucky";
        public const string SENDEMAIL_Louisiana = "SendEmail_Louisiana";
        public const string SENDEMAIL_Maine = "SendEmail_Maine";
        public const string SENDEMAIL_Maryland = "SendEmail_Maryland";
        public const string SENDEMAIL_Massachusetts = "SendEmail_Massachusetts";
        public const string SENDEMAIL_Michigan = "SendEmail_Michigan";
        public const string SENDEMAIL_Minnesota = "SendEmail_Minnesota";
        public const string SENDEMAIL_Mississippi = "SendEmail_Mississippi";
        public const string SENDEMAIL_Missouri = "SendEmail_Missouri";
        public const string SENDEMAIL_Montana = "SendEmail_Montana";
        public const string SENDEMAIL_Nebraska = "SendEmail_Nebraska";
        public const string SENDEMAIL_Nevada = "SendEmail_Nevada";
        public const string SENDEMAIL_NewHampshire = "SendEmail_NewHampshire";
        public const string SENDEMAIL_NewJersey = "SendEmail_NewJersey";
        public const string SENDEMAIL_NewMexico = "SendEmail_NewMexico";
        public const string SENDEMAIL_NewYork = "SendEmail_NewYork";
        public const string SENDEMAIL_NorthCarolina = "SendEmail_NorthCarolina";
        public const string SENDEMAIL_NorthDakota = "SendEmail_NorthDakota";
        public const string SENDEMAIL_Ohio = "SendEmail_Ohio";
        public const string SENDEMAIL_Oklahoma = "SendEmail_Oklahoma";
        public const string SENDEMAIL_Oregon = "SendEmail_Oregon";
        public const string SENDEMAIL_Pennsylvania = "SendEmail_Pennsylvania";
        public const string SENDEMAIL_RhodeIsland = "SendEmail_RhodeIsland";
        public const string SENDEMAIL_SouthCarolina = "SendEmail_SouthCarolina";
        public const string SENDEMAIL_SouthDakota = "SendEmail_SouthDakota";
        public const string SENDEMAIL_Tennessee = "SendEmail_Tennessee";
        public const string SENDEMAIL_Texas = "SendEmail_Texas";
        public const string SENDEMAIL_Utah = "SendEmail_Utah";
        public const string SENDEMAIL_Vermont = "SendEmail_Vermont";
        public const string SENDEMAIL_Virginia = "SendEmail_Virginia";
        public const string SENDEMAIL_Washington = "SendEmail_Washington";
        public const string SENDEMAIL_WestVirginia = "SendEmail_WestVirginia";
        public const string SENDEMAIL_Wisconsin = "SendEmail_Wisconsin";
        public const string SENDEMAIL_Wyoming = "SendEmail_Wyoming";

        /// <summary>
        /// The value is the constant name unchanged, with mixed case and an underscore, and it sits
        /// outside the state routing keys above.
        /// </summary>
        public const string NYState_FEEDTAG = "NYState_FEEDTAG";

        /// <summary>
        /// Navigation and sub-navigation keys are separate values, so each can be set on its own.
        /// </summary>
        public const string SUB_NAVIGATION_KEY = "SubNavigationKey";
        public const string NAVIGATION_KEY = "NavigationKey";

        /// <summary>
        /// Site version key; its value is Pascal case, "SiteVersion", like most keys here.
        /// </summary>
        public const string SITE_VERSION = "SiteVersion";


        /// <summary>
        /// Key for the loaded analytics charts, separate from the analytics type and id keys in the
        /// analytics section.
        /// </summary>
        public const string GOOGLE_ANALYTICS_LOADED_CHARTS = "GoogleAnalyticsLoadedCharts";

        // Buyerbox Content Management
        public const string BUYER_BOX_ENABLED = "BuyerBoxEnabled";
        /// <summary>
        /// Path and hidden flag for the buyer box; the enabled flag just above is a third, separate
        /// key.
        /// </summary>
        public const string BUYER_BOX_PATH = "BuyerBoxPath";
        public const string BUYER_BOX_HIDDEN = "BuyerBoxHidden";

        /// <summary>
        /// Parent site id key, written in Pascal case unlike CURRENT_SITE_ID.
        /// </summary>
        public const string PARENT_SITE_ID = "ParentSiteId";

        // TopProducer DMCA

        public const string DMCA_CONTENT = "DMCA_Content";
        /// <summary>
        /// The general content key, the top and bottom keys and the setting key all hold different
        /// values, such as "DMCA_Content_Top", so content placed at the top does not also appear at
        /// the bottom.
        /// </summary>
        public const string DMCA_CONTENT_TOP = "DMCA_Content_Top";
        public const string DMCA_CONTENT_BOTTOM = "DMCA_Content_Bottom";
        public const string DMCA_CONTENT_SETTING = "DMCA_Content_Setting";

        /// <summary>
        /// Mobile listing keys for featured, default featured, sold, rentals and open houses.
        /// DEFAULTMOBILEOFFICES in the contact region is a separate key.
        /// </summary>
        public const string MOBILE_FEATURED_LISTINGS = "MobileFeaturedListings";
        public const string MOBILE_FEATURED_LISTINGS_DEFAULT = "MobileFeaturedListingsDefault";
        public const string MOBILE_SOLD_LISTINGS = "MobileSoldListings";
        public const string MOBILE_RENTAL_LISTINGS = "MobileRentalListings";
        public const string MOBILE_OPEN_HOUSES = "MobileOpenHouses";
        /// <summary>
        /// Named and valued as one mixed-case identifier, so the value matches the constant name
        /// exactly.
        /// </summary>
        public const string RoundRobinProcessContactAssignmentURL = "RoundRobinProcessContactAssignmentURL";

        /// <summary>
        /// MLS and email login link keys, each holding its own value.
        /// </summary>
        public const string MLS_LOGIN_LINK = "MlsLoginLink";
        public const string EMAIL_LOGIN_LINK = "EmailLoginLink";

        // Social media sharing
        public const string USE_SHARE_THIS = "UseShareThis";
        /// <summary>
        /// USE_SHARE_THIS and SHARE_THIS_ELEMENTS are keys only; the list of services is the
        /// separate constant ShareThisJsonServices at the end of the class.
        /// </summary>
        public const string SHARE_THIS_ELEMENTS = "ShareThisElements";

        // Crowd Price Plugin
        public const string USE_CROWD_PRICE_PLUGIN = "UseCrowdPricePlugin";
        /// <summary>
        /// The plugin's switch and its id are separate keys.
        /// </summary>
        public const string CROWD_PRICE_PLUGIN_ID = "CrowdPricePluginId";

        /// <summary>
        /// Upper-case value identical to its name, unlike DEVELOPMENT_SITE_ID, which holds
        /// "DevelopmentSiteId".
        /// </summary>
        public const string DEVELOPMENT = "DEVELOPMENT";

        /// <summary>
        /// A general redirect key and one for contact forms; since their values differ, setting one
        /// does not affect the other.
        /// </summary>
        public const string REDIRECT_TO_PAGE = "RedirectToPage";
        public const string CONTACT_FORM_REDIRECT_TO_PAGE = "ContactFormRedirectToPage";

        /// <summary>
        /// The Google Ads conversion id and label are two keys.
        /// </summary>
        public const string GOOGLE_ADS_TRACKING_CONVERSION_ID = "GoogleAdsTrackingConversionId";
        public const string GOOGLE_ADS_TRACKING_CONVERSION_LABEL = "GoogleAdsTrackingConversionLabel";

        /// <summary>
        /// The reCAPTCHA switch, site key and private key are stored separately; the constants hold
        /// key text only.
        /// </summary>
        public const string ENABLE_RE_CAPTCHA = "EnableReCaptcha";
        public const string RE_CAPTCHA_KEY = "ReCaptchaKey";
        public const string RE_CAPTCHA_PRIVATE_KEY = "ReCaptchaPrivateKey";

        #region Binding

        /// <summary>
        /// Created 12-21-2012 first created to aid in v25 switch over
        /// </summary>
        /// <returns></returns>
        public static IEnumerable BindSettings() => (from f in typeof(Constants).GetFields().OrderBy(f => f.GetValue(null))
                                                     select new z<object, object>((f.Name == nameof(ShareThisJsonServices)) ? nameof(ShareThisJsonServices) : f.GetValue(null), f.GetValue(null))).ToArray();

        #endregion

        #region Social Media ShareThis

        /// <summary>
        /// Verbatim string listing share services as objects with name and title, and a type of
        /// 'post' on four of them: blogger, livejournal, typepad and wordpress. Keys are unquoted
        /// and strings use single quotes, so the text is a JavaScript array literal rather than
        /// strict JSON, and a strict JSON parser would reject it. BindSettings passes this field's
        /// name, "ShareThisJsonServices", as the first argument to z and the full text as the
        /// second, while every other field passes its value twice, such as "Page" and "Page" for
        /// PAGE. Sorting still uses this long text.
        /// </summary>
        public const string ShareThisJsonServices = @"[
{ name: 'adfty', title:'Adfty'},
{ name: 'allvoices', title:'Allvoices'},
{ name: 'amazon_wishlist', title:'Amazon Wishlist'},
{ name: 'arto', title:'Arto'},
{ name: 'att', title:'AT&T'},
{ name: 'baidu', title:'Baidu'},
{ name: 'blinklist', title:'Blinklist'},
{ name: 'blip', title:'Blip'},
{ name: 'blogmarks', title:'Blogmarks'},
{ name: 'blogger', title:'Blogger', type:'post'},
{ name: 'buddymarks', title:'BuddyMarks'},
{ name: 'buffer', title:'Buffer'},
{ name: 'care2', title:'Care2'},
{ name: 'chiq', title:'chiq'},
{ name: 'citeulike', title:'CiteULike'},
{ name: 'chiq', title:'chiq'},
{ name: 'corkboard', title:'Corkboard'},
{ name: 'dealsplus', title:'Dealspl.us'},
{ name: 'delicious', title:'Delicious'},
{ name: 'digg', title:'Digg'},
{ name: 'diigo', title:'Diigo'},
{ name: 'dzone', title:'DZone'},
{ name: 'edmodo', title:'Edmodo'},
{ name: 'email', title:'Email'},
{ name: 'embed_ly', title:'Embed.ly'},
{ name: 'evernote', title:'Evernote'},
{ name: 'facebook', title:'Facebook'},
{ name: 'fark', title:'Fark'},
{ name: 'fashiolista', title:'Fashiolista'},
{ name: 'flipboard', title:'Flipboard'},
{ name: 'folkd', title:'folkd.com'},
{ name: 'foodlve', title:'FoodLve'},
{ name: 'fresqui', title:'Fresqui'},
{ name: 'friendfeed', title:'FriendFeed'},
{ name: 'funp', title:'Funp'},
{ name: 'fwisp', title:'fwisp'},
{ name: 'google', title:'Google'},
{ name: 'googleplus', title:'Google +'},
{ name: 'google_bmarks', title:'Bookmarks'},
{ name: 'google_reader', title:'Google Reader'},
{ name: 'google_translate', title:'Google Translate'},
{ name: 'hatena', title:'Hatena'},
{ name: 'instapaper', title:'Instapaper'},
{ name: 'jumptags', title:'Jumptags'},
{ name: 'kaboodle', title:'Kaboodle'},
{ name: 'kik', title:'Kik'},
{ name: 'linkagogo', title:'linkaGoGo'},
{ name: 'linkedin', title:'LinkedIn'},
{ name: 'livejournal', title:'LiveJournal',type:'post'},
{ name: 'mail_ru', title:'mail.ru'},
{ name: 'meneame', title:'Meneame'},
{ name: 'messenger', title:'Messenger'},
{ name: 'mister_wong', title:'Mr Wong'},
{ name: 'moshare', title:'moShare'},
{ name: 'myspace', title:'MySpace'},
{ name: 'n4g', title:'N4G'},
{ name: 'netlog', title:'Netlog'},
{ name: 'netvouz', title:'Netvouz'},
{ name: 'newsvine', title:'Newsvine'},
{ name: 'nujij', title:'NUjij'},
{ name: 'odnoklassniki', title:'Odnoklassniki'},
{ name: 'oknotizie', title:'Oknotizie'},
{ name: 'pinterest', title:'Pinterest'},
{ name: 'pocket', title:'Pocket'},
{ name: 'print', title:'Print'},
{ name: 'raise_your_voice', title:'Raise Your Voice'},
{ name: 'reddit', title:'Reddit'},
{ name: 'segnalo', title:'Segnalo'},
{ name: 'sharethis', title:'ShareThis'},
{ name: 'sina', title:'Sina'},
{ name: 'sonico', title:'Sonico'},
{ name: 'startaid', title:'Startaid'},
{ name: 'startlap', title:'Startlap'},
{ name: 'stumbleupon', title:'StumbleUpon'},
{ name: 'stumpedia', title:'Stumpedia'},
{ name: 'typepad', title:'TypePad',type:'post'},
{ name: 'tumblr', title:'Tumblr'},
{ name: 'twitter', title:'Twitter'},
{ name: 'viadeo', title:'Viadeo'},
{ name: 'virb', title:'Virb'},
{ name: 'vkontakte', title:'Vkontakte'},
{ name: 'voxopolis', title:'VOXopolis'},
{ name: 'whatsapp', title:'WhatsApp'},
{ name: 'weheartit', title:'We Heart It'},
{ name: 'wordpress', title:'WordPress',type:'post'},
{ name: 'xerpi', title:'Xerpi'},
{ name: 'xing', title:'Xing'},
{ name: 'yammer', title:'Yammer'}
]";
        #endregion
    }
}
