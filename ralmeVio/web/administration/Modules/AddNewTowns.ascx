<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AddNewTowns" %>
<%@ Register Assembly="stubs" Namespace="AjaxControlToolkit" TagPrefix="act" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        // The regions of the site; the towns and zips of the region chosen show once towns are added to it.
        if (!IsPostBack)
            BindDropDownFromAux<ralmeVio.Data.Entities.County>("YesNo", "ddlRegion");
    }
</script>
<div class="add-new-towns">
  <div>Region <asp:DropDownList ID="ddlRegion" runat="server" /></div>
  <div>Town <asp:DropDownList ID="ddlTown" runat="server" /></div>
  <div>Zip <asp:RadioButtonList ID="chkZip" runat="server" RepeatLayout="Flow" /></div>
  <asp:LinkButton ID="lnkAddNewTowns" runat="server" Text="Add new towns" OnClick="lnkAddNewTowns_Click" />
  <asp:Panel ID="pnlPopupNewTowns" runat="server" style="display:none">
    <asp:UpdatePanel ID="upPopupNewTowns" runat="server" UpdateMode="Conditional"><ContentTemplate>
      <asp:Literal ID="ltPopupNewTownsTitle" runat="server" />
      <asp:Panel ID="pnlNewTowns_TownsList" runat="server"><asp:Repeater ID="rptPopupNewTowns" runat="server"><ItemTemplate><div><asp:CheckBox ID="chkNewTown" runat="server" Text='<%# Container.DataItem %>' /></div></ItemTemplate></asp:Repeater></asp:Panel>
      <asp:Panel ID="pnlNewTowns_NoTownsFound" runat="server" Visible="false">No towns found</asp:Panel>
      <asp:LinkButton ID="lnkAddSelectedTowns" runat="server" Text="Add selected towns" OnClick="lnkAddSelectedTowns_Click" />
      <asp:LinkButton ID="lnkPopupNewTownsClose" runat="server" Text="Close" OnClick="lnkPopupNewTownsClose_Click" />
    </ContentTemplate></asp:UpdatePanel>
  </asp:Panel>
  <%-- The popup opens from the server (lnkAddNewTowns posts back for the region's towns), so its target is never clicked. --%>
  <asp:HiddenField ID="hidNewTownsTarget" runat="server" />
  <act:ModalPopupExtender ID="mpeNewTowns" runat="server" TargetControlID="hidNewTownsTarget" PopupControlID="pnlPopupNewTowns" />
  <asp:HyperLink ID="lnkRequestNewTown" runat="server" NavigateUrl="#" Text="Request a new town" />
  <asp:Panel ID="pnlRequestNewTown" runat="server" style="display:none">
    <asp:TextBox ID="txtRequestNewTown_TownName" runat="server" />
    <asp:LinkButton ID="lnkRequestNewTown_SendRequest" runat="server" Text="Send request" OnClick="lnkRequestNewTown_SendRequest_Click" />
  </asp:Panel>
  <act:ModalPopupExtender ID="mpeRequestNewTown" runat="server" TargetControlID="lnkRequestNewTown" PopupControlID="pnlRequestNewTown" />
</div>
