<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AdministrationContactsSearch" %>
<%@ Register Assembly="ralmeVio" Namespace="ralmeVio.DataCore" TagPrefix="rv" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            LoadContactTypes(ddlContactType);
            BindContactGroup(ddlContactGroup);
            LoadActivityTypes(ddlActivityTypes);
            LoadAgents(ddlAgents);
            CheckBulkRights();
            BindResults();
        }
    }

    protected void lnkSearch_Click(object sender, EventArgs e)
    {
        rptData.CurrentPageIndex = 0;
        BindResults();
    }

    protected void rptData_OnPageIndexChanged(object sender, ralmeVio.Components.PagingRepeaterPageChangedEventArgs e)
    {
        BindResults();
    }

    /// <summary>
    /// The site's contacts the user may see that match the chosen type, group, activity and agent.
    /// </summary>
    void BindResults()
    {
        var criteria = new System.Collections.Generic.List<string>();
        if (!string.IsNullOrEmpty(ContactsCriteria)) criteria.Add(ContactsCriteria);
        if (ddlContactType.SelectedValue != "") criteria.Add("(ContactType@Equal@" + ddlContactType.SelectedValue + ")");
        if (ddlContactGroup.SelectedValue != "0") criteria.Add("(ContactGroupContacts.ContactGroupId@Equal@" + ddlContactGroup.SelectedValue + ")");
        string joined = criteria.Count == 0 ? "" : criteria.Count == 1 ? criteria[0] : "(" + string.Join("And", criteria.ToArray()) + ")";
        rptData.DataSource = ralmeVio.Data.Entities.Contact.AdminList(null, joined,
            new System.Collections.Generic.List<OrderByStruct> { new OrderByStruct("LastActivity", OrderDirection.Descending) },
            rptData.CurrentPageIndex, rptData.PageSize, SiteId, ddlActivityTypes.SelectedValue, int.Parse(ddlAgents.SelectedValue));
        rptData.DataBind();
    }
</script>
<div class="contacts-search">
  <div>
    Type <asp:DropDownList ID="ddlContactType" runat="server" />
    Group <asp:DropDownList ID="ddlContactGroup" runat="server" />
    Activity <asp:DropDownList ID="ddlActivityTypes" runat="server" />
    Agent <asp:DropDownList ID="ddlAgents" runat="server" />
    <asp:LinkButton ID="lnkSearch" runat="server" Text="Search" OnClick="lnkSearch_Click" />
  </div>
  <asp:UpdatePanel ID="up1" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
      <div>
        Selected: <asp:Label ID="litTotalContactsSelected" runat="server" />
        <asp:HiddenField ID="hidBulkSelectedTotal" runat="server" />
        <asp:CheckBox ID="cbContactsAll" runat="server" AutoPostBack="true" OnCheckedChanged="cbContactsAll_CheckedChanged" />
        <asp:DropDownList ID="ddlBulkAction" runat="server" />
        <asp:Button ID="lnkContactsBulkAction" runat="server" Text="Go" OnClick="lnkContactsBulkAction_Click" />
      </div>
      <rv:MultiTemplateRepeater ID="rptData" runat="server" AllowPaging="true" PageSize="20" OnPageIndexChanged="rptData_OnPageIndexChanged">
        <HeaderTemplate><table class="contacts"><tr><th></th><th>Name</th><th>Type</th><th>Last activity</th></tr></HeaderTemplate>
        <ItemTemplate>
          <tr>
            <td><asp:CheckBox ID="cbContacts" runat="server" AutoPostBack="true" ContactId='<%# Eval("Id") %>' OnCheckedChanged="cbContacts_CheckedChanged" /></td>
            <td class="name"><%# Eval("Person.FullName") %></td>
            <td><%# ralmeVio.Web.syriVoResourceManager.GetContactString(Eval("ContactType").ToString()) %></td>
            <td><%# Eval("LastActivity") %></td>
          </tr>
        </ItemTemplate>
        <FooterTemplate></table></FooterTemplate>
      </rv:MultiTemplateRepeater>
    </ContentTemplate>
  </asp:UpdatePanel>
</div>
