<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Web.AgentDirectory" %>
<%@ Register Assembly="ralmeVio" Namespace="ralmeVio.DataCore" TagPrefix="rv" %>
<div class="agent-directory">
  <table class="agent-directory-search">
    <tr>
      <td>
        <asp:DropDownList ID="ddlSearch" runat="server">
          <asp:ListItem Value="Name">Name</asp:ListItem>
          <asp:ListItem Value="Phone">Phone</asp:ListItem>
          <asp:ListItem Value="Email">Email</asp:ListItem>
          <asp:ListItem Value="NameStartsWith">Last name starts with</asp:ListItem>
        </asp:DropDownList>
        <asp:TextBox ID="txtSearchFor" runat="server" />
        <asp:LinkButton ID="lnkSearch" runat="server" Text="Search" OnClick="lnkSearch_Click" />
        <asp:LinkButton ID="lnkClearSearch" runat="server" Text="Clear" OnClick="lnkClearSearch_Click" />
      </td>
    </tr>
    <tr id="trOfficeFilter" runat="server">
      <td><asp:DropDownList ID="ddlOffices" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOffices_SelectedIndexChanged" /></td>
    </tr>
    <tr>
      <td>
        <asp:DropDownList ID="ddlSortby" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSortby_SelectedIndexChanged">
          <asp:ListItem Value="">Sort by</asp:ListItem>
          <asp:ListItem Value="FullName_ASC">Name (A-Z)</asp:ListItem>
          <asp:ListItem Value="FullName_DESC">Name (Z-A)</asp:ListItem>
          <asp:ListItem Value="Office_ASC">Office</asp:ListItem>
          <asp:ListItem Value="TitleWeight_ASC">Title</asp:ListItem>
        </asp:DropDownList>
      </td>
    </tr>
  </table>
  <rv:MultiTemplateRepeater ID="rptData" runat="server" OnPageIndexChanged="rptData_OnPageIndexChanged">
    <ItemTemplate>
      <div class="agent">
        <img src='<%# ResolveUrl(string.IsNullOrEmpty((string)Eval("MediaUrl")) ? "~/images/white.jpg" : (string)Eval("MediaUrl")) %>' width='<%# AgentDirectoryPhotoWidth %>' height='<%# AgentDirectoryPhotoHeight %>' alt='<%# Eval("FullName") %>' />
        <span class="name"><%# Eval("FullName") %></span>
        <span class="title"><%# Eval("Title") %></span>
        <asp:Repeater ID="rptPhones" runat="server" DataSource='<%# Eval("Phones") %>'>
          <ItemTemplate><span class="phone"><%# Eval("PhoneNumber") %></span></ItemTemplate>
        </asp:Repeater>
        <asp:Repeater ID="rptEmails" runat="server" DataSource='<%# Eval("Emails") %>'>
          <ItemTemplate><a class="email" href='mailto:<%# Eval("EmailAddress") %>'><%# EmailText(Container.DataItem, "EmailAddress") %></a></ItemTemplate>
        </asp:Repeater>
        <a class="vcard" href='<%# ResolveUrl("~/DownloadVCard.ashx") %>?SiteId=<%# ralmeVio.Web.RewriteUrlHelper.SiteID %>&amp;AgentId=<%# Eval("AgentId") %>'>vCard</a>
      </div>
    </ItemTemplate>
  </rv:MultiTemplateRepeater>
</div>
