<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Web.GeneratorScreen" %>
<%@ Register Assembly="stubs" Namespace="darrenjohnstone.net.FileUpload" TagPrefix="dj" %>
<div class="generator">
  <p class="message"><asp:Literal ID="litMessage" runat="server" /></p>
  <h2>New site</h2>
  <div>Name <asp:TextBox ID="txtWebsiteName" runat="server" /></div>
  <div>Home address <asp:TextBox ID="txtHomeUrl" runat="server" /></div>
  <div>Theme <asp:TextBox ID="txtThemeName" runat="server" Text="Harbor" /></div>
  <div>Webmaster e-mail <asp:TextBox ID="txtWebmasterEmail" runat="server" /></div>
  <div>Description <asp:TextBox ID="txtDescription" runat="server" /></div>
  <div>MLS <asp:DropDownList ID="ddlMlsIdVar" runat="server" /></div>
  <div>Office <asp:DropDownList ID="ddlOffices" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlOffices_SelectedIndexChanged" /></div>
  <asp:UpdatePanel ID="upOffices" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <asp:Repeater ID="rptOffices" runat="server"><ItemTemplate>
      <div><asp:CheckBox ID="chkOfficeId" runat="server" Text='<%# Eval("Id") %>' AutoPostBack="true" OnCheckedChanged="chkOfficeId_CheckedChanged" /> <%# Eval("OfficeName") %></div>
    </ItemTemplate></asp:Repeater>
    <h3>Agents</h3>
    <asp:Repeater ID="rptAgents" runat="server"><ItemTemplate>
      <div><asp:CheckBox ID="chkCreateUser" runat="server" Text='<%# Eval("Person.FullName") %>' /><asp:HiddenField ID="hidMemberId" runat="server" Value='<%# Eval("Id") %>' />
        <asp:DropDownList ID="ddlUserRights" runat="server" DataSource='<%# UserRights %>' DataTextField="Name" DataValueField="Id" /></div>
    </ItemTemplate></asp:Repeater>
    <asp:Repeater ID="rptExistentAgents" runat="server"><ItemTemplate><div><%# Eval("Person.FullName") %></div></ItemTemplate></asp:Repeater>
  </ContentTemplate></asp:UpdatePanel>
  <h3>Settings</h3>
  <asp:Repeater ID="rptSettings" runat="server"><ItemTemplate>
    <div><asp:CheckBox ID="chkUseSetting" runat="server" Checked="true" /><asp:TextBox ID="txtSettingsKey" runat="server" Text='<%# Eval("SettingsKey") %>' />
      <asp:TextBox ID="txtSettingsValue" runat="server" Text='<%# Eval("SettingsValue") %>' /><asp:CheckBox ID="chkValueInSearchExpression" runat="server" Checked='<%# Eval("ValueInSearchExpression") %>' Text="expression" /></div>
  </ItemTemplate></asp:Repeater>
  <h3>Pages</h3>
  <asp:Repeater ID="rptHtmlWithoutForms" runat="server"><ItemTemplate>
    <div><asp:CheckBox ID="chkUseHtmlPage" runat="server" Checked="true" Text='<%# Eval("Title") %>' /><asp:HiddenField ID="hidGeneratorPageID" runat="server" Value='<%# Eval("Id") %>' /></div>
  </ItemTemplate></asp:Repeater>
  <asp:Repeater ID="rptHtmlWithForms" runat="server"><ItemTemplate>
    <div><asp:CheckBox ID="chkUseHtmlWithFormPage" runat="server" Checked="true" Text='<%# Eval("Title") %>' /><asp:HiddenField ID="hidGeneratorPageID" runat="server" Value='<%# Eval("Id") %>' /></div>
  </ItemTemplate></asp:Repeater>
  <asp:Button ID="btnCreate" runat="server" Text="Create the site" OnClick="btnCreate_Click" />
  <asp:Button ID="btnImport" runat="server" Text="Import the definition as this site" OnClick="btnImport_Click" />
  <dj:DJFileUpload ID="fuDefinition" runat="server" FileExtensions=".xml" />

  <h2>Site</h2>
  <div><asp:DropDownList ID="ddlSite" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSite_SelectedIndexChanged" /></div>
  <% if (CurrentSiteId != 0) { %>
  <h3>Export</h3>
  <asp:Repeater ID="rptGeneratorPages" runat="server"><ItemTemplate>
    <div><asp:CheckBox ID="chkTitle" runat="server" Checked="true" Text='<%# Eval("Title") %>' /><asp:HiddenField ID="hidPageType" runat="server" Value='<%# (int)Eval("PageType") %>' /></div>
  </ItemTemplate></asp:Repeater>
  <asp:Button ID="btnExport" runat="server" Text="Export the definition" OnClick="btnExport_Click" />
  <asp:Button ID="btnExportSite" runat="server" Text="Export the site as it is" OnClick="btnExportSite_Click" />
  <h3>Standard pages</h3>
  <asp:DropDownList ID="ddlRecreatePage" runat="server">
    <asp:ListItem Text="About Us" Value="AboutPage" />
    <asp:ListItem Text="Contact Us" Value="ContactUs" />
    <asp:ListItem Text="E-mail template" Value="EmailTemplate" />
    <asp:ListItem Text="DMCA notice" Value="DMCAPage" />
  </asp:DropDownList>
  <asp:Button ID="btnRecreate" runat="server" Text="Recreate" OnClick="btnRecreate_Click" />
  <h3>Counties</h3>
  <asp:DropDownList ID="ddlCounty" runat="server" /> <asp:Button ID="btnAddCounty" runat="server" Text="Add the county and its towns" OnClick="btnAddCounty_Click" />
    <asp:Button ID="btnRemoveCounty" runat="server" Text="Remove the county and its towns" OnClick="btnRemoveCounty_Click" />
  <h3>New page</h3>
  <div>Type <asp:DropDownList ID="ddlAdditionalPageType" runat="server" /> Template <asp:DropDownList ID="ddlAdditionalPageTemplate" runat="server" /></div>
  <div>Alias <asp:TextBox ID="txtPageAlias" runat="server" /> Title <asp:TextBox ID="txtPageTitle" runat="server" />
    <asp:Button ID="btnAddPage" runat="server" Text="Add the page" OnClick="btnAddPage_Click" /></div>
  <% } %>
</div>
