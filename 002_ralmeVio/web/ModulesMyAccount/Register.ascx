<%@ Control Language="C#" Inherits="MyAccount" %>
<%@ Import Namespace="ralmeVio.CMS" %>
<%@ Import Namespace="ralmeVio.Web" %>
<%@ Register TagPrefix="ralmeVio" Namespace="ralmeVio.Data.Entities" Assembly="ralmeVio" %>
<script runat="server">
    // A visitor makes a buyer account (?ActionMyAccount=Register, or its section's TemplateArguments say "Register"),
    // gets the account details by mail, and is signed in. Without it, the signed-in buyer updates the own account:
    // the form shows its details and saves them (and the password typed) to it.
    bool Updating { get { return Request.QueryString["ActionMyAccount"] != "Register" && Authenticated; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        txtEmail.ReadOnly = Updating;
        if (!IsPostBack && Updating)
            FillData();
    }

    protected void lnkRegister_Click(object sender, EventArgs e)
    {
        if (!Page.IsValid)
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
    <asp:LinkButton ID="lnkRegister" runat="server" Text="Make my account" OnClick="lnkRegister_Click" />
</div>
