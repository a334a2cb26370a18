<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.ContactActivities" %>
<%@ Register Assembly="ralmeVio" Namespace="ralmeVio.DataCore" TagPrefix="rv" %>
<script type="text/javascript">
    function ShowChangeStatusPopup(id, status) {
        document.getElementById('<%= hdfActivityId.ClientID %>').value = id;
        document.getElementById('divChangeStatus').style.display = 'block';
        return false;
    }
    function RunClientScript(ddl, id, status, notes) {
        document.getElementById('<%= hdfActivityId.ClientID %>').value = id;
        switch (ddl.value) {
            case 'Change Status': return ShowChangeStatusPopup(id, status);
            case 'Add Notes': document.getElementById('divAddNotes').style.display = 'block'; return false;
            case 'View Notes': alert(notes); return false;
        }
        return true;
    }
</script>
<div class="contact-activities">
  <div class="contact">
    <asp:Label ID="lblContactName" runat="server"><%= ContactName %></asp:Label>
    <asp:Label ID="lblContactPhone" runat="server"><%= ContactPhone %></asp:Label>
    <a id="aContactMailTo" runat="server"><%= ContactEmail %></a>
  </div>
  <div>
    Selected: <asp:Label ID="litTotalActivitiesSelected" runat="server" />
    <asp:CheckBox ID="chkCheckAllOnPage" runat="server" AutoPostBack="true" OnCheckedChanged="chkCheckAllOnPage_CheckedChanged" />
    <asp:DropDownList ID="ddlBulkAction" runat="server" />
    <asp:Button ID="btnActivitiesBulkAction" runat="server" Text="Go" OnCommand="btnActivitiesBulkAction_Click" />
  </div>
  <div>
    <asp:HiddenField ID="hdfActivityId" runat="server" />
    <div id="divChangeStatus" style="display: none">
      <asp:RadioButtonList ID="rblStatuses" runat="server" />
      <asp:LinkButton ID="lnkChangeStatusOk" runat="server" Text="Change status" OnClick="lnkChangeStatusOk_Click" />
    </div>
    <div id="divAddNotes" style="display: none">
      <asp:TextBox ID="txtAddNotes" runat="server" TextMode="MultiLine" />
      <asp:LinkButton ID="lnkAddNotesOk" runat="server" Text="Save notes" OnClick="lnkAddNotesOk_Click" />
    </div>
    <div>
      <asp:TextBox ID="txtAddActivityNotes" runat="server" TextMode="MultiLine" />
      <asp:LinkButton ID="lnkAddNewActivityOk" runat="server" Text="Add activity" OnClick="lnkAddNewActivityOk_Click" />
    </div>
  </div>
  <div id="divNoResults" runat="server">No activities.</div>
  <rv:MultiTemplateRepeater ID="rptData" runat="server" AllowPaging="true" PageSize="20" OnItemDataBound="rptData_ItemDataBound" OnPageIndexChanged="rptData_OnPageIndexChanged">
    <HeaderTemplate>
      <table class="activities">
        <tr>
          <th></th>
          <th><asp:LinkButton ID="lnkOrderDate" runat="server" Text="Date" CommandArgument="ActivityDate" OnCommand="ChangeOrder" /></th>
          <th><asp:LinkButton ID="lnkOrderType" runat="server" Text="Activity" CommandArgument="ShortName" OnCommand="ChangeOrder" /></th>
          <th>Details</th>
          <th><asp:LinkButton ID="lnkOrderStatus" runat="server" Text="Status" CommandArgument="Status" OnCommand="ChangeOrder" /></th>
          <th></th>
        </tr>
    </HeaderTemplate>
    <ItemTemplate>
        <tr>
          <td>
            <asp:CheckBox ID="chkSelectActivity" runat="server" AutoPostBack="true" ActivityId='<%# Eval("Id") %>' OnCheckedChanged="chkSelectActivity_CheckedChanged" />
            <asp:HiddenField ID="hdfId" runat="server" Value='<%# Eval("Id") %>' />
            <asp:HiddenField ID="hdfStatus" runat="server" Value='<%# Eval("Status") %>' />
            <asp:HiddenField ID="hdfDescription" runat="server" Value='<%# Eval("ActivityDescription") %>' />
          </td>
          <td><%# Eval("ActivityDate") %></td>
          <td class="activity"><%# (string)Eval("ShortName") == Eval("ActivityType").ToString() ? ralmeVio.Web.syriVoResourceManager.GetContactActivityString(Eval("ActivityType").ToString()) : Eval("ShortName") %></td>
          <td><%# Eval("ActivityDescription") %><div id="divOtherDetails" runat="server"><%# Eval("OtherDetails") %></div></td>
          <td><asp:Label ID="lblStatus" runat="server" /><asp:LinkButton ID="lnkChangeStatus" runat="server" /></td>
          <td>
            <asp:DropDownList ID="ddlAction" runat="server" />
            <asp:Button ID="btnAction" runat="server" Text="Go" CommandArgument='<%# Eval("Id") %>' OnCommand="btnAction_Click" />
          </td>
        </tr>
    </ItemTemplate>
    <FooterTemplate></table></FooterTemplate>
  </rv:MultiTemplateRepeater>
</div>
