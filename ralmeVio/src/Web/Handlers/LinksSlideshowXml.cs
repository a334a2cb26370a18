/*
 * Supplies the items for a links slideshow. For a site, section, host and search expression, it
 * builds the XML through the cache helper. The build parses the section template, points it at the
 * image proxy and appends one thumb per item, ordered by category weight and then item weight.
 * Image URLs point at the files host's GetImageJpeg handler, and each item's OpenIn value picks
 * the link target.
 */
using ralmeVio.CMS.Data;
using ralmeVio.CMS.Data.Entities;
using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using CacheUtil = ralmeVio.DataCore.CacheUtil;
using System.Configuration;
using System.Xml.Linq;

namespace ralmeVio.Web.Handlers
{
    public class LinksSlideshowXml : BaseLinksSlideShowXml
    {
        protected override XDocument CreateThumbnails(SearchExpression searchExpression, int SiteId, string xmlStructure, bool includeItemsWithNoPhotos)
        {
            XDocument retVal;

            // SiteId is assigned to the static member before the instance is built; as a static,
            // it is shared by all requests in the process.
            CacheUtil.SiteId = SiteId;
            CacheUtil cache = new CacheUtil();
            
            var hostName = System.Web.HttpContext.Current.Request.ServerVariables["SERVER_NAME"];
            // The key joins site, section, host name and expression. For example, site 3, section
            // 12, host h and expression X give
            // LinksSlideshowXml-CreateThumbnails_SiteId:3_sectionId:12_HostName:h_searchExpression:X.
            var key = $"LinksSlideshowXml-CreateThumbnails_SiteId:{SiteId}_sectionId:{SectionId}_HostName:{hostName}_searchExpression:{searchExpression.Expression}";

            // The builder below is passed to GetFromCache together with the key, and its result is
            // what this method returns.
            retVal = cache.GetFromCache(key, () =>
            {
                retVal = XDocument.Parse(xmlStructure);

                // proxy
                retVal.Element("slideshow").Element("parameters").SetAttributeValue("proxy", RewriterUrlUtil.GetFullBasePath() + "/imageProxy.ashx");

                var orderings = new System.Collections.Generic.List<OrderByStruct>();
                // Items sort by their category's weight first and their own weight second, both
                // ascending.
                orderings.Add(new OrderByStruct("Category.Weight", OrderDirection.Ascending));
                orderings.Add(new OrderByStruct("Weight", OrderDirection.Ascending));
                CustomDataSource ds = Item.GetItemsSlideShow(searchExpression.Expression, orderings, SiteId, 72, includeItemsWithNoPhotos);

                for (int i = 0; i < ds.TotalItems; i++)
                {
                    // With FilesUrlBase ending in a slash and Picture 42, this yields
                    // <FilesUrlBase>GetImageJpeg.ashx?FileId=42; no slash is inserted, so the
                    // setting must end with one.
                    string imgUrl = string.Format("{0}GetImageJpeg.ashx?FileId={1}", ConfigurationManager.AppSettings["FilesUrlBase"], Utils.GetValue(ds[i], "Picture"));
                    string sURL = Utils.GetValue(ds[i], "Link").ToString();
                    // Caption and description both carry the item's Description.
                    string caption = Utils.GetValue(ds[i], "Description").ToString();
                    string description = Utils.GetValue(ds[i], "Description").ToString();
                    string name = Utils.GetValue(ds[i], "Name").ToString();
                    // OpenIn.Blank opens the link in a new window (_blank), and every other value
                    // maps to _self.
                    OpenIn OpenIn = (OpenIn)Utils.GetValue(ds[i], "OpenIn");

                    retVal.Root.LastNode.AddAfterSelf(new XElement("thumb", 
                        new XElement("thumbURL", imgUrl), 
                        new XElement("linkURL", sURL), 
                        new XElement("caption", caption), 
                        new XElement("description", description), 
                        new XElement("target", OpenIn.Equals(OpenIn.Blank) ? "_blank" : "_self"),
                        new XElement("name", name)));
                }

                return retVal;
            });

            return retVal;
        }
    }
}
