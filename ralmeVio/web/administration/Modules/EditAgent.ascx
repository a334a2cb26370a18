<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.EditAgentBase" %>
<%@ Register Assembly="stubs" Namespace="darrenjohnstone.net.FileUpload" TagPrefix="dj" %>
<div class="edit-agent">
  <table>
    <tr><td>First name</td><td><asp:TextBox ID="txtFirstName" runat="server" /></td></tr>
    <tr><td>Middle name</td><td><asp:TextBox ID="txtMiddleName" runat="server" /></td></tr>
    <tr><td>Last name</td><td><asp:TextBox ID="txtLastName" runat="server" /></td></tr>
    <tr><td>Title</td><td><asp:DropDownList ID="ddlTitles" runat="server" /></td></tr>
    <tr><td>Office</td><td><asp:DropDownList ID="ddlOffices" runat="server" /></td></tr>
    <tr><td>Agent id</td><td><asp:TextBox ID="txtAgentId" runat="server" /></td></tr>
    <tr><td>License expires</td><td><asp:TextBox ID="txtLicenseExpire" runat="server" /></td></tr>
    <tr><td>Show online</td><td><asp:CheckBox ID="chkShowOnline" runat="server" /></td></tr>
    <tr><td><asp:Label ID="lblSoldTab" runat="server" Text="Sold tab" Visible="false" /></td><td><asp:CheckBox ID="checkboxShowSoldTab" runat="server" Visible="false" /></td></tr>
    <tr><td><asp:Label ID="lblHasAgentSubsite" runat="server" Text="Agent subsite" Visible="false" /></td><td><asp:CheckBox ID="checkboxHasAgentSubsite" runat="server" Visible="false" /></td></tr>
    <tr>
      <td><asp:Label ID="lblAgentSubsiteSlideType" runat="server" Text="Subsite slideshow" Visible="false" /></td>
      <td>
        <asp:DropDownList ID="ddlAgentSubsiteSlideType" runat="server" Visible="false">
          <asp:ListItem Value="MyListings">My listings</asp:ListItem>
          <asp:ListItem Value="WebsiteFeatured">Website featured</asp:ListItem>
        </asp:DropDownList>
      </td>
    </tr>
    <tr><td>Website</td><td><asp:TextBox ID="txtWebsite" runat="server" Text="http://" /> <asp:HyperLink ID="lnkWebsite" runat="server" Text="visit" /> <asp:CheckBox ID="chkUseExternalWebsite" runat="server" Text="use it" /></td></tr>
    <tr><td>Facebook</td><td><asp:TextBox ID="txtFacebook" runat="server" /></td></tr>
    <tr><td>Twitter</td><td><asp:TextBox ID="txtTwitter" runat="server" /></td></tr>
    <tr><td>YouTube</td><td><asp:TextBox ID="txtYouTube" runat="server" /></td></tr>
    <tr><td>LinkedIn</td><td><asp:TextBox ID="txtLinkedIn" runat="server" /></td></tr>
    <tr><td>Pinterest</td><td><asp:TextBox ID="txtPinterest" runat="server" /></td></tr>
    <tr><td>Google+</td><td><asp:TextBox ID="txtGooglePlus" runat="server" /></td></tr>
    <tr><td>Zillow</td><td><asp:TextBox ID="txtZillow" runat="server" /></td></tr>
    <tr><td>Trulia</td><td><asp:TextBox ID="txtTrulia" runat="server" /></td></tr>
    <tr><td>Realtor</td><td><asp:TextBox ID="txtRealtor" runat="server" /></td></tr>
    <tr><td>Yelp</td><td><asp:TextBox ID="txtYelp" runat="server" /></td></tr>
    <tr><td>Languages</td><td><asp:CheckBoxList ID="chkLanguagesList" runat="server" /></td></tr>
    <tr id="trDesignationsHeader" runat="server"><td colspan="2">Designations</td></tr>
    <tr id="trDesignations" runat="server">
      <td colspan="2">
        <asp:Repeater ID="rptDesignations" runat="server">
          <ItemTemplate><asp:CheckBox ID="chkUseDesignation" runat="server" Text='<%# Eval("Name") %>' Checked='<%# ralmeVio.Data.Entities.MemberSite.GetByMemberIdSiteId(AgentId, SiteId) != null && ralmeVio.Data.Entities.DesignationMemberSite.GetByMemberSiteIdDesignationId(ralmeVio.Data.Entities.MemberSite.GetByMemberIdSiteId(AgentId, SiteId).Id, (int)Eval("Id")) != null %>' /><asp:HiddenField ID="hidDesignationId" runat="server" Value='<%# Eval("Id") %>' /></ItemTemplate>
        </asp:Repeater>
      </td>
    </tr>
  </table>
  <div class="photo">
    <asp:Image ID="imgAgentPicture" runat="server" />
    <dj:DJFileUpload ID="fuMain" runat="server" />
    <asp:LinkButton ID="lnkUpload" runat="server" OnClick="UploadFile" />
    <asp:LinkButton ID="lnkDeletePhoto" runat="server" Text="Delete photo" OnClick="lnkDeletePhoto_Click" />
  </div>
  <asp:UpdatePanel ID="pnlEmail" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <asp:Repeater ID="rptContactEmails" runat="server" OnItemDataBound="rptContactEmails_ItemDataBound">
      <ItemTemplate>
        <div class="email">
          <asp:HiddenField ID="hidId" runat="server" Value='<%# Eval("Id") %>' />
          <asp:HiddenField ID="hidImportedFromMlsId" runat="server" Value='<%# Eval("ImportedFromMlsId") %>' />
          <asp:TextBox ID="txtEmail" runat="server" Text='<%# Eval("EmailAddress") %>' />
          <asp:DropDownList ID="ddlEmailType" runat="server" />
          <asp:CheckBox ID="chkShowOnline" runat="server" Text="online" />
          <asp:Label ID="lblEmailWeight" runat="server" />
          <asp:LinkButton ID="lnkDeleteEmail" runat="server" Text="Delete" CommandArgument='<%# Eval("Id") %>' OnCommand="lnkDeleteEmail_Click" />
        </div>
      </ItemTemplate>
    </asp:Repeater>
    <asp:LinkButton ID="lnkAddEmail" runat="server" Text="Add e-mail" OnClick="lnkAddEmail_Click" />
  </ContentTemplate></asp:UpdatePanel>
  <asp:UpdatePanel ID="pnlPhones" runat="server" UpdateMode="Conditional"><ContentTemplate>
    <asp:Repeater ID="rptContactPhones" runat="server" OnItemDataBound="rptContactPhones_ItemDataBound">
      <ItemTemplate>
        <div class="phone">
          <asp:HiddenField ID="hidId" runat="server" Value='<%# Eval("Id") %>' />
          <asp:HiddenField ID="hidImportedFromMlsId" runat="server" Value='<%# Eval("ImportedFromMlsId") %>' />
          <asp:TextBox ID="txtAreaCode" runat="server" />
          <asp:TextBox ID="txtLocalNumber" runat="server" Text='<%# Eval("LocalNumber") %>' />
          <asp:DropDownList ID="ddlPhoneType" runat="server" />
          <asp:CheckBox ID="chkShowOnline" runat="server" Text="online" />
          <asp:LinkButton ID="lnkDeletePhone" runat="server" Text="Delete" CommandArgument='<%# Eval("Id") %>' OnCommand="lnkDeletePhone_Click" />
        </div>
      </ItemTemplate>
    </asp:Repeater>
    <asp:LinkButton ID="lnkAddPhone" runat="server" Text="Add phone" OnClick="lnkAddPhone_Click" />
  </ContentTemplate></asp:UpdatePanel>
  <asp:Panel ID="pnlBio" runat="server">Biography <asp:TextBox ID="txtBio" runat="server" TextMode="MultiLine" /></asp:Panel>
  <asp:Panel ID="pnlEnhancedBio" runat="server">Enhanced biography <asp:TextBox ID="txtEnhancedBio" runat="server" TextMode="MultiLine" /></asp:Panel>
  <asp:Panel ID="pnlTestimonials" runat="server">Testimonials <asp:TextBox ID="txtTestimonialsBio" runat="server" TextMode="MultiLine" /></asp:Panel>
  <asp:Panel ID="pnlAccountInfo" runat="server">
    First name <asp:TextBox ID="txtUserFirstName" runat="server" />
    Last name <asp:TextBox ID="txtUserLastName" runat="server" />
    E-mail <asp:TextBox ID="txtUserEmail" runat="server" />
    User name <asp:TextBox ID="txtUsername" runat="server" />
    Password <asp:TextBox ID="txtPassword" runat="server" />
    <asp:Label ID="lblRights" runat="server" Text="Rights" /> <asp:DropDownList ID="ddlRights" runat="server" /> <a id="lnkEditRights" runat="server" href="#">edit</a>
  </asp:Panel>
  <asp:LinkButton ID="lnkCreateAccount" runat="server" Text="Create an account" Visible="false" />
  <asp:Panel ID="pnlCreateAccount" runat="server">
    User name <asp:TextBox ID="txtCreateAccountUsername" runat="server" />
    Password <asp:TextBox ID="txtCreateAccountPassword" runat="server" />
    <asp:DropDownList ID="ddlCreateAccountRights" runat="server" />
    <asp:LinkButton ID="lnkCreateAccountSave" runat="server" Text="Create" OnClick="lnkCreateAccountSave_Click" />
  </asp:Panel>
  <asp:LinkButton ID="lnkSave" runat="server" Text="Save" OnClick="lnkSave_Click" />
  <asp:LinkButton ID="lnkCancel" runat="server" Text="Cancel" OnClick="lnkCancel_Click" />
</div>
