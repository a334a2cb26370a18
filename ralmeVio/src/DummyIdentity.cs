/*
 * Represents a signed-in user's identity from a name and an authenticated flag fixed at
 * construction, and always reports the forms authentication type.
 */
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Security.Principal;

public class DummyIdentity : IIdentity
{
    private bool isAuthenticated;
    private string name;

    public DummyIdentity(string name, bool isAuthenticated)
    {
        this.name = name;
        this.isAuthenticated = isAuthenticated;
    }

    #region IIdentity Members

    public string AuthenticationType
    {
        // The type is a constant, whatever created the identity.
        get { return "Forms"; }
    }

    public bool IsAuthenticated
    {
        get { return isAuthenticated; }
    }

    public string Name
    {
        get { return name; }
    }

    #endregion
}
