/*
 * Serves a slideshow as an XML response. ProcessRequest reads the site and section ids from the
 * query string and sets the thread culture from the site settings. It then builds a search
 * expression from the section's featured-agent, featured-listing and website-listing settings. A
 * subclass's CreateThumbnails turns that expression and the section's SlideShowParams template
 * into an XDocument, AdjustThumbsNumber repeats thumbs until the visible count is reached, and the
 * result is written as text/xml. SectionId, DetailsPage and the two custom description properties
 * are instance state filled in ProcessRequest before CreateThumbnails runs, and subclasses and
 * GetXmlStructure read them from there.
 */
namespace ralmeVio.Handlers
{
    using System;
    using System.Linq;
    using System.Web;
    using System.Xml.Linq;
    using ralmeVio.CMS;
    using ralmeVio.CMS.Data.Entities;
    using ralmeVio.Web;
    using System.Threading;
    using System.Globalization;
    using CMS.Data.Entities;

    /// <summary>
    /// Subclasses supply CreateThumbnails and may override AdjustThumbsNumber or GetXmlStructure;
    /// query parsing, culture setup and writing the response stay in this base class.
    /// </summary>
    public abstract class SlideShowXml : IHttpHandler
    {
        /// <summary>
        /// Set from the SectionId query value in ProcessRequest; GetXmlStructure looks the section
        /// up again through it, so it only holds a real id after that step.
        /// </summary>
        protected int SectionId = 0;
        public string detailsPage;

        #region Properties

        /// <summary>
        /// Parses DetailsPage as a PageType number. TryParse writes 0 when the text is not numeric,
        /// so a non-numeric value gives (PageType)0 rather than GenericList3.
        /// </summary>
        protected PageType DetailsPageType
        {
            get
            {
                int s = (int)PageType.GenericList3;
                int.TryParse(DetailsPage, out s);
                return (PageType)s;
            }
        }

        public string DetailsPage
        {
            get
            {
                // A null value, as when the DetailsPage section setting is absent, falls back to
                // GenericList3's number as text.
                return this.detailsPage != null ? this.detailsPage : ((int)PageType.GenericList3).ToString();
            }
            set
            {
                this.detailsPage = value;
            }
        }

        /// <summary>
        /// Both description properties are copied from section settings in ProcessRequest before
        /// CreateThumbnails is called, so subclasses can read them while building thumbs.
        /// </summary>
        protected string SlideShowCustomDescriptionFormat { get; set; }

        protected string SlideShowCustomDescriptionArray { get; set; }

        /// <summary>
        /// Returns null when the ParentSiteId site setting is missing, not numeric, or 0; otherwise
        /// returns its integer value.
        /// </summary>
        public int? ParentSiteId
        {
            get
            {
                var parentSiteId = 0;
                var parentSiteIdVal = Setting.GetSiteSettings(RewriteUrlHelper.SiteID).Key("ParentSiteId");

                if (!string.IsNullOrEmpty(parentSiteIdVal))
                    int.TryParse(parentSiteIdVal, out parentSiteId);

                return parentSiteId == 0 ? null : (int?)parentSiteId;
            }
        }
        #endregion

        #region culture Management
        /// <summary>
        /// Sets the thread's culture and UI culture from the site's Culture, UICulture and
        /// CurrencySymbol settings, so number and currency formatting done while building thumbs
        /// follows the site. Culture defaults to en-US, UI culture falls back to the culture, and
        /// the symbol defaults to $ only when the setting is null; an empty string is kept as is.
        /// </summary>
        private void SetCulture(int siteId)
        {
            var strCultureCode = Setting.SiteSettings(siteId).Key("Culture");
            var strUICultureCode = Setting.SiteSettings(siteId).Key("UICulture");
            var currencySymbol = Setting.SiteSettings(siteId).Key("CurrencySymbol") ?? "$";

            if (string.IsNullOrEmpty(strCultureCode))
                strCultureCode = "en-US";

            if (string.IsNullOrEmpty(strUICultureCode))
                strUICultureCode = strCultureCode;

            CultureInfo createSpecificCulture = new CultureInfo(strCultureCode);
            // The symbol is set on this new instance before it is assigned to the thread,
            // replacing the culture's own currency symbol.
            createSpecificCulture.NumberFormat.CurrencySymbol = currencySymbol;

            Thread.CurrentThread.CurrentCulture = createSpecificCulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(strUICultureCode);
        }
        #endregion culture Management

        #region Request Process

        /// <summary>
        /// Process the produce of the XML file
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // A missing or non-numeric SiteId query value yields 0, which is still passed on to
            // SetCulture and CreateThumbnails.
            int SiteId = GetSiteId(context);
            SetCulture(SiteId);

            SectionId = GetSectionId(context);

            var currentSection = Section.GetSectionById(SectionId);
            var settings = currentSection.SectionSettings;
            var slideset = settings.Key("FeaturedListingsType");

            // May be null when the setting is absent; the DetailsPage getter then supplies the
            // GenericList3 default.
            DetailsPage = settings.Key("DetailsPage");

            var strFeaturedListings = settings.Key("FeaturedListings");
            // SlideShowWidth and SlideShowHeight are later passed through int.Parse, so both
            // settings must hold integers or the request fails with an exception.
            var strSlideShowWidth = settings.Key("SlideShowWidth");
            var strSlideShowHeight = settings.Key("SlideShowHeight");
            var SlideShowType = settings.Key("SlideShowType");
            var strSlideShowCssFile = settings.Key("SlideShowCssFile");
            var strSlideShowWebsiteListings = settings.Key("WebsiteListings");

            var strDefaultOrderBy = settings.Key("DefaultOrderBy");
            var strMaxFeaturedListings = settings.Key("MaxFeaturedListingsNumber");
            // With no MaxFeaturedListingsNumber setting the limit stays int.MaxValue; a present
            // but non-numeric value leaves 0, because TryParse writes 0 on failure.
            var intMaxFeaturedListingsNumber = int.MaxValue;
            if (strMaxFeaturedListings != null)
                int.TryParse(strMaxFeaturedListings, out intMaxFeaturedListingsNumber);

            var strFeaturedAgentsSelection = settings.Key("FeaturedAgentsSelection");
            SlideShowCustomDescriptionArray = settings.Key("SlideShowCustomDescriptionArray");
            SlideShowCustomDescriptionFormat = settings.Key("SlideShowCustomDescriptionFormat");

            var strFeaturedAgents = settings.Key("FeaturedAgents");
            var strWeightedOrderString = settings.Key("FeaturedOrderString");

            var seFeaturedListings = SearchExpression.GetSearchExpressionById(strFeaturedListings);
            var seFeaturedAgents = SearchExpression.GetSearchExpressionById(strFeaturedAgents);
            var seWebsiteListings = SearchExpression.GetSearchExpressionById(strSlideShowWebsiteListings);
            var seCurrent = new SearchExpression();

            // When FeaturedAgentsSelection is "true" in any letter case, only the featured-agents
            // expression is used and both listing expressions are ignored.
            if (!string.IsNullOrEmpty(strFeaturedAgentsSelection) && strFeaturedAgentsSelection.ToLower().Equals("true"))
            {
                seCurrent.Expression = seFeaturedAgents.Expression;
            }
            else
            {
                //Apply the Featured Listings
                if (!string.IsNullOrEmpty(seFeaturedListings.Expression) &&
                    !string.IsNullOrEmpty(seWebsiteListings.Expression))
                {
                    // With both expressions present they are joined as (AAndB); for example
                    // featured "X" and website "Y" give "(XAndY)".
                    seCurrent.Expression = string.Format("({0}And{1})", seFeaturedListings.Expression,
                                                         seWebsiteListings.Expression);
                }
                else
                {
                    // At this point at most one of the two expressions is non-empty, so seCurrent
                    // takes whichever one is set, or keeps no expression when neither is.
                    if (!string.IsNullOrEmpty(seFeaturedListings.Expression))
                    {
                        seCurrent.Expression = seFeaturedListings.Expression;
                    }
                    if (!string.IsNullOrEmpty(seWebsiteListings.Expression))
                    {
                        if (!string.IsNullOrEmpty(seCurrent.Expression))
                            seCurrent.Expression = string.Format("({0}And{1})", seCurrent.Expression, seWebsiteListings.Expression);
                        else
                            seCurrent.Expression = seWebsiteListings.Expression;
                    }
                }



            }

            //Produce a XML document
            var xDoc = CreateThumbnails(context, seCurrent, SiteId, GetXmlStructure, strDefaultOrderBy, strWeightedOrderString, intMaxFeaturedListingsNumber);

            //Check the behavior and content number
            xDoc = AdjustThumbsNumber(xDoc, int.Parse(strSlideShowWidth), int.Parse(strSlideShowHeight), SlideShowType);

            //Return the XML file in the query string
            context.Response.ContentType = "text/xml";
            // XDocument.ToString leaves out the XML declaration, so the declaration is written by
            // hand in front of the document text.
            context.Response.Write("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>" + xDoc);
        }

        /// <summary>
        /// Returning false makes ASP.NET create a fresh handler for each request, which the
        /// per-request instance state such as SectionId and DetailsPage depends on.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Xml Producer

        /// <summary>
        /// Implemented by subclasses to run the search and build the slideshow XDocument from the
        /// xmlStructure template. ProcessRequest passes GetXmlStructure's value, read after
        /// SectionId is set. Whenever any thumb element exists, AdjustThumbsNumber expects a root
        /// slideshow element whose parameters child carries thumbBackgroundWidth and
        /// thumbBackgroundHeight.
        /// </summary>
        protected abstract XDocument CreateThumbnails(HttpContext context, SearchExpression searchExpression, int SiteId, string xmlStructure, string defaultOrderBy, string featuredOrderString, int maxFeaturedListingsNumber);

        /// <summary>
        /// Repeats the existing thumbs until there are at least as many as the
        /// visible thumbs declared in the slideshow parameters.
        /// </summary>
        /// <returns></returns>
        protected virtual XDocument AdjustThumbsNumber(XDocument xmlDoc, int slideShowWidth, int slideShowHeight, string slideShowType)
        {
            //Check if any picture was found based on the filter criteria
            var thumbElements = xmlDoc.Descendants("thumb");
            // With no thumbs the document is returned unchanged; this check also keeps the repeat
            // loop below from running forever.
            if (thumbElements.Count() > 0)
            {
                //Get the exsting parameters of the template
                var parameters = xmlDoc.Element("slideshow").Element("parameters");

                int iVisibleThumbs = 1;
                // A missing or non-numeric visibleThumbs attribute leaves 0, since TryParse
                // overwrites the initial 1, and then no thumbs are repeated.
                int.TryParse((string)parameters.Attribute("visibleThumbs"), out iVisibleThumbs);

                // Both background attributes must exist and hold integers, otherwise .Value or
                // int.Parse throws.
                var iThumbBackgroundWidth = int.Parse(parameters.Attribute("thumbBackgroundWidth").Value);
                var iThumbBackgroundHeight = int.Parse(parameters.Attribute("thumbBackgroundHeight").Value);

                var iMinThumbsNumber = 0;
                if (slideShowType == "Horizontal") iMinThumbsNumber = ((int)Math.Ceiling((double)slideShowWidth / (double)iThumbBackgroundWidth)) + 1;
                if (slideShowType == "Vertical") iMinThumbsNumber = ((int)Math.Ceiling((double)slideShowHeight / (double)iThumbBackgroundHeight)) + 1;

                //Check the the number of visible thumbs is higher that the number of thumbs
                while (iVisibleThumbs > xmlDoc.Descendants("thumb").Count())
                {
                    //Just add the existing node at the end of the node list
                    foreach (var item in thumbElements.ToList())
                    {
                        // Adding an element that already has a parent adds a copy, so the
                        // originals stay put and the copies become children of the root after its
                        // last node. Because thumbElements is a lazy query, each pass copies every
                        // thumb present at that moment, so the count doubles: 3 thumbs with
                        // visibleThumbs 7 go from 3 to 6 to 12.
                        xmlDoc.Root.LastNode.AddAfterSelf(item);
                    }
                }
            }

            return xmlDoc;
        }
        #endregion

        #region Helper Methods

        private string GetXmlFile(HttpContext context)
        {
            //Check if a fiale is requested
            return context.Request.QueryString["XmlFile"] != null ? context.Request.QueryString["XmlFile"].ToString() + ".xml" : "slideshow.xml";
        }

        /// <summary>
        /// A missing or non-numeric SectionId query value yields 0.
        /// </summary>
        private int GetSectionId(HttpContext context)
        {
            int functionalityId = 0;
            int.TryParse(context.Request.QueryString["SectionId"], out functionalityId);
            return functionalityId;
        }

        /// <summary>
        /// A missing or non-numeric SiteId query value yields 0.
        /// </summary>
        private int GetSiteId(HttpContext context)
        {
            int siteId = 0;
            int.TryParse(context.Request.QueryString["SiteId"], out siteId);
            return siteId;
        }

        /// <summary>
        /// Using the functionality ID query string parameter, retreive the site
        /// the Content Management System is currently dealing with
        /// </summary>
        /// <returns>Current CMS site, or null if no valid site is found</returns>
        private Site GetCurrentSite(int siteId)
        {
            return Site.GetSiteById(siteId);
        }

        protected string GetApplicationBasePath()
        {
            string sServerPort = HttpContext.Current.Request.ServerVariables["SERVER_PORT"];
            if (sServerPort == null || sServerPort == "80" || sServerPort == "443")
                sServerPort = "";
            else
                sServerPort = ":" + sServerPort;

            string sServerPort_Secure = HttpContext.Current.Request.ServerVariables["SERVER_PORT_SECURE"];
            if (sServerPort_Secure == null || sServerPort_Secure == "0")
                sServerPort_Secure = "http://";
            else
                sServerPort_Secure = "https://";

            var thePath = string.Format("{0}{1}{2}{3}",
               sServerPort_Secure,
               HttpContext.Current.Request.ServerVariables["SERVER_NAME"],
               sServerPort,
               HttpContext.Current.Request.ApplicationPath);
            return thePath;
        }

        #endregion

        #region Xml Generation Templates
        /// <summary>
        /// Provides the XML structure stored in the section settings
        /// </summary>
        protected virtual string GetXmlStructure
        {
            get
            {
                //Get the slide show structure from the section settings
                var currentSection = Section.GetSectionById(SectionId);
                // Looks the section up through SectionId, so this property only works after
                // ProcessRequest has set that field.
                var settings = currentSection.SectionSettings;
                // Single throws unless the section settings hold exactly one SlideShowParams
                // entry.
                var item = settings.Where(i => i.Key == "SlideShowParams").Single();
                return item.Value;
            }
        }

        /// <summary>
        /// Provides the XMl structure of thumb item in Xml file
        /// </summary>
        protected string ThumbStructure
        {
            get
            {
                // This is a string.Format template: {0} is the thumb URL, {1} the link URL, {2}
                // the caption inside a CDATA textformat wrapper, {3} the description in CDATA and
                // {4} the target. Only {2} and {3} sit in CDATA, so text for the other slots must
                // already be valid XML content.
                string template = @"
                    <thumb>
                        <thumbURL>{0}</thumbURL>
                        <linkURL>{1}</linkURL>
                        <caption><![CDATA[<textformat tabstops='[68]'>{2}</textformat>]]></caption>
                        <description><![CDATA[{3}]]></description>
                        <target>{4}</target>
                    </thumb>";
                return template;
            }
        }
        #endregion
    }
}
