using System.Security.Principal;

namespace ralmeVio.CMS
{
    /// <summary>
    /// The request's user when an administration account is signed in: its identity's name is the account's UserSite
    /// id (the name the forms ticket carries), CurrentUser the account.
    /// </summary>
    public class CMSPrincipal : GenericPrincipal
    {
        public CMSPrincipal(CMSUser user)
            : base(new GenericIdentity(user.Id.ToString(), "Forms"), new string[0])
        {
            CurrentUser = user;
        }

        public CMSUser CurrentUser { get; private set; }

        public bool IsInRole(PermissionLevel level)
        {
            return CurrentUser.IsInRole(level);
        }
    }
}
