<%@ Control Language="C#" Inherits="ItemBase" %>
<%@ Import Namespace="ralmeVio.Data" %>
<script runat="server">
    // The list loads this control through a page of its own; on Mono it keeps that page, so it takes the
    // page it is shown on.
    protected override void OnInit(EventArgs e)
    {
        Page = Parent.Page;
        base.OnInit(e);
    }

    object Row { get { return ((RepeaterItem)Parent).DataItem; } }
</script>
<div class="listing-details">
    <h1><%# Title(Row) %></h1>
    <div class="listing-price"><%# ListingPrice(Row) %></div>
    <div class="listing-address"><%# Utils.GetValue(Row, "ListingFullAddress") %></div>
    <div class="listing-status"><%# Utils.GetValue(Row, "Status") %> - MLS# <%# Utils.GetValue(Row, "ListingName") %></div>
    <div class="listing-photos">
        <asp:Repeater ID="rptPhotos" runat="server" DataSource='<%# Utils.GetValue(Row, "Listing.Pictures") %>'>
            <ItemTemplate><img alt="<%# Eval("MediaDescription") %>" src="<%# Utils.MediaImageUrl((int)Eval("Id")) %>?Width=480&amp;height=360" /></ItemTemplate>
        </asp:Repeater>
    </div>
    <p class="listing-description"><%# Utils.GetValue(Row, "Description") %></p>
</div>
