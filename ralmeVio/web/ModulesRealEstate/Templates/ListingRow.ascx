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

    string DetailsUrl
    {
        get
        {
            return GetDetailsUrl((int)Utils.GetValue(Row, "Id"), (string)Utils.GetValue(Row, "ListingName"),
                (ListingStatus)Utils.GetValue(Row, "Status"), Utils.GetValue(Row, "ListingPropertyAddress").ToString());
        }
    }
</script>
<div class="listing-row">
    <a href="<%# DetailsUrl %>">
        <img class="listing-photo" alt="" src="<%# Utils.GetValue(Row, "DefaultListingMedia", "{0}?Width=240&amp;height=180", true, "") %>" />
    </a>
    <div class="listing-price"><%# ListingPrice(Row) %></div>
    <div class="listing-title"><a href="<%# DetailsUrl %>"><%# Title(Row) %></a></div>
    <div class="listing-town"><%# Utils.GetValue(Row, "ListingPropertyAddressCity") %> - MLS# <%# Utils.GetValue(Row, "ListingName") %></div>
</div>
