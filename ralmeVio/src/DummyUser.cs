/*
 * Wraps one identity as a principal that belongs to no roles.
 */
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Security.Principal;

public class DummyUser : IPrincipal
{

    private IIdentity identity;

    public DummyUser(DummyIdentity identity)
    {
        this.identity = identity;
    }


    #region IPrincipal Members

    public IIdentity Identity
    {
        get { return identity; }
    }

    public bool IsInRole(string role)
    {
        // Role checks always fail, so role-based authorization never grants access to this
        // principal.
        return false;
    }

    #endregion
}
