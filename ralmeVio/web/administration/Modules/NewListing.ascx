<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AdministrationModule" %>
<%-- A new listing starts with its type: the listing editor of a new listing reads it as rblListingType. --%>
<div class="new-listing">
    <% if (ShowTitle == true) { %><h2><%= ModuleTitle %></h2><% } %>
    <% foreach (var type in ralmeVio.Data.Entities.PropertyType.List(null)) { %>
    <div><a class="new-listing-type" href="EditListing.aspx?SiteId=<%= ralmeVio.Web.RewriteUrlHelper.SiteID %>&amp;ListingId=0&amp;rblListingType=<%= type.Id %>"><%= ralmeVio.Web.syriVoResourceManager.GetPropertyTypeString(type.Name) %></a></div>
    <% } %>
</div>
