<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Web.Administration.AdministrationPrintFlyer" %>
<%@ Register Assembly="ralmeVio" Namespace="ralmeVio.DataCore" TagPrefix="rv" %>
<div class="print-flyers">
  <rv:MultiTemplateRepeater ID="rptData" runat="server" AllowPaging="true" OnPageIndexChanged="rptData_OnPageIndexChanged">
    <ItemTemplate>
      <div class="flyer">
        <h2><%# Eval("Listing.Property.Address.GetStreet") %>, <%# Eval("Listing.Property.Address.City") %></h2>
        <div><%# ralmeVio.Data.Utils.FormatListingPrice(Eval("Listing.ListingPricingListPrice")) %> - ML# <%# Eval("Listing.ListingName") %></div>
      </div>
    </ItemTemplate>
  </rv:MultiTemplateRepeater>
  <table id="divNoResults" runat="server" visible="false"><tr><td>No listings found</td></tr></table>
</div>
