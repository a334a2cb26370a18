<%@ Control Language="C#" Inherits="ralmeVio.Web.ContactBase" %>
<%@ Import Namespace="ralmeVio.Data" %>
<%@ Register TagPrefix="ralmeVio" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<%@ Register TagPrefix="rvc" Namespace="ralmeVio.Web.Components" Assembly="ralmeVio" %>
<script runat="server">
    // The inquiry form of a listing's details page: the listing (its ListingName, when it is found) goes with the message.
    protected override string Subject { get { return txtSubject.Text; } }
    protected override string From { get { return txtEmail.Text.Trim(); } }
    protected override string To { get { return SendEmailTo; } }
    protected override string TextTo { get { return string.Empty; } }
    protected override string Message { get { return txtMessage.Text; } }
    protected override string ExtraContent { get { return "ML# " + Request.QueryString["ListingName"]; } }
    protected override void AddOtherDetails(SerializableDictionary<string, string> otherDetails)
    {
        if (!string.IsNullOrEmpty(Request.QueryString["ListingName"]) && ralmeVio.Data.Entities.Listing.GetByListingName(Request.QueryString["ListingName"], ralmeVio.Web.RewriteUrlHelper.DefaultMLSID) != null)
            otherDetails.Add("ListingName", Request.QueryString["ListingName"]);
    }
    protected override ContactType ContactType { get { return ContactType.Contact; } }
    protected override ContactActivityType ActivityType { get { return ContactActivityType.ListingContactForm; } }
    protected override DateTime ContactActivityDate { get { return DateTime.Now; } }
    protected override string FirstName { get { return txtFirstName.Text; } }
    protected override string LastName { get { return txtLastName.Text; } }
    protected override string Phone { get { return txtPhone.Text; } }
    protected override string MemberId { get { return GetValueByKey("MemberId"); } }

    protected void Page_Load(object sender, EventArgs e)
    {
        InitializeRequiredFields();
        if (reCaptcha.CaptchaEnabled)
            ((ralmeVio.Web.PageBase)Page).AddCompositeScript("jQuery");
        if (!IsPostBack)
            FillData();
    }

    // With the site's EnableReCaptcha On, a post whose reCAPTCHA answer is not valid is refused.
    protected void lnkSend_Click(object sender, EventArgs e)
    {
        lblReCaptcha.Visible = reCaptcha.CaptchaEnabled && Page.IsValid && !reCaptcha.Validate();
        if (Page.IsValid && !lblReCaptcha.Visible)
            SendEmailAndRegisterContact();
    }
</script>
<div class="contact-form">
    <h3 id="FormTitleH" runat="server">Ask about this home</h3>
    <ul>
        <li id="liFirstName" runat="server">First name <span id="spFirstName" runat="server">*</span><br /><ralmeVio:RequiredTextBoxCallout ID="txtFirstName" runat="server" /></li>
        <li id="liLastName" runat="server">Last name <span id="spLastName" runat="server">*</span><br /><ralmeVio:RequiredTextBoxCallout ID="txtLastName" runat="server" /></li>
        <li>E-mail *<br /><ralmeVio:RequiredTextBoxCallout ID="txtEmail" runat="server" /></li>
        <li id="liPhone" runat="server">Phone <span id="spPhone" runat="server">*</span><br /><ralmeVio:RequiredTextBoxCallout ID="txtPhone" runat="server" /></li>
        <li id="liSubject" runat="server">Subject <span id="spSubject" runat="server">*</span><br /><ralmeVio:RequiredTextBoxCallout ID="txtSubject" runat="server" /></li>
        <li id="liMessage" runat="server">Message<br /><asp:TextBox ID="txtMessage" runat="server" TextMode="MultiLine" Rows="5" /></li>
    </ul>
    <rvc:GoogleReCaptcha ID="reCaptcha" runat="server" ErrorMessage="Please tick the box." />
    <asp:Label ID="lblReCaptcha" runat="server" CssClass="callout" Visible="false" Text="Please tick the box to show that you are not a robot." />
    <asp:LinkButton ID="lnkSend" runat="server" Text="Send" OnClick="lnkSend_Click" />
</div>
