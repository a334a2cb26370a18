<%@ Control Language="C#" Inherits="MyAccount" %>
<%@ Import Namespace="ralmeVio.CMS" %>
<%@ Import Namespace="ralmeVio.Web" %>
<%@ Register TagPrefix="ralmeVio" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<%@ Register TagPrefix="rvc" Namespace="ralmeVio.Web.Components" Assembly="ralmeVio" %>
<script runat="server">
    // A visitor makes a buyer account (?ActionMyAccount=Register, or its section's TemplateArguments say "Register"),
    // gets the account details by mail, and is signed in. Without it, the signed-in buyer updates the own account:
    // the form shows its details and saves them (and the password typed) to it.
    bool Updating { get { return Request.QueryString["ActionMyAccount"] != "Register" && Authenticated; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        txtEmail.ReadOnly = Updating;
        if (Updating)
            lnkRegister.Text = "Save my details";
        if (reCaptcha.CaptchaEnabled)
            ((PageBase)Page).AddCompositeScript("jQuery");
        if (!IsPostBack && Updating)
            FillData();
    }

    protected void lnkRegister_Click(object sender, EventArgs e)
    {
        // With the site's EnableReCaptcha On, a post whose reCAPTCHA answer is not valid is refused.
        lblReCaptcha.Visible = reCaptcha.CaptchaEnabled && Page.IsValid && !reCaptcha.Validate();
        if (!Page.IsValid || lblReCaptcha.Visible)
            return;
        bool preventLogin;
        string email = Updating ? CurrentContact.ContactEmail.Email.EmailAddres : txtEmail.Text.Trim(), message;
        SavePerson(SiteId, email, txtFirstName.Text, txtLastName.Text, txtPhone.Text, string.Empty, string.Empty, string.Empty,
            string.Empty, string.Empty, txtNewPassword.Text, false, false, true, true, null, out preventLogin);
        if (!preventLogin && UserLogin(email, txtNewPassword.Text, false, out message, SiteId))
            Response.Redirect(RewriterUrlUtil.ToSeoUrl(RewriteUrlHelper.GetPage(PageType.BuyersMyAccountHome)));
    }
</script>
<script type="text/javascript">function ErrorRegistering() { alert('There is already an account with this e-mail address.'); }</script>
<div class="myaccount-register">
    <h3><%= Updating ? "My account details" : "Make an account" %></h3>
    <ul>
        <li>First name *<br /><ralmeVio:RequiredTextBoxCallout ID="txtFirstName" runat="server" /></li>
        <li>Last name *<br /><ralmeVio:RequiredTextBoxCallout ID="txtLastName" runat="server" /></li>
        <li>E-mail *<br /><ralmeVio:RequiredTextBoxCallout ID="txtEmail" runat="server" /></li>
        <li>Phone<br /><asp:TextBox ID="txtPhone" runat="server" /></li>
        <li>Password *<br /><ralmeVio:RequiredTextBoxCallout ID="txtNewPassword" runat="server" TextMode="Password" /></li>
    </ul>
    <rvc:GoogleReCaptcha ID="reCaptcha" runat="server" ErrorMessage="Please tick the box." />
    <asp:Label ID="lblReCaptcha" runat="server" CssClass="callout" Visible="false" Text="Please tick the box to show that you are not a robot." />
    <asp:LinkButton ID="lnkRegister" runat="server" Text="Make my account" OnClick="lnkRegister_Click" />
</div>
