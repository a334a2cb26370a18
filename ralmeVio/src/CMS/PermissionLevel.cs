using System;

namespace ralmeVio.CMS
{
    /// <summary>
    /// The rights of an administration account, as flags: an account holds the levels of its rights groups, a
    /// module asks for one level or a combination (PermissionLevel.Global | PermissionLevel.Create) and is granted
    /// only when every flag asked for is held (CMSUser.IsInRole). None is no right at all.
    /// </summary>
    [Flags]
    public enum PermissionLevel : long
    {
        None = 0,
        NoAccess = 1L << 0,
        Read = 1L << 1,
        Write = 1L << 2,
        Create = 1L << 3,
        Add = 1L << 4,
        Delete = 1L << 5,
        CanEdit = 1L << 6,
        Global = 1L << 7,
        Author = 1L << 8,
        Employee = 1L << 9,
        EmployeeEdit = 1L << 10,
        Admin = 1L << 11,
        Administrator = 1L << 12,
        ADMINISTRATOR_LEVEL = 1L << 13,
        SUPERVISOR_LEVEL = 1L << 14,
        AdminListingsActionDeleteListing = 1L << 15,
        AdminListingsActionEditListings = 1L << 16,
        AdminModuleUsers = 1L << 17,
        AdminRole = 1L << 18,
        AgentRole = 1L << 19,
        ManagerRole = 1L << 20,
        SuperAdminRole = 1L << 21,
        AGENTS = 1L << 22,
        CREATE_AGENTS = 1L << 23,
        EDIT_AGENT_ACCOUNTS = 1L << 24,
        ActivateAgentSubSite = 1L << 25,
        AgentEditRights = 1L << 26,
        AgentManagementRights = 1L << 27,
        AgentPageCreateRights = 1L << 28,
        HasAgentSubsiteRights = 1L << 29,
        ManagementRights = 1L << 30,
        SiteAgentRights = 1L << 31,
        SuperAdminRights = 1L << 32,
        ListingEditAdvertising = 1L << 33,
        ManageActivities = 1L << 34,
        ManageContacts = 1L << 35,
        Management = 1L << 36,
        New_Copy_HTML = 1L << 37,
        New_Get_Social = 1L << 38,
        Websites = 1L << 39
    }
}
