<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Web.syriVoPropertyWebsiteModuleBase" %>
<%@ Register Assembly="ralmeVio" Namespace="ralmeVio.DataCore" TagPrefix="rv" %>
<div class="property-website">
  <h1 class="listing"><%= ListingName %></h1>
  <p class="address"><%= ralmeVio.Data.Utils.GetValue(CurrentListing, "Listing.Property.Address.City") %>, <%= PropertyZip %></p>
  <p class="price"><%= ItemBase.ListingPrice(CurrentListing) %></p>
  <p class="pictures"><%= ListingPicturesCount %> pictures</p>
  <div class="description"><%= PropertyDescription %></div>
  <h2>Listed by</h2>
  <rv:MultiTemplateRepeater ID="rptListedBy" runat="server">
    <ItemTemplate>
      <div class="poc office">
        <asp:Repeater ID="rptEmails" runat="server" DataSource='<%# Eval("Emails") %>'>
          <ItemTemplate><a class="email" href='mailto:<%# Eval("EmailAddress") %>'><%# Eval("EmailAddress") %></a></ItemTemplate>
        </asp:Repeater>
      </div>
    </ItemTemplate>
  </rv:MultiTemplateRepeater>
</div>
