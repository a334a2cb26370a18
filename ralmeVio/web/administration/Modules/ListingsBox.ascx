<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.ListingsBoxModule" %>
<%@ Import Namespace="System.Linq" %>
<div class="box listings-box">
    <% if (ShowTitle == true) { %><h2><%= ModuleTitle %></h2><% } %>
    <div>All listings: <span class="all-listings"><%= AllListings.Count() %></span></div>
    <div>MLS listings: <span class="mls-listings"><%= MLSListings.Count() %></span></div>
    <div>Website listings: <span class="website-listings"><%= WebsiteListings.Count() %></span></div>
    <div>Open houses: <span class="open-houses"><%= OpenHouseListings.Count() %></span></div>
</div>
