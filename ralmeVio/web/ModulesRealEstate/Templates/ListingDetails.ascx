<%@ Control Language="C#" Inherits="ItemBase" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="ralmeVio.Data" %>
<%@ Import Namespace="ralmeVio.Web" %>
<%@ Register TagPrefix="lst" Namespace="ralmeVio.Web" Assembly="ralmeVio" %>
<script runat="server">
    // The list loads this control through a page of its own; on Mono it keeps that page, so it takes the
    // page it is shown on.
    protected override void OnInit(EventArgs e)
    {
        Page = Parent.Page;
        base.OnInit(e);
    }

    object Row { get { return ((RepeaterItem)Parent).DataItem; } }

    // The gallery: the listing's pictures, with the map pictures of its place the site's settings ask for.
    System.Collections.IList Gallery
    {
        get
        {
            return WebUtils.ListingMediasWithDefaultMap((string)Utils.GetValue(Row, "ListingMedias"), (string)Utils.GetValue(Row, "StreetViewUrl"),
                (string)Utils.GetValue(Row, "SatelliteUrl"), (string)Utils.GetValue(Row, "RoadMapUrl"), (string)Utils.GetValue(Row, "Latitude"), (string)Utils.GetValue(Row, "Longitude"));
        }
    }
</script>
<div class="listing-details">
    <h1><%# Title(Row) %></h1>
    <div class="listing-price"><%# ListingPrice(Row) %></div>
    <div class="listing-address"><%# Utils.GetValue(Row, "ListingFullAddress") %></div>
    <div class="listing-status"><%# ralmeVio.Web.syriVoResourceManager.GetListingStatusString(Utils.GetValue(Row, "Status").ToString()) %> - MLS# <%# Utils.GetValue(Row, "ListingName") %></div>
    <lst:ListingDetailsPictures ID="ListingDetailsPictures1" runat="server" />
    <div class="listing-photos">
        <asp:Repeater ID="rptPhotos" runat="server" DataSource='<%# Gallery %>'>
            <ItemTemplate><img alt="<%# Eval("MediaDescription") %>" src="<%# HttpUtility.HtmlAttributeEncode((string)Eval("MediaUrl")) %><%# (bool)Eval("IsGoogleMap") ? "" : "?Width=480&amp;height=360" %>" /></ItemTemplate>
        </asp:Repeater>
        <asp:PlaceHolder ID="phNoPhoto" runat="server" Visible='<%# Gallery.Count == 0 %>'>
            <img alt="" src="<%# HttpUtility.HtmlAttributeEncode(Utils.GetMediaImage(Row, "DefaultListingMediaImage")) %>" />
        </asp:PlaceHolder>
    </div>
    <div class="listing-tours">
        <asp:Repeater ID="rptVirtualTours" runat="server" DataSource='<%# WebUtils.DataSource((string)Utils.GetValue(Row, "VirtualTours")) %>'>
            <ItemTemplate><a href="<%# HttpUtility.HtmlAttributeEncode((string)Eval("TourUrl")) %>" target="_blank"><%# syriVoResourceManager.GetListingString("VirtualTour") %></a></ItemTemplate>
        </asp:Repeater>
    </div>
    <div class="listing-floorplans">
        <asp:Repeater ID="rptFloorPlans" runat="server" DataSource='<%# WebUtils.FloorPlansDataSource((string)Utils.GetValue(Row, "FloorPlans")) %>'>
            <ItemTemplate><img alt="<%# HttpUtility.HtmlAttributeEncode((string)Eval("FloorName")) %>" src="<%# HttpUtility.HtmlAttributeEncode((string)Eval("FloorPlan")) %>?Width=480&amp;height=360" /></ItemTemplate>
        </asp:Repeater>
    </div>
    <p class="listing-description"><%# Utils.GetValue(Row, "Description") %></p>
    <div class="listing-agents">
        <asp:Repeater ID="rptAgents" runat="server" DataSource='<%# GetPocList(Row).Where(p => p.FullName != null) %>'>
            <ItemTemplate><div class="listing-agent"><%# HttpUtility.HtmlEncode((string)Eval("FullName")) %></div></ItemTemplate>
        </asp:Repeater>
        <div class="listing-emails"><%# HttpUtility.HtmlEncode(Emails(GetPocList(Row), ", ", "")) %></div>
    </div>
</div>
