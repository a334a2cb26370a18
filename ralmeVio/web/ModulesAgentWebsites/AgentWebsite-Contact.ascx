<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Web.syriVoAgentWebsiteContactBase" %>
<%@ Register TagPrefix="ralmeVio" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<script runat="server">
    // As the contact-us form: sent only when the required fields are filled in.
    protected new void lnkSend_Click(object sender, EventArgs e)
    {
        if (Page.IsValid)
            base.lnkSend_Click(sender, e);
    }
</script>
<div class="agent-website-contact">
  <h3><%= FormTitle %></h3>
  <ul>
    <li id="liFirstName" runat="server">First name <span id="spFirstName" runat="server">*</span> <ralmeVio:RequiredTextBoxCallout ID="txtFirstName" runat="server" /></li>
    <li id="liLastName" runat="server">Last name <span id="spLastName" runat="server">*</span> <ralmeVio:RequiredTextBoxCallout ID="txtLastName" runat="server" /></li>
    <li>E-mail * <ralmeVio:RequiredTextBoxCallout ID="txtEmail" runat="server" /></li>
    <li id="liPhone" runat="server">Phone <span id="spPhone" runat="server">*</span> <ralmeVio:RequiredTextBoxCallout ID="txtPhone" runat="server" /></li>
    <li id="liSubject" runat="server">Subject <span id="spSubject" runat="server">*</span> <ralmeVio:RequiredTextBoxCallout ID="txtSubject" runat="server" /></li>
    <li id="liMessage" runat="server">Message <asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" /></li>
  </ul>
  <asp:LinkButton ID="lnkSend" runat="server" Text="Send" OnClick="lnkSend_Click" />
</div>
