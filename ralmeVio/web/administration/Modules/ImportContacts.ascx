<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.AdministrationImportContacts" %>
<script runat="server">
    protected override void ShowImportButtonIfHasAccess()
    {
        btnImport.Visible = HasAccess(ralmeVio.CMS.PermissionLevel.Global | ralmeVio.CMS.PermissionLevel.Create);
        btnImportToAgent.Visible = btnImport.Visible && LoggedMemberSite != null;
    }

    protected override void butUploadUploaded(ralmeVio.Files.Data.Entities.UploadedFile uploadedFile)
    {
        lblMessage.Text = "Uploaded " + uploadedFile.FileName;
    }

    protected override void butUploadException(Exception exc)
    {
        lblMessage.Text = "The file could not be read: " + exc.Message;
    }

    protected override void ImportDataCSVHasRows(System.Data.DataTable dtImport)
    {
        pnlImport.Visible = true;
        rptImport.DataSource = dtImport;
        rptImport.DataBind();
    }

    protected override void ImportDataCSVNoRows(System.Data.DataTable dtNoImport)
    {
        pnlNoImport.Visible = true;
        rptNoImport.DataSource = dtNoImport;
        rptNoImport.DataBind();
    }

    protected override void HideImportPanel()
    {
        pnlImport.Visible = false;
    }

    protected override void HideNoImportPanel()
    {
        pnlNoImport.Visible = false;
    }

    protected override void ClearAfterImport()
    {
        pnlImport.Visible = false;
        pnlNoImport.Visible = false;
        lblMessage.Text = "Imported.";
    }
</script>
<div class="import-contacts">
  <div>
    <asp:FileUpload ID="fuContacts" runat="server" />
    <asp:Button ID="btnUpload" runat="server" Text="Upload" OnClick="btnUpload_Click" />
    <asp:Label ID="lblMessage" runat="server" />
  </div>
  <asp:Panel ID="pnlImport" runat="server" Visible="false">
    <asp:Repeater ID="rptImport" runat="server" OnItemDataBound="rptImport_ItemDataBound">
      <HeaderTemplate><table class="import"><tr><th></th><th>First Name</th><th>Last Name</th><th>Email</th><th>Group</th><th>Agent</th></tr></HeaderTemplate>
      <ItemTemplate>
        <tr>
          <td><asp:CheckBox ID="chkImport" runat="server" AutoPostBack="true" OnCheckedChanged="chkImport_CheckedChanged" /></td>
          <td><%# Eval("[First Name]") %></td>
          <td><%# Eval("[Last Name]") %></td>
          <td><%# Eval("Email") %></td>
          <td><%# Eval("Group") %></td>
          <td><%# Eval("Agent") %></td>
        </tr>
      </ItemTemplate>
      <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
    <asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" />
    <asp:Button ID="btnImportToAgent" runat="server" Text="Import to me" OnClick="btnImportToAgent_Click" />
  </asp:Panel>
  <asp:Panel ID="pnlNoImport" runat="server" Visible="false">
    <asp:Repeater ID="rptNoImport" runat="server">
      <HeaderTemplate><table class="no-import"><tr><th>Row</th><th>First Name</th><th>Last Name</th><th>Email</th><th>Error</th></tr></HeaderTemplate>
      <ItemTemplate>
        <tr>
          <td><%# Eval("RowNumber") %></td>
          <td><%# Eval("[First Name]") %></td>
          <td><%# Eval("[Last Name]") %></td>
          <td><%# Eval("Email") %></td>
          <td><%# Eval("Error") %></td>
        </tr>
      </ItemTemplate>
      <FooterTemplate></table></FooterTemplate>
    </asp:Repeater>
  </asp:Panel>
</div>
