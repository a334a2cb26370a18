<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AddNewTowns" %>
<%@ Register Assembly="stubs" Namespace="AjaxControlToolkit" TagPrefix="act" %>
<div class="add-new-towns">
  <asp:LinkButton ID="lnkAddNewTowns" runat="server" Text="AddNewTowns" OnClick="lnkAddNewTowns_Click" />
  <asp:Panel ID="pnlPopupNewTowns" runat="server" style="display:none">
    
      <asp:Literal ID="ltPopupNewTownsTitle" runat="server" />
      <asp:Panel ID="pnlNewTowns_TownsList" runat="server"><asp:Repeater ID="rptPopupNewTowns" runat="server"><ItemTemplate><div><asp:CheckBox ID="chkNewTown" runat="server" Text='<%# Container.DataItem %>' /></div></ItemTemplate></asp:Repeater></asp:Panel>
      <asp:Panel ID="pnlNewTowns_NoTownsFound" runat="server" Visible="false">NoTownsFound</asp:Panel>
      <asp:LinkButton ID="lnkAddSelectedTowns" runat="server" Text="AddSelectedTowns" OnClick="lnkAddSelectedTowns_Click" />
      <asp:LinkButton ID="lnkPopupNewTownsClose" runat="server" Text="Close" OnClick="lnkPopupNewTownsClose_Click" />
    
  </asp:Panel>
  <act:ModalPopupExtender ID="mpeNewTowns" runat="server" TargetControlID="lnkAddNewTowns" PopupControlID="pnlPopupNewTowns" />
  <asp:HyperLink ID="lnkRequestNewTown" runat="server" NavigateUrl="#" Text="RequestNewTown" />
  <asp:Panel ID="pnlRequestNewTown" runat="server" style="display:none">
    <asp:TextBox ID="txtRequestNewTown_TownName" runat="server" />
    <asp:LinkButton ID="lnkRequestNewTown_SendRequest" runat="server" Text="SendRequest" OnClick="lnkRequestNewTown_SendRequest_Click" />
  </asp:Panel>
  <act:ModalPopupExtender ID="mpeRequestNewTown" runat="server" TargetControlID="lnkRequestNewTown" PopupControlID="pnlRequestNewTown" />
</div>
