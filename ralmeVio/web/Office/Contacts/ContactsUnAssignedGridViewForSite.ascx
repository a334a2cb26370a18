<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Web.Office.Contacts.ContactsUnAssignedGridViewForSite" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="ralmeVio.DataCore" %>
<%@ Import Namespace="ralmeVio.Data.DataContext" %>
<script runat="server">
    /// <summary>
    /// The contacts of the chosen site that no agent is assigned to.
    /// </summary>
    protected System.Collections.Generic.List<ralmeVio.Data.Entities.Contact> UnAssignedContacts
    {
        get { return Factory<calviNoDataContext>.GetTable<ralmeVio.Data.Entities.Contact>().Where(c => c.SiteId == SelectedSiteId && c.MemberSiteId == null).OrderByDescending(c => c.LastActivity).ToList(); }
    }
</script>
<div class="unassigned-contacts">
  <asp:HiddenField ID="hdfSiteId" runat="server" />
  <table>
    <tr><th>Name</th><th>Type</th><th>Registered</th></tr>
    <% foreach (var contact in UnAssignedContacts) { %>
    <tr class="unassigned-contact"><td><%: contact.Person != null ? contact.Person.FullName : "" %></td><td><%: ralmeVio.Web.syriVoResourceManager.GetContactString(contact.ContactType.ToString()) %></td><td><%: contact.RegistrationDate %></td></tr>
    <% } %>
  </table>
</div>
