<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.ContactsListBase" %>
<%@ Register Assembly="ralmeVio" Namespace="ralmeVio.DataCore" TagPrefix="rv" %>
<div class="contacts-list">
  <div>
    <asp:TextBox ID="txtSearchFor" runat="server" />
    <asp:DropDownList ID="ddlSearchBy" runat="server" />
    <asp:LinkButton ID="lnkSearch" runat="server" Text="Search" OnClick="lnkSearch_Click" />
    <asp:LinkButton ID="lnkClearSearch" runat="server" Text="Clear" OnClick="lnkClearSearch_Click" />
    <asp:LinkButton ID="lnkExport" runat="server" Text="Export" OnClick="lnkExport_Click" />
  </div>
  <div>
    Activity <asp:DropDownList ID="ddlActivityTypes" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlActivityTypes_SelectedIndexChanged" />
    Agent <asp:DropDownList ID="ddlAgents" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlAgents_SelectedIndexChanged" />
  </div>
  <div>
    Selected: <asp:Label ID="litTotalContactsSelected" runat="server" />
    <asp:CheckBox ID="chkCheckAllOnPage" runat="server" AutoPostBack="true" OnCheckedChanged="chkCheckAllOnPage_CheckedChanged" />
    <asp:DropDownList ID="ddlBulkAction" runat="server" />
    <asp:Button ID="btnContactsBulkAction" runat="server" Text="Go" OnCommand="btnContactsBulkAction_Click" />
  </div>
  <rv:MultiTemplateRepeater ID="rptData" runat="server" AllowPaging="true" PageSize="20" OnItemDataBound="rptData_ItemDataBound" OnPageIndexChanged="rptData_OnPageIndexChanged">
    <HeaderTemplate><table class="contacts"><tr><th></th><th>Name</th><th>Type</th><th>Last activity</th><th></th></tr></HeaderTemplate>
    <ItemTemplate>
      <tr>
        <td><asp:CheckBox ID="chkSelectContact" runat="server" AutoPostBack="true" ContactId='<%# Eval("Id") %>' OnCheckedChanged="chkSelectContact_CheckedChanged" /></td>
        <td class="name"><%# Eval("Person.FullName") %></td>
        <td><%# ralmeVio.Web.syriVoResourceManager.GetContactString(Eval("ContactType").ToString()) %></td>
        <td><%# Eval("LastActivity") %></td>
        <td>
          <asp:DropDownList ID="ddlAction" runat="server">
            <asp:ListItem Value="Activities">Activities</asp:ListItem>
            <asp:ListItem Value="DeleteContact">Delete</asp:ListItem>
          </asp:DropDownList>
          <asp:Button ID="btnAction" runat="server" Text="Go" CommandArgument='<%# Eval("Id") %>' OnCommand="btnAction_Click" />
        </td>
      </tr>
    </ItemTemplate>
    <FooterTemplate></table></FooterTemplate>
  </rv:MultiTemplateRepeater>
</div>
