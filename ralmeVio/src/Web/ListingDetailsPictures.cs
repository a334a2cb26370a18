/*
 * A listing-details control that, on DataBind, adds Open Graph meta tags for the current listing
 * to the page header, then runs the base data binding. The listing is the DataItem of the
 * RepeaterItem two levels up. Its default picture supplies og:image, a HEAD request to that
 * picture supplies size and type tags, and Title builds og:title. The control also returns an
 * empty contact template name and exposes the site's MapKey setting.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RestSharp;
using ralmeVio.CMS;
using ralmeVio.Data;

namespace ralmeVio.Web
{
    /// <summary>
    /// Pictures carousel control for Listing details template.
    /// Sample:
    /// &lt;lst:ListingDetailsPictures PictureSize="760x570" ThumbnailSize="80x60" id="ListingDetailsPictures1" runat="server" CarouselTemplate="./controls/ListingPictures-Carousel.xml" /&gt;
    /// </summary>
    public class ListingDetailsPictures : ControlPOCBase
    {
        /// <summary>
        /// Emit javascript and xml used to configure the lightbox control.
        /// </summary>
        public override void DataBind()
        {
            // Parent.Parent must be a RepeaterItem or the cast throws; a missing picture becomes
            // an empty string, which AddFacebookMeta then skips.
            var pictureUrl = Utils.GetMediaImage(((RepeaterItem)this.Parent.Parent).DataItem, "DefaultListingMedia") ?? "";
            //Facebook likes
            AddFacebookMeta("og:image", pictureUrl);
            AddFacebookMeta("og:image:url", pictureUrl);
            AddFacebookMeta("og:type", "article");
            AddFacebookMeta("og:title", Title(((RepeaterItem)this.Parent.Parent).DataItem) ?? "");
            AddFacebookMetaImageHeaders(pictureUrl);
            base.DataBind();
        }

        /// <summary>
        /// Sends a synchronous HTTP HEAD request for the image during data binding. It copies
        /// X-Image-Height, X-Image-Width and Content-Type from the response headers into
        /// og:image:height, og:image:width and og:image:type. Header names are matched
        /// case-sensitively, and a header that is absent adds no tag.
        /// </summary>
        private void AddFacebookMetaImageHeaders(string imageUrl)
        {
            var test = string.Empty;
            var client = new RestClient(imageUrl ?? "");
            var request = new RestRequest("");
            request.Method = RestSharp.Method.HEAD;
            IRestResponse response = client.Execute(request);
            var headers = response.Headers.ToList();
            if (
                headers.Any(
                    h => h.Name == "X-Image-Height"))
            {
                AddFacebookMeta("og:image:height", string.Format("{0}", headers.FirstOrDefault(h => h.Name == "X-Image-Height").Value));
            }
            if (
                headers.Any(
                    h => h.Name == "X-Image-Width"))
            {
                AddFacebookMeta("og:image:width", string.Format("{0}", headers.FirstOrDefault(h => h.Name == "X-Image-Width").Value));
            }
            if (
                headers.Any(
                    h => h.Name == "Content-Type"))
            {
                AddFacebookMeta("og:image:type", string.Format("{0}", headers.FirstOrDefault(h => h.Name == "Content-Type").Value));
            }
        }

        /// <summary>
        /// Uses the listing's Title when it is present. Otherwise it builds one from the price
        /// followed by " - ", then subtype, type, beds, full baths, half baths, area and address.
        /// Each piece comes from Utils.GetValue with its own format string and localized label, and
        /// a null piece adds nothing through string.Format.
        /// </summary>
        private string Title(object dataItem)
        {
            var title = string.Format("{0}", Utils.GetValue(dataItem, "Title"));
            if (string.IsNullOrEmpty(title))
            {
                title += ItemBase.ListingPrice(dataItem) + " - ";
                title += string.Format("{0}", Utils.GetValue(dataItem, "PropertySubTypeName", "{0} ", "", true, syriVoResourceManager.GetPropertyTypeString, "", null));
                title += string.Format("{0}", Utils.GetValue(dataItem, "PropertyTypeName", "{0} ", "", true, syriVoResourceManager.GetPropertyTypeString, "", null));
                title += string.Format("{0}", Utils.GetValue(dataItem, "Listing.Property.TotalBeds", "{0} " + syriVoResourceManager.GetString("Listing", "Beds"), true, 0, null));
                title += string.Format("{0}", Utils.GetValue(dataItem, "FullBaths", ", {0} " + syriVoResourceManager.GetString("RoomType", "FullBath"), true, 0, null));
                title += string.Format("{0}", Utils.GetValue(dataItem, "HalfBaths", ", {0} " + syriVoResourceManager.GetString("RoomType", "HalfBath"), true, 0, null));
                title += string.Format("{0}", Utils.GetValue(dataItem, "Listing.Property.AreaTotal.Value", ", {0:#} " + syriVoResourceManager.GetString("Listing", "SqFt"), true, 0, null));
                title += string.Format("{0}", Utils.GetValue(dataItem, "ListingPropertyAddress", ", {0} ", true, 0, null));
            }
            return title;
        }

        /// <summary>
        /// Empty or null values add no tag, so a listing without a picture emits no og:image tags.
        /// </summary>
        private void AddFacebookMeta(string tag, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                var item = new System.Web.UI.HtmlControls.HtmlMeta();
                item.Attributes.Add("property", tag);
                item.Attributes.Add("content", value);
                // Page.Header is null unless the page's head element runs at the server, so this
                // control needs a server-side head.
                this.Page.Header.Controls.Add(item);
            }
        }

        /// <summary>
        /// Overrides the default.
        /// </summary>
        protected override string ContactTemplateToLoad
        {
            get
            {
                // Returns an empty template name in place of the base class default.
                return string.Empty;
            }
        }

        public string MapKey
        {
            get
            {
                // Read from the current site's settings on every access.
                return ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("MapKey");
            }
        }
    }
}
