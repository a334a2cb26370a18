<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AdministrationEmailToolsModule" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="ralmeVio.Data" %>
<%@ Import Namespace="ralmeVio.Data.Entities" %>
<%@ Import Namespace="ralmeVio.Web" %>
<script runat="server">
    // The listings of ?ListingId= (a listing's id, or the comma list of the bulk action), or the one of
    // ?AdvertiseListing= (an ML#, the Get Social action).
    List<Listing> listings;
    List<Listing> Listings
    {
        get
        {
            if (listings == null)
            {
                string advertise = Request.QueryString["AdvertiseListing"];
                if (!string.IsNullOrEmpty(advertise))
                    listings = new[] { Listing.GetByListingName(advertise, RewriteUrlHelper.DefaultMLSID) }.Where(l => l != null).ToList();
                else
                    listings = (Request.QueryString["ListingId"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(id => { int listingId; return int.TryParse(id, out listingId) ? Listing.GetByListingId(listingId) : null; })
                        .Where(l => l != null).ToList();
            }
            return listings;
        }
    }

    // The listing's main picture (or the no-photo picture), as an address a mail can show.
    protected string Picture(Listing listing)
    {
        var main = listing.Pictures.FirstOrDefault();
        string picture = ListingPicture(main == null ? null : Utils.MediaImageUrl(main.Id));
        return picture.StartsWith("http") ? picture : FullUrl + "/" + picture;
    }

    protected string DetailsUrl(Listing listing)
    {
        return string.Format("{0}/{1}&ListingName={2}", FullUrl, RewriteUrlHelper.DetailsPage(), listing.ListingName);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // The Get Social action sends the listing to the site's GetSocialEmailTo address.
            txtSendTo.Text = Request.QueryString["SendTo"]
                ?? (Request.QueryString["AdvertiseListing"] != null ? ralmeVio.CMS.SiteExtensions.Key(ralmeVio.CMS.Data.Entities.Setting.SiteSettings(RewriteUrlHelper.SiteID), "GetSocialEmailTo") : "");
            txtSubject.Text = Listings.Count == 1 ? "Listing " + Listings[0].ListingName : "Listings";
        }
        // Back to the search the listings came from: the result rows write its '&' as "amp;".
        string back = Request.QueryString["UrlSearch"] ?? Request.QueryString["ReturnUrl"];
        lnkBack.NavigateUrl = "~/administration/" + (string.IsNullOrEmpty(back) ? "WebsiteListings.aspx" : back.Replace("amp;", "&"));
        rptListings.DataSource = Listings;
        rptListings.DataBind();
    }

    protected void btnSend_Click(object sender, EventArgs e)
    {
        var body = new System.Text.StringBuilder(Server.HtmlEncode(txtMessage.Text).Replace("\n", "<br/>"));
        foreach (var listing in Listings)
            body.AppendFormat("<p><a href=\"{0}\"><img src=\"{1}?Width=240&amp;height=180\" alt=\"\" /></a><br/>ML# {2}: {3}, {4}</p>",
                DetailsUrl(listing), Picture(listing), listing.ListingName, Server.HtmlEncode(listing.FullAddress), Utils.FormatListingPrice(listing.ListingPricingListPrice));
        EmailUtilities.SendEmail(LoggedUser.Email, txtSendTo.Text, txtSubject.Text, body.ToString());
        litSent.Text = "Sent to " + Server.HtmlEncode(txtSendTo.Text) + ".";
    }
</script>
<div class="email-tools">
    <% if (ShowTitle == true) { %><h2><%= ModuleTitle %></h2><% } %>
    <asp:Repeater ID="rptListings" runat="server">
        <ItemTemplate>
            <div class="email-listing"><img src="<%# Picture((Listing)Container.DataItem) %>?Width=120&amp;height=90" alt="" />
                ML# <span class="listing-name"><%# Eval("ListingName") %></span> <%# Eval("FullAddress") %> <%# Utils.FormatListingPrice(Eval("ListingPricingListPrice")) %></div>
        </ItemTemplate>
    </asp:Repeater>
    <div>Send to <asp:TextBox ID="txtSendTo" runat="server" /></div>
    <div>Subject <asp:TextBox ID="txtSubject" runat="server" /></div>
    <div>Message <asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" /></div>
    <asp:Button ID="btnSend" runat="server" Text="Send" OnClick="btnSend_Click" />
    <p class="sent"><asp:Literal ID="litSent" runat="server" /></p>
    <asp:HyperLink ID="lnkBack" runat="server" Text="Back to the listings" />
</div>
