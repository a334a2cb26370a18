/*
 * Builds page title, keyword, description and Facebook tag strings for listing detail pages and
 * search result pages. The detail-page methods read only the first row of a CustomDataSource and
 * return an empty string when it has no items. They mix listing fields with resource strings
 * looked up through syriVoResourceManager. MetaTagTitleResultsPage works from a criteria list
 * instead, collecting location, type and filter parts first and then joining them in a fixed
 * order.
 */
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

using ralmeVio.Data;
using ralmeVio.Data.Entities;
using ralmeVio.DataCore;
using ralmeVio.CMS;



public class MetaTags
{
    public static string MetaTagTitleDetailsPage(CustomDataSource dataSource)
    {
        // The empty check comes first because dataSource[0] is read only on the non-empty branch.
        if (dataSource.TotalItems == 0)
            return "";
        else
            return string.Format("{0} - MLS# {1} - {2}", Utils.GetValue(dataSource[0], "ListingPropertyAddress"), Utils.GetValue(dataSource[0], "ListingName"), ralmeVio.Web.RewriteUrlHelper.CurrentSite.Name);
    }


    public static string TitleWithListingaNameAndAddress(CustomDataSource dataSource)
    {
        return MetaTagTitleDetailsPage(dataSource);
    }

    public static string MetaTagKeywordsDetailsPage(CustomDataSource dataSource)
    {
        if (dataSource.TotalItems == 0)
            return "";
        else
        {
            // The format indices are swapped, so the address comes first: "12 Oak St - MLS# A123 -
            // ".
            string meta_content = string.Format("{1} - MLS# {0} - ", Utils.GetValue(dataSource[0], "ListingName"), Utils.GetValue(dataSource[0], "ListingPropertyAddress"));
            // The property type, county, beds, baths, area with its unit, county and city are
            // appended with no separator between the first two pieces. As a result, county appears
            // twice.
            meta_content += ralmeVio.Web.syriVoResourceManager.GetPropertyTypeString(Utils.GetValue(dataSource[0], "PropertySubTypeName").ToString()) +
                " " + Utils.GetValue(dataSource[0], "Listing.Property.Address.County").ToString() + " " + 
                Utils.GetValue(dataSource[0], "Listing.Property.TotalBeds", ralmeVio.Web.syriVoResourceManager.GetString("Listing", "With") + " {0} " + ralmeVio.Web.syriVoResourceManager.GetString("Listing", "Bedrooms"), true, new object[] { 0 }).ToString() +
                Utils.GetValue(dataSource[0], "Listing.Property.TotalBaths", ", {0} " + ralmeVio.Web.syriVoResourceManager.GetString("Listing", "Baths"), true, new object[] { 0 }) +
                Utils.GetValue(dataSource[0], "Listing.Property.AreaTotal.Value", ", " + ralmeVio.Web.syriVoResourceManager.GetString("Listing", "Sqft") + " {0:#} " + ralmeVio.Web.syriVoResourceManager.GetMeasurementUnitString(Utils.GetValue(dataSource[0], "Listing.Property.AreaTotal.MeasurementUnit").ToString()), true, new object[] { 0, 0d }).ToString() +
                Utils.GetValue(dataSource[0], "Listing.Property.Address.County", ", {0}", true, new object[] { "" }).ToString() + Utils.GetValue(dataSource[0], "Listing.Property.Address.City", ", {0}", true, new object[] { "" }).ToString();
            
            return meta_content;
        }
    }

    public static string MetaTagDescriptionDetailsPage(CustomDataSource dataSource)
    {
        if (dataSource.TotalItems == 0)
            return "";
        else
        {
            // The description is returned as is, so it is the same text FacebookMetaTagDescription
            // returns.
            string meta_content = Utils.GetValue(dataSource[0], "Description").ToString();
            return meta_content;
        }
    }

    public static string MetaTagTitleResultsPage(List<Criteria> searchCriteria, int? pageNumber = null)
    {
        // The localized "Real Estate" message is the base text; location, type, subtype, filters
        // and page number are added around it.
        string strTitle = ralmeVio.Web.syriVoResourceManager.GetString("Messages", "Real Estate");
        string activeStatus = string.Empty, propertyType = string.Empty, propertySubType = string.Empty, userFilters = string.Empty;
        string auxCounty = string.Empty, auxCity = string.Empty;
        foreach (Criteria c in searchCriteria)
        {
            // Criteria are grouped by query-string key. AgentId is skipped. Any key not listed
            // that is non-empty becomes a ", label operand value" phrase.
            switch (c.ObjectKey.QSValue)
            {
                case "AgentId":
                    break;
                case "PropertyTypeName":
                    propertyType = c.Value.ToString();
                    break;
                case "PropertySubTypeName":
                    propertySubType = c.Value.ToString();
                    break;
                case "AuxCounty":
                    auxCounty = c.Value.ToString();
                    break;
                case "AuxCity":
                    // AuxCity is concatenated with no separator, so two city criteria "A" and "B"
                    // give "AB". A repeated AuxCounty keeps only the last one.
                    auxCity += c.Value.ToString();
                    break;
                case "WithPhotos":
                case "WithMorePhotos":
                    // WithPhotos and WithMorePhotos add the same text, so if both are present the
                    // phrase appears twice.
                    userFilters += ", With Photos";
                    break;
                case "WithVirtualTours":
                    userFilters += ", With Virtual Tours";
                    break;
                case "UpcomingOpenHouse":
                    userFilters += ", With Open House";
                    break;
                default:
                    if (!string.IsNullOrEmpty(c.ObjectKey.QSValue))
                        userFilters += ", " + ralmeVio.Web.syriVoResourceManager.GetListingString(c.ObjectKey.QSValue) + " " + ralmeVio.Web.syriVoResourceManager.GetMessagesString(c.Operand.ToString()) + " " + c.Value;
                    break;
            }
        }

        string address = string.Empty;
        // When both city and county are set they join as "City, County"; otherwise whichever one
        // is present is used alone.
        if (!string.IsNullOrEmpty(auxCity) && !string.IsNullOrEmpty(auxCounty))
            address = auxCity + ", " + auxCounty;
        else if (!string.IsNullOrEmpty(auxCity))
            address = auxCity;
        else if (!string.IsNullOrEmpty(auxCounty))
            address = auxCounty;

        if (!string.IsNullOrEmpty(address))
            strTitle = string.Format("{0} {1}", address, strTitle);
        else
            strTitle = string.Format("{0}", strTitle);

        if (!string.IsNullOrEmpty(propertyType))
        {
            string type = ralmeVio.Web.syriVoResourceManager.GetString("Messages", string.Format("{0}PageTitleString", propertyType));
            // The address is repeated before the type text, and a trailing space is left. With
            // city "Miami", county "Dade", real-estate text R and type text T, the title becomes
            // "Miami, Dade R and Miami, Dade T ".
            strTitle = string.Format("{0} and {1}{2}{3} ", strTitle, address, (string.IsNullOrEmpty(address) ? string.Empty : " "), type);
        }

        if (!string.IsNullOrEmpty(propertySubType))
            strTitle = string.Format("{0} {1}", strTitle, propertySubType);

        if (!string.IsNullOrEmpty(userFilters))
            strTitle = string.Format("{0} {1}", strTitle, userFilters);

        // Continuing that example with pageNumber 2 gives "Miami, Dade R and Miami, Dade T  Page
        // 2", with a double space caused by the earlier trailing space.
        if (pageNumber.HasValue)
            strTitle = string.Format("{0} Page {1}", strTitle, pageNumber);

        return strTitle;
    }

    public static string FacebookMetaTagTitle(CustomDataSource dataSource)
    {
        if (dataSource.TotalItems == 0)
            return "";
        else
        {
            // The title starts with the formatted list price and a dash, then the subtype, type,
            // beds, full and half baths, city and state or province, all taken from the first row.
            string title = string.Format("{0} - ", Utils.FormatListingPrice(Utils.GetValue(dataSource[0], "ListingPricingListPrice"))) + ralmeVio.Web.syriVoResourceManager.GetPropertyTypeString(Utils.GetValue(dataSource[0], "PropertySubTypeName").ToString()) + " "
                + ralmeVio.Web.syriVoResourceManager.GetListingString(Utils.GetValue(dataSource[0], "PropertyTypeName").ToString()) + " "
                + Utils.GetValue(dataSource[0], "Listing.Property.TotalBeds", ralmeVio.Web.syriVoResourceManager.GetString("Listing", "With") + " {0} " + ralmeVio.Web.syriVoResourceManager.GetString("Listing", "Bedrooms"), true, new object[] { 0, null }).ToString()
                + Utils.GetValue(dataSource[0], "FullBaths", ", {0} " + ralmeVio.Web.syriVoResourceManager.GetString("RoomType", "FullBath"), true, new object[] { 0, null })
                + Utils.GetValue(dataSource[0], "HalfBaths", ", {0} " + ralmeVio.Web.syriVoResourceManager.GetString("RoomType", "HalfBath"), true, new object[] { 0, null })
                + Utils.GetValue(dataSource[0], "Listing.Property.Address.City", ", {0}", true, new object[] { "" }).ToString() + Utils.GetValue(dataSource[0], "Listing.Property.Address.StateOrProvince", ", {0}", true, new object[] { "" }).ToString();
            return string.Format("{0}", title);
        }
    }

    public static string FacebookMetaTagDescription(CustomDataSource dataSource)
    {
        if (dataSource.TotalItems == 0)
            return "";
        else
        {
            string meta_content = Utils.GetValue(dataSource[0], "Description").ToString();
            return meta_content;
        }
    }

    public static string FacebookMetaTagPicture(ralmeVio.DataCore.CustomDataSource dataSource)
    {
        if (dataSource.TotalItems == 0)
            return "";
        else
        {
            // The default media value is read from the first row.
            string picture_url = Utils.GetValue(dataSource[0], "DefaultListingMedia", "{0}", true, new object[] { "" }).ToString();
            // Both null and empty map to an empty string, so callers can test for "" only.
            if (string.IsNullOrEmpty(picture_url))
                return "";
            else
                return picture_url;
        }
    }

}
