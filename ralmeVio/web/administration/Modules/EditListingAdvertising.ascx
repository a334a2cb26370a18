<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.EditListingAdvertising" %>
<div class="listing-advertising">
  <asp:Repeater ID="rptPortals" runat="server">
    <ItemTemplate>
      <div><asp:CheckBox ID="chkPortal" runat="server" Text='<%# Eval("Name") %>' AutoPostBack="true" OnCheckedChanged="chkPortal_CheckedChanged" /> <asp:HiddenField ID="PortalId" runat="server" Value='<%# Eval("Id") %>' /></div>
    </ItemTemplate>
  </asp:Repeater>
</div>
