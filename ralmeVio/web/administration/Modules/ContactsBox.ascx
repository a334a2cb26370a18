<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.ContactsBoxModule" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="ralmeVio.DataCore" %>
<%@ Import Namespace="ralmeVio.Data.DataContext" %>
<script runat="server">
    /// <summary>
    /// The contacts of the site that the signed-in user may see (ContactsCriteria).
    /// </summary>
    protected int ContactsCount
    {
        get { return Factory<calviNoDataContext>.GetTable<ralmeVio.Data.Entities.Contact>().Where(c => c.SiteId == SiteId).Filter(ContactsCriteria).Count(); }
    }
</script>
<div class="box contacts-box">
    <% if (ShowTitle == true) { %><h2><%= ModuleTitle %></h2><% } %>
    <div>Contacts: <span class="contacts"><%= ContactsCount %></span></div>
</div>
