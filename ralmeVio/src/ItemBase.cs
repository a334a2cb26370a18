/*
 * Supplies list-item controls with site-setting lookups, point-of-contact selection and listing
 * display text. Site settings are read again on each property access, keyed by the current site
 * id. CreatePocList filters the site's contacts by the listing's ContactablePersons and by each
 * contact's expression, then orders them. The Emails, Email and MemberId helpers read addresses
 * and agent ids from that list. GetPocList caches the list per instance, while GetDetailsUrl,
 * GetDetailsPage and Title build links and headings from listing fields and the request's AgentId
 * query value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using ralmeVio.Data;
using System.Configuration;
using ralmeVio.Data.Entities;
using ralmeVio.Web;
using ralmeVio.DataCore;
using ralmeVio.Components;
using ralmeVio.CMS;


public class ItemBase : ModalPopupTriggerControl
{
    /// <summary>
    /// Fetched from MemberSite on every access for the current site id; the result is not kept
    /// here, and GetPocList stores its own copy.
    /// </summary>
    private List<ListingPoc> WebsitePOCs
    {
        get
        {
            return MemberSite.SitePOCs(ralmeVio.Web.RewriteUrlHelper.SiteID);
        }
    }
    protected string RealPingId
    {
        get
        {

            // An empty setting value is turned into null, so callers only need a null check.
            var pingId = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("RealPingId");
            if (!string.IsNullOrEmpty(pingId)) return pingId;
            else return null;
        }
    }

    public string HasMyAccount
    {
        get
        {
            // Only a value equal to "Off", ignoring case, turns the feature off; a missing, empty
            // or other value yields "On".
            string myAccount = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("HasMyAccount");
            if (!string.IsNullOrEmpty(myAccount))
            {
                if (myAccount.Equals("Off", StringComparison.InvariantCultureIgnoreCase)) return "Off";
            }
            return "On";
        }
    }
    
    public string ResultsPhotoWidth
    {
        get
        {
            // Returned as stored, with no parsing or default, so it may be null or empty.
            string photoWidth = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("ResultsPhotoWidth");
            return photoWidth;
        }
    }

    public bool HideMapByCriteria(object dataItem)
    {
        bool displayMap = true;
        // Without this setting the map is always displayed; with it, the listing's Id is parsed
        // with int.Parse, which throws if the Id is not numeric, and Listing.DisplayMap decides.
        string hideMapCriteria = ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID).Key("HideMapByCriteria");
        if (!string.IsNullOrEmpty(hideMapCriteria))
        {
            displayMap = Listing.DisplayMap((int.Parse(Utils.GetValue(dataItem, "Id").ToString())), hideMapCriteria);
        }

        return displayMap;
    }

    public static List<ListingPoc> CreatePocList(object dataItem, List<ListingPoc> allPOC)
    {
        // This flag is set by non-exclusive contacts, not exclusive ones. An exclusive contact is
        // taken only if no non-exclusive contact came before it in weight order, and taking it
        // ends the loop.
        bool exclusivePocFound = false;
        var sortedPocList = new List<ListingPoc>();
        if (dataItem != null)
        {
            var dataItemType = dataItem.GetType();
            // Agents with AgentId 0 pass regardless of the listing's contactable persons. The
            // other agents pass when their id appears as a whole number inside ContactablePersons.
            var filteredPocList = allPOC.Where(x => ContainsWholeId((string)Utils.GetValue(dataItem, "ContactablePersons"), x.AgentId.ToString()) || x.AgentId == 0);
            

            // Contacts are ordered by ascending Weight before the exclusive check. Example: A
            // (non-exclusive) then B (exclusive) gives [A], and B is skipped. B then A gives [B]
            // only, because the loop breaks.
            List<ListingPoc> allFilteredSortedPocList = filteredPocList.Where(x => x.Expression.Evaluate(dataItem , dataItemType, true)).OrderBy(x => x.Weight).ToList();
            foreach (ListingPoc poc in allFilteredSortedPocList)
            {
                if (!poc.IsExclusive)
                {
                    exclusivePocFound = true;
                    if (!sortedPocList.Contains(poc))
                        sortedPocList.Add(poc);
                }
                else
                {
                    if (!exclusivePocFound)
                    {
                        if (!sortedPocList.Contains(poc))
                            sortedPocList.Add(poc);
                        break;
                    }
                }
            }
            // The kept contacts are sorted again by a weight computed for this listing, so the
            // final order can differ from the Weight order used for selection.
            sortedPocList = sortedPocList.OrderBy(pl => pl.PocWeight(dataItem)).ToList();
        }
        return sortedPocList;
    }

    private static bool ContainsWholeId(string text, string id)
    {
        // Example: text "12,130" and id "13" matches at index 3, but the next char '0' is a digit,
        // so it is rejected; the search moves on and finds nothing, giving false. Id "130" matches
        // at index 3 and ends the string, giving true.
        int i = text.IndexOf(id, StringComparison.Ordinal);
        while (i >= 0)
        {
            int end = i + id.Length;
            if ((i == 0 || !char.IsDigit(text[i - 1])) && (end == text.Length || !char.IsDigit(text[end])))
                return true;
            i = text.IndexOf(id, i + 1, StringComparison.Ordinal);
        }
        return false;
    }

    /// <summary>
    /// One cache shared by both GetPocList overloads. An empty list counts as not built, so an
    /// empty result is computed again on the next call.
    /// </summary>
    private List<ListingPoc> PocList = new List<ListingPoc>();
    /// <summary>
    /// After the first non-empty result, later calls return the cached list whatever dataItem is
    /// passed.
    /// </summary>
    public List<ListingPoc> GetPocList(object dataItem)
    {
        if (PocList.Count == 0)
        {
            PocList = CreatePocList(dataItem, WebsitePOCs);
        }
        return PocList;
    }
	public ItemBase()
    {}

    /// <summary>
    /// An address is added once for each expression it matches, so it can appear more than once.
    /// The separator goes only between entries. On an exception, the addresses gathered so far are
    /// returned.
    /// </summary>
    public static string Emails(List<ListingPoc> pocList, string separator, params string[] expressions)
    {
        string pocEmails = string.Empty;
        try
        {
            foreach (ListingPoc lPoc in pocList)
            {
                if (lPoc != null)
                {
                    foreach (PocEmail pemail in lPoc.Emails)
                    {
                        foreach (var epress in expressions)
                        {
                            if (epress.Evaluate(pemail, typeof(PocEmail)))
                            {
                                if (!string.IsNullOrEmpty(pocEmails))
                                    pocEmails += separator;
                                pocEmails += pemail.EmailAddress;
                            }
                        }
                    }
                }     
            }
        }
        catch (Exception ex)
        {
            ObjectDumper.Warn(ex);        
        }
        return pocEmails;
    }
    /// <summary>
    /// Null or empty filters give an empty string. Addresses are grouped in filter order, and
    /// Distinct keeps the first copy of each, so an address matching two filters appears once.
    /// </summary>
    public static string Emails(List<ListingPoc> pocList,string separator, List<Func<PocEmail, bool>> filters = null)
    {

        var pocEmails = string.Empty;
        var selectedEmails = new List<string>();
        var emails = pocList.SelectMany(
                lp => lp.Emails,
                (lp, pe) => pe);
       
        (filters ?? new List<Func<PocEmail, bool>>()).ForEach(filter => selectedEmails
            .AddRange(
                emails.Where(filter).Select(e => e.EmailAddress)
            .ToArray())
        );

        pocEmails = string.Join(separator, selectedEmails.Distinct());
        
        return pocEmails;
    }

    public static  string Email(ListingPoc lPoc,string expression)
    {
        string pocPrimaryEmail = string.Empty;
        try
        {
            // Addresses are tried in ascending EmailType order, and the first one matching the
            // expression wins; an empty string means none matched or an error was logged.
            foreach (PocEmail email in lPoc.Emails.OrderBy(e => e.EmailType))
            {
                if(expression.Evaluate(email, typeof(PocEmail)))
                {
                    pocPrimaryEmail = email.EmailAddress;
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            ObjectDumper.Warn(ex);
        }
        return pocPrimaryEmail;
    }

    public static string MemberId(List<ListingPoc> pocList)
    {
        string pocMemberId = string.Empty;
        try
        {
            foreach (ListingPoc lPoc in pocList)
            {
                // Agent id 0 marks a contact with no agent and is skipped. On a list from
                // CreatePocList, this gives the first agent in PocWeight order.
                if (lPoc != null && !lPoc.AgentId.Equals(0))
                {
                    pocMemberId = lPoc.AgentId.ToString();
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            ObjectDumper.Info(pocList);
            ObjectDumper.Warn(ex);
        }
        return pocMemberId;
    }    
       public static string ListingPrice(object dataItem)
    {
        // Call-for-price is checked on both the item and its Listing by comparing the text "True".
        // Otherwise a price range is shown as "low - high", each end formatted on its own, and
        // failing that the single list price is used.
        string price = ((Utils.GetValue(dataItem, "CallForPrice")).ToString() == "True" ||
                       (Utils.GetValue(dataItem, "Listing.CallForPrice")).ToString() == "True" ? syriVoResourceManager.GetListingString("Call For Price") :
                        (Utils.GetValue(dataItem, "ListingPricingHasPriceRange")).ToString() == "True" ? string.Format("{0} - {1}", Utils.FormatListingPrice(Utils.GetValue(dataItem, "ListingPricingPriceLow")), Utils.FormatListingPrice(Utils.GetValue(dataItem, "ListingPricingPriceHigh"))) :
                        Utils.FormatListingPrice(Utils.GetValue(dataItem, "ListingPricingListPrice")));
        return price;
    }

    public static string ListingPrice(ralmeVio.Data.Entities.IPriceModel dataItem)
    {
        // Typed counterpart of the overload above; ListingPricingHasPriceRange is compared with
        // true, so it shows the range only when it is exactly true.
        string price = ((dataItem.CallForPrice || 
                       (dataItem.Listing.CallForPrice)  ? syriVoResourceManager.GetListingString("Call For Price") :
                        (dataItem.ListingPricingHasPriceRange==true)  ? string.Format("{0} - {1}", Utils.FormatListingPrice(dataItem.ListingPricingPriceLow), Utils.FormatListingPrice(dataItem.ListingPricingPriceHigh)) :
                        Utils.FormatListingPrice(dataItem.ListingPricingListPrice)));
        return price;
    }


    /// <summary>
    /// Same selection and ordering as the object overload, reading ContactablePersons directly from
    /// the interface instead of by property name.
    /// </summary>
    public static List<ListingPoc> CreatePocList(ralmeVio.Data.Entities.IContactablePersons dataItem, List<ListingPoc> allPoc)
    {
        bool exclusivePocFound = false;
        var sortedPocList = new List<ListingPoc>();
        if (dataItem != null)
        {
            var dataItemType = dataItem.GetType();
            var filteredPocList = allPoc.Where(x => ContainsWholeId(dataItem.ContactablePersons, x.AgentId.ToString()) || x.AgentId == 0);
            List<ListingPoc> allFilteredSortedPocList = filteredPocList.Where(x => x.Expression.Evaluate(dataItem, dataItemType, true)).OrderBy(x => x.Weight).ToList();
            foreach (ListingPoc poc in allFilteredSortedPocList)
            {
                if (!poc.IsExclusive)
                {
                    exclusivePocFound = true;
                    if (!sortedPocList.Contains(poc))
                        sortedPocList.Add(poc);
                }
                else
                {
                    if (!exclusivePocFound)
                    {
                        if (!sortedPocList.Contains(poc))
                            sortedPocList.Add(poc);
                        break;
                    }
                }
            }
            sortedPocList = sortedPocList.OrderBy(pl => pl.PocWeight(dataItem)).ToList();
        }
        return sortedPocList;
    }

    public List<ListingPoc> GetPocList(ralmeVio.Data.Entities.IContactablePersons dataItem)
    {
        if (PocList.Count == 0)
        {
            PocList = CreatePocList(dataItem, WebsitePOCs);
        }
        return PocList;
    }

    protected string GetDetailsUrl(int listingId, string listingName, ListingStatus status, string address)
    {
        var detailUrl = string.Empty;
        string appPath = RewriterUrlUtil.GetFullBasePath();
        try
        {
            // String.Replace throws on a null or empty old value; the empty catch then keeps the
            // full base path.
            appPath = appPath.Replace(RewriterUrlUtil.GetApplicationPath(),"");
        }
        catch { }


        // When redirection is on, the property website's URL for this listing is used if it has
        // one; otherwise the site's own details page is built below.
        if (ralmeVio.CMS.Data.Entities.Setting.RedirectDetailsLinkToPropertyWebsite(RewriteUrlHelper.SiteID))
            detailUrl = ralmeVio.CMS.Data.Entities.PropertyWebsite.CurrentPropertyWebsitesCached(RewriteUrlHelper.SiteID).GetURL(listingId);

        if (string.IsNullOrEmpty(detailUrl))
        {
            // With an AgentId on a non-active listing, ListingName is added as a query string
            // after SEO conversion. Otherwise it is joined with '&' into the page string before
            // ToSeoUrl.
            if (!string.IsNullOrEmpty(Request.QueryString["AgentId"]) && status != ListingStatus.Active)
                detailUrl = RewriterUrlUtil.ToSeoUrl(appPath + "/" + GetDetailsPage(status)) + "?ListingName=" + listingName;
            else
                detailUrl = RewriterUrlUtil.ToSeoUrl(appPath + "/" + GetDetailsPage(status) + "&ListingName=" + listingName);
        }
        // Example: "12 Main St, #4" loses '#', then commas, '+' and spaces become '-', giving
        // "12-Main-St--4", and the "--" passes reduce it to "12-Main-St-4". This prefix and suffix
        // also apply to a property-website URL.
        if (string.IsNullOrEmpty(Request.QueryString["AgentId"]) || status == ListingStatus.Active)
            detailUrl = appPath + detailUrl + "/" + address.Replace("#", "").Replace(",", "-").Replace(",", "-").Replace("+", "-").Replace(" ", "-").Replace("--", "-").Replace("--", "-");

        return detailUrl;
    }

    private string GetDetailsPage(ListingStatus status)
    {
        string url = string.Empty;
        switch (status)
        {
            case ListingStatus.Sold:
                // Sold and under-contract listings viewed with an AgentId use the agent property
                // page and carry the URL-encoded AgentId; the default case ignores AgentId.
                if (!string.IsNullOrEmpty(Request.QueryString["AgentId"]))
                    url = RewriteUrlHelper.GetPageByAlias("agent/property", false) + "&AgentId=" + HttpUtility.UrlEncode(Request.QueryString["AgentId"]);
                else
                    url = RewriteUrlHelper.SoldDetailsPage();
            break;
            case ListingStatus.UnderContract:
                if (!string.IsNullOrEmpty(Request.QueryString["AgentId"]))
                    url = RewriteUrlHelper.GetPageByAlias("agent/property", false) + "&AgentId=" + HttpUtility.UrlEncode(Request.QueryString["AgentId"]);
                else
                    url = RewriteUrlHelper.UnderContractDetailsPage();
                break;
            default:
                url = RewriteUrlHelper.DetailsPage();
            break;
        }
        // An empty page falls back to the standard details page. A page whose id is 0 is swapped
        // for the agent property page, without the AgentId.
        if (string.IsNullOrEmpty(url))
            url = RewriteUrlHelper.DetailsPage();
        else if (!(url.IndexOf(RewriteUrlHelper.PAGE_ID + "=0") == -1))
            url = RewriteUrlHelper.GetPageByAlias("agent/property", false);


        return url;

    }    

    protected string Title(object dataItem)
    {

        string htmlTitle = string.Format("{0}", Utils.GetValue(dataItem, "Title"));
        // The built title is used only when the item has no Title. Each part after the price gets
        // its own format from Utils.GetValue, and "{0:#}" shows the area rounded to a whole
        // number.
        if (string.IsNullOrEmpty(htmlTitle))
        {
            htmlTitle += ListingPrice(dataItem) + " - ";

            htmlTitle += string.Format("{0}", Utils.GetValue(dataItem, "PropertySubTypeName", "{0} ", "", true, syriVoResourceManager.GetPropertyTypeString, "", null));

            htmlTitle += string.Format("{0}", Utils.GetValue(dataItem, "PropertyTypeName", "{0} ", "", true, syriVoResourceManager.GetPropertyTypeString, "", null));

            htmlTitle += string.Format("{0}", Utils.GetValue(dataItem, "Listing.Property.TotalBeds", "{0} " + syriVoResourceManager.GetString("Listing", "Beds"), true, 0, null));

            htmlTitle += string.Format("{0}", Utils.GetValue(dataItem, "FullBaths", ", {0} " + syriVoResourceManager.GetString("RoomType", "FullBath"), true, 0, null));

            htmlTitle += string.Format("{0}", Utils.GetValue(dataItem, "HalfBaths", ", {0} " + syriVoResourceManager.GetString("RoomType", "HalfBath"), true, 0, null));

            htmlTitle += string.Format("{0}", Utils.GetValue(dataItem, "Listing.Property.AreaTotal.Value", ", {0:#} " + syriVoResourceManager.GetString("Listing", "SqFt"), true, 0, null));

            htmlTitle += string.Format("{0}", Utils.GetValue(dataItem, "ListingPropertyAddress", ", {0} ", true, 0, null));

        }
        return htmlTitle;

    }
    
}
