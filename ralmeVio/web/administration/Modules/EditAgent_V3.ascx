<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.EditAgentBase_V3" %>
<%@ Register Assembly="stubs" Namespace="darrenjohnstone.net.FileUpload" TagPrefix="dj" %>
<div class="edit-agent">
  <table>
    <tr><td>First name</td><td><asp:TextBox ID="txtFirstName" runat="server" /></td></tr>
    <tr><td>Middle name</td><td><asp:TextBox ID="txtMiddleName" runat="server" /></td></tr>
    <tr><td>Last name</td><td><asp:TextBox ID="txtLastName" runat="server" /></td></tr>
    <tr><td>Title</td><td><asp:DropDownList ID="ddlTitles" runat="server" /></td></tr>
    <tr><td>Office</td><td><asp:DropDownList ID="ddlOffices" runat="server" /></td></tr>
    <tr><td>Agent id</td><td><asp:TextBox ID="txtAgentId" runat="server" /></td></tr>
    <tr><td>Alias</td><td><asp:TextBox ID="txtAgentAlias" runat="server" /></td></tr>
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
    <tr><td>YouTube playlist</td><td><asp:TextBox ID="txtYouTubePlaylistId" runat="server" /></td></tr>
    <tr><td>Instagram</td><td><asp:TextBox ID="txtInstagram" runat="server" /></td></tr>
    <tr><td>LinkedIn</td><td><asp:TextBox ID="txtLinkedIn" runat="server" /></td></tr>
    <tr><td>Pinterest</td><td><asp:TextBox ID="txtPinterest" runat="server" /></td></tr>
    <tr><td>Google+</td><td><asp:TextBox ID="txtGooglePlus" runat="server" /></td></tr>
    <tr><td>Zillow</td><td><asp:TextBox ID="txtZillow" runat="server" /></td></tr>
    <tr><td>Zillow screen name</td><td><asp:TextBox ID="txtZillowScreenName" runat="server" /></td></tr>
    <tr><td>Trulia</td><td><asp:TextBox ID="txtTrulia" runat="server" /></td></tr>
    <tr><td>Realtor</td><td><asp:TextBox ID="txtRealtor" runat="server" /></td></tr>
    <tr><td>Yelp</td><td><asp:TextBox ID="txtYelp" runat="server" /></td></tr>
    <tr><td>Video biography</td><td>title <asp:TextBox ID="txtVideoBioTitle" runat="server" /> address <asp:TextBox ID="txtVideoBioUrl" runat="server" /></td></tr>
    <tr><td>Languages</td><td><asp:CheckBoxList ID="chkLanguagesList" runat="server" /> <asp:CheckBox ID="chkShowLanguagesOnline" runat="server" Text="online" /></td></tr>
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
  <%-- The phones and e-mails travel as JSON ([{"Id":..,"LocalNumber":..,"PersonPhoneType":..,"ShowOnline":..}], and
       EmailAddress, PersonEmailType for an e-mail), edited in the lists the script below makes of them. --%>
  <input type="hidden" id="hidAgentPhonesJson" runat="server" />
  <input type="hidden" id="hidAgentEmailsJson" runat="server" />
  <div class="phones">Phones <span id="<%= ClientID %>_phones"></span> <button type="button" id="<%= ClientID %>_addPhone">Add phone</button></div>
  <div class="emails">E-mails <span id="<%= ClientID %>_emails"></span> <button type="button" id="<%= ClientID %>_addEmail">Add e-mail</button></div>
  <script type="text/javascript">
    (function () {
      function list(hiddenId, boxId, addId, valueName, typeName, types) {
        var hidden = document.getElementById(hiddenId), box = document.getElementById(boxId);
        var items = hidden.value ? JSON.parse(hidden.value) : [];
        function save() { hidden.value = JSON.stringify(items); }
        function show() {
          box.innerHTML = '';
          items.forEach(function (item, index) {
            var line = document.createElement('div'), value = document.createElement('input'), type = document.createElement('select'),
                online = document.createElement('input'), remove = document.createElement('button');
            value.value = item[valueName] || '';
            value.onchange = function () { item[valueName] = value.value; save(); };
            types.forEach(function (t) { type.options.add(new Option(t, t, false, t == item[typeName])); });
            type.onchange = function () { item[typeName] = type.value; save(); };
            online.type = 'checkbox';
            online.checked = item.ShowOnline == true;
            online.onchange = function () { item.ShowOnline = online.checked; save(); };
            remove.type = 'button';
            remove.textContent = 'Delete';
            remove.onclick = function () { items.splice(index, 1); save(); show(); };
            [value, type, online, remove].forEach(function (e) { line.appendChild(e); });
            box.appendChild(line);
          });
        }
        document.getElementById(addId).onclick = function () {
          var item = { Id: '0', ShowOnline: true };
          item[valueName] = '';
          item[typeName] = types[0];
          items.push(item);
          save();
          show();
        };
        show();
      }
      list('<%= hidAgentPhonesJson.ClientID %>', '<%= ClientID %>_phones', '<%= ClientID %>_addPhone', 'LocalNumber', 'PersonPhoneType', '<%= string.Join(",", Enum.GetNames(typeof(ralmeVio.Data.PhoneType))) %>'.split(','));
      list('<%= hidAgentEmailsJson.ClientID %>', '<%= ClientID %>_emails', '<%= ClientID %>_addEmail', 'EmailAddress', 'PersonEmailType', '<%= string.Join(",", Enum.GetNames(typeof(ralmeVio.Data.EmailType))) %>'.split(','));
    })();
  </script>
  <asp:Panel ID="pnlBio" runat="server">Biography <asp:TextBox ID="txtBio" runat="server" TextMode="MultiLine" /></asp:Panel>
  <asp:Panel ID="pnlEnhancedBio" runat="server">Enhanced biography <asp:TextBox ID="txtEnhancedBio" runat="server" TextMode="MultiLine" /></asp:Panel>
  <asp:Panel ID="pnlTestimonials" runat="server">Testimonials <asp:TextBox ID="txtTestimonialsBio" runat="server" TextMode="MultiLine" /></asp:Panel>
  <asp:Panel ID="pnlAccountInfo" runat="server">
    First name <asp:TextBox ID="txtUserFirstName" runat="server" />
    Last name <asp:TextBox ID="txtUserLastName" runat="server" />
    E-mail <asp:TextBox ID="txtUserEmail" runat="server" />
    User name <asp:TextBox ID="txtUsername" runat="server" />
    Password <asp:TextBox ID="txtPassword" runat="server" />
  </asp:Panel>
  <asp:Panel ID="pnlRights" runat="server">
    <asp:Label ID="lblRightsText" runat="server" Text="Rights" /> <asp:DropDownList ID="ddlRights" runat="server" /> <a id="lnkEditRights" runat="server" href="#">edit</a>
  </asp:Panel>
  <asp:Panel ID="pnlCreateAccountButton" runat="server">
    <asp:LinkButton ID="lnkCreateAccount" runat="server" Text="Create an account" Visible="false" />
    User name <asp:TextBox ID="txtCreateAccountUsername" runat="server" />
    Password <asp:TextBox ID="txtCreateAccountPassword" runat="server" />
    <asp:DropDownList ID="ddlCreateAccountRights" runat="server" />
    <asp:LinkButton ID="lnkCreateAccountSave" runat="server" Text="Create" OnClick="lnkCreateAccountSave_Click" />
  </asp:Panel>
  <asp:LinkButton ID="lnkSave" runat="server" Text="Save" OnClick="lnkSave_Click" />
  <asp:LinkButton ID="lnkCancel" runat="server" Text="Cancel" OnClick="lnkCancel_Click" />
</div>
