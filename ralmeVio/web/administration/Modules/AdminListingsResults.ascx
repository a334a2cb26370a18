<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AdminSearchResultsPage" %>
<%@ Register Assembly="ralmeVio" Namespace="ralmeVio.DataCore" TagPrefix="rv" %>
<script runat="server">
    // Print to PDF, of a row and of the selected rows: the actions the base's handlers know, offered here.
    protected override void FillActions(DropDownList ddlActions, object dataItem)
    {
        base.FillActions(ddlActions, dataItem);
        if (string.IsNullOrEmpty(ActionsToShow) || ActionsToShow.IndexOf("PrintToPdf") != -1)
            ddlActions.Items.Add(new ListItem("Print to PDF", "PrintToPdf"));
    }

    protected override void FillBulkActions(DropDownList ddlBulkAction)
    {
        base.FillBulkActions(ddlBulkAction);
        ddlBulkAction.Items.Insert(3, new ListItem("Print selected listings to PDF", "BulkPDF"));
    }
</script>
<div class="admin-listings-results">
  <div>
    <asp:LinkButton ID="lnkExportListings" runat="server" Text="Export to Excel" OnClick="lnkExportListings_Click" />
    <asp:LinkButton ID="lnkExportListingsPDF" runat="server" Text="Export to PDF" OnClick="lnkExportListingsPDF_Click" />
    Selected: <asp:Label ID="litTotalListingsSelected" runat="server" />
    <asp:HiddenField ID="hidBulkSelectedTotal" runat="server" />
    <asp:HiddenField ID="hidBulkIdsToDelete" runat="server" />
    <asp:DropDownList ID="ddlBulkAction" runat="server" />
    <asp:Button ID="btnMembersBulkAction" runat="server" Text="Go" OnClick="btnListingsBulkAction_Click" />
  </div>
  
  <rv:MultiTemplateRepeater ID="rptData" runat="server" AllowPaging="true" OnItemDataBound="rptData_ItemDataBound" OnPageIndexChanged="rptData_OnPageIndexChanged">
    <HeaderTemplate><table class="listings"><tr><th></th><th>ML#</th><th>Town</th><th>Address</th><th>Price</th><th>Status</th><th></th></tr></HeaderTemplate>
    <ItemTemplate>
      <tr>
        <td><asp:CheckBox ID="cbListing" runat="server" AutoPostBack="true" OnCheckedChanged="cbListing_CheckedChanged" /></td>
        <td><%# Eval("Listing.ListingName") %></td>
        <td><%# Eval("Listing.Property.Address.City") %></td>
        <td><%# Eval("Listing.Property.Address.GetStreet") %></td>
        <td><%# ralmeVio.Data.Utils.FormatListingPrice(Eval("Listing.ListingPricingListPrice")) %></td>
        <td><%# ralmeVio.Web.syriVoResourceManager.GetListingStatusString(Eval("Listing.Status").ToString()) %></td>
        <td>
          <a href='EditListing.aspx?SiteId=<%# Eval("Listing.SiteId") %>&amp;ListingId=<%# Eval("Listing.Id") %>'>Edit</a>
          <asp:DropDownList ID="ddlActions" runat="server" />
          <asp:Button ID="btnAction" runat="server" Text="Go" CommandArgument='<%# Eval("Listing.Id") %>' OnCommand="btnAction_Click" />
        </td>
      </tr>
    </ItemTemplate>
    <FooterTemplate></table></FooterTemplate>
  </rv:MultiTemplateRepeater>
  
</div>
