<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AgentsListBase" %>
<%@ Register Assembly="ralmeVio" Namespace="ralmeVio.DataCore" TagPrefix="rv" %>
<div class="agents-list">
  <table>
    <tr>
      <td>
        <asp:TextBox ID="txtSearchFor" runat="server" />
        <asp:LinkButton ID="lnkSearch" runat="server" Text="Search" OnClick="lnkSearch_Click" />
        <asp:LinkButton ID="lnkClearSearch" runat="server" Text="Clear" OnClick="lnkClearSearch_Click" />
      </td>
    </tr>
    <tr id="trOfficeFilter" runat="server">
      <td><asp:DropDownList ID="ddlOffices" runat="server" AutoPostBack="true" OnSelectedIndexChanged="lnkSearch_Click" /></td>
    </tr>
    <tr>
      <td>
        <asp:DropDownList ID="ddlSortby" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSortby_SelectedIndexChanged">
          <asp:ListItem Value="">Sort by</asp:ListItem>
          <asp:ListItem Value="Member.Person.FirstName_ASC">First name</asp:ListItem>
          <asp:ListItem Value="Member.Person.LastName_ASC">Last name</asp:ListItem>
          <asp:ListItem Value="MemberSite.Weight_ASC">Weight</asp:ListItem>
        </asp:DropDownList>
      </td>
    </tr>
    <tr>
      <td>
        Selected: <asp:Label ID="litTotalMembersSelected" runat="server" />
        <asp:CheckBox ID="chkCheckAllOnPage" runat="server" AutoPostBack="true" OnCheckedChanged="chkCheckAllOnPage_CheckedChanged" />
        <asp:DropDownList ID="ddlBulkAction" runat="server" />
        <asp:Button ID="btnMembersBulkAction" runat="server" Text="Go" OnCommand="btnMembersBulkAction_Click" />
      </td>
    </tr>
  </table>
  <rv:MultiTemplateRepeater ID="rptData" runat="server" OnItemDataBound="rptData_ItemDataBound" OnPageIndexChanged="rptData_OnPageIndexChanged">
    <ItemTemplate>
      <div class="agent">
        <asp:CheckBox ID="chkSelectAgent" runat="server" AutoPostBack="true" MemberId='<%# Eval("MemberId") %>' OnCheckedChanged="chkSelectAgent_CheckedChanged" />
        <asp:HiddenField ID="hidId" runat="server" Value='<%# Eval("MemberId") %>' />
        <span class="name"><%# Eval("Name") %></span>
        <span class="office"><%# Eval("Member.Office.OfficeName") %></span>
        <span class="email"><%# Eval("OfficeEmail") %></span>
        <span class="phone"><%# Eval("OfficePhone") %></span>
        <asp:DropDownList ID="ddlAction" runat="server" />
        <asp:Button ID="btnAction" runat="server" Text="Go" CommandArgument='<%# Eval("MemberId") %>' OnCommand="btnAction_Click" />
      </div>
    </ItemTemplate>
  </rv:MultiTemplateRepeater>
</div>
