/*
 * Base HTTP handler that returns slideshow XML for a CMS section. The query string names the site
 * and the section. The section's settings supply the template, the size and layout, and an
 * optional saved search expression, and a subclass's CreateThumbnails fills in the thumbs. The
 * document is then padded by repeating its thumbs until a horizontal or vertical strip is filled,
 * and written out as text/xml. SectionId is kept in a field because GetXmlStructure and subclasses
 * read it after ProcessRequest sets it.
 */
using ralmeVio.CMS;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.DataCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace ralmeVio.Web.Handlers
{
    /// <summary>
    /// IsReusable is false, so each request gets its own instance and the SectionId field is not
    /// shared between requests.
    /// </summary>
    public abstract class BaseLinksSlideShowXml : IHttpHandler
    {
        protected abstract XDocument CreateThumbnails(SearchExpression searchExpression, int SiteId, string xmlStructure, bool includeItemsWithNoPhotos);
        protected int SectionId = 0;

        public void ProcessRequest(HttpContext context)
        {
            var siteId = GetSiteId(context);

            // This must be set before GetXmlStructure is read in the CreateThumbnails call,
            // because that property looks the section up again by this field; a missing or
            // non-numeric SectionId gives 0.
            SectionId = GetSectionId(context);
            var section = Section.GetSectionById(SectionId);
            var sectionSettings = section.SectionSettings;
            string slideShowWidth = sectionSettings.Key("SlideShowWidth");
            string slideShowHeight = sectionSettings.Key("SlideShowHeight");
            string slideShowType = sectionSettings.Key("SlideShowType");
            bool includeItemsWithNoPhotos = false;
            // A missing or unparsable setting leaves includeItemsWithNoPhotos false.
            bool.TryParse(sectionSettings.Key("IncludeItemsWithNoPhotos"), out includeItemsWithNoPhotos);

            var featuredSearchExpressionId = sectionSettings.Key("FeaturedLinks");
            var featuredSex = SearchExpression.GetSearchExpressionById(featuredSearchExpressionId);
            var searchExpression = new SearchExpression();

            // Without a FeaturedLinks id, the search expression keeps its default Expression.
            if (!string.IsNullOrEmpty(featuredSearchExpressionId))
            {
                searchExpression.Expression = featuredSex.Expression;
            }

            XDocument xDoc = CreateThumbnails(searchExpression, siteId, GetXmlStructure, includeItemsWithNoPhotos);
            // int.Parse throws when the width or height setting is missing or not a number, so
            // both must be set for the section.
            xDoc = AdjustThumbsNumber(xDoc, int.Parse(slideShowWidth), int.Parse(slideShowHeight), slideShowType);
            context.Response.ContentType = "text/xml";
            // XDocument.ToString omits the XML declaration, so one is prepended by hand.
            context.Response.Write("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>" + xDoc.ToString());
        }

        public bool IsReusable
        {
            get { return false; }
        }

        /// <summary>
        /// Pads the strip so it can scroll without a gap: it needs ceil(size / thumb size) + 1
        /// thumbs. For example, a 700-wide horizontal show with 150-wide thumbs needs ceil(4.67) +
        /// 1 = 6. Any other slideShowType leaves the target at 0, and nothing is added.
        /// </summary>
        private XDocument AdjustThumbsNumber(XDocument xmlDoc, int slideShowWidth, int slideShowHeight, string slideShowType)
        {
            var thumbs = xmlDoc.Descendants("thumb");
            if (thumbs.Count() > 0)
            {
                XElement slideShow_parameters = xmlDoc.Element("slideshow").Element("parameters");
                int visibleThumbs = 1;
                int.TryParse((string)slideShow_parameters.Attribute("visibleThumbs"), out visibleThumbs);
                // Both thumb background sizes are required attributes of parameters; reading them
                // throws if either is missing or not numeric.
                int thumbBgWidth = int.Parse(slideShow_parameters.Attribute("thumbBackgroundWidth").Value);
                int thumbBgHeight = int.Parse(slideShow_parameters.Attribute("thumbBackgroundHeight").Value);

                int sizeVisible = 0;

                if (slideShowType == "Horizontal")
                {
                    sizeVisible = (int)Math.Ceiling((double)slideShowWidth / (double)thumbBgWidth) + 1;
                }
                else if (slideShowType == "Vertical")
                {
                    sizeVisible = (int)Math.Ceiling((double)slideShowHeight / (double)thumbBgHeight) + 1;
                }
                // Each pass appends a copy of every current thumb, because LINQ to XML clones an
                // element that already has a parent when it is added again. With 3 thumbs and a
                // target of 6, one pass gives 6; with 2 thumbs and a target of 7, the passes give
                // 4 and then 8.
                while (sizeVisible > xmlDoc.Descendants("thumb").Count())
                {
                    // ToList snapshots the thumbs so the document isn't changed while the query
                    // over it is being enumerated.
                    foreach (var t in thumbs.ToList())
                    {
                        xmlDoc.Root.LastNode.AddAfterSelf(t);
                    }
                }
            }

            return xmlDoc;
        }

        private string GetXmlFile(HttpContext context)
        {
            // XmlFile names a file without its extension; ".xml" is appended, and slideshow.xml is
            // the default.
            if (context.Request.QueryString["XmlFile"] != null)
                return context.Request.QueryString["XmlFile"].ToString() + ".xml";
            else
                return "slideshow.xml";
        }

        private int GetSectionId(HttpContext context)
        {
            int sectionId = 0;
            int.TryParse(context.Request.QueryString["SectionId"], out sectionId);
            return sectionId;
        }

        private int GetSiteId(HttpContext context)
        {
            int siteId = 0;
            int.TryParse(context.Request.QueryString["SiteId"], out siteId);
            return siteId;
        }

        private CMS.Data.Entities.Site GetCurrentSite(int siteId)
        {
            return CMS.Data.Entities.Site.GetSiteById(siteId);
        }

        protected string ThumbStructure
        {
            get
            {
                // The placeholders {0} to {5} are for string.Format. Name is {5} and target is
                // {4}, so arguments must follow that index order. The caption is wrapped in a
                // textformat element with a tab stop inside CDATA.
                string thumbStructure = @"
                    <thumb>
                        <thumbURL>{0}</thumbURL>
                        <linkURL>{1}</linkURL>
                        <caption><![CDATA[<textformat tabstops='[68]'>{2}</textformat>]]></caption>
                        <description><![CDATA[{3}]]></description>
                        <name><![CDATA[{5}]]></name>
                        <target>{4}</target>
                    </thumb>";



                return thumbStructure;
            }
        }

        private string GetXmlStructure
        {
            get
            {
                Section section = Section.GetSectionById(SectionId);

                List<CMS.Data.Entities.SettingModel> sectionSettings = section.SectionSettings;
                // Single throws unless the section has exactly one SlideShowParams setting; its
                // value is the XML template handed to CreateThumbnails.
                return sectionSettings.Where(i => i.Key == "SlideShowParams").Single().Value;
            }
        }
    }
}
