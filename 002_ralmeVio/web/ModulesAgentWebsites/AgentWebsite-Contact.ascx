<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Web.syriVoAgentWebsiteContactBase" %>
<div class="agent-website-contact">
  <h3><%= FormTitle %></h3>
  <ul>
    <li id="liFirstName" runat="server">First name <asp:TextBox ID="txtFirstName" runat="server" /></li>
    <li id="liLastName" runat="server">Last name <asp:TextBox ID="txtLastName" runat="server" /></li>
    <li>E-mail <asp:TextBox ID="txtEmail" runat="server" /></li>
    <li id="liPhone" runat="server">Phone <asp:TextBox ID="txtPhone" runat="server" /></li>
    <li id="liSubject" runat="server">Subject <asp:TextBox ID="txtSubject" runat="server" /></li>
    <li id="liMessage" runat="server">Message <asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" /></li>
  </ul>
  <asp:LinkButton ID="lnkSend" runat="server" Text="Send" OnClick="lnkSend_Click" />
</div>
