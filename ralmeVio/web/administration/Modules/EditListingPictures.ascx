<%@ Control Language="C#" AutoEventWireup="true" Inherits="ralmeVio.Administration.EditListingPictures" %>
<%@ Register Assembly="stubs" Namespace="darrenjohnstone.net.FileUpload" TagPrefix="dj" %>
<div class="listing-pictures">
  <asp:Repeater ID="rptPictures" runat="server">
    <ItemTemplate>
      <asp:LinkButton ID="lnkSelect" runat="server" CommandArgument='<%# Eval("Id") %>' OnCommand="lnkSelect_Command"><img src='<%# Eval("Src") %>' alt='<%# Eval("Description") %>' width="120" /></asp:LinkButton>
    </ItemTemplate>
  </asp:Repeater>
  <div>
    <asp:Image ID="mainImage" runat="server" Width="320" />
    <div>Title <asp:Label ID="lblTitle" runat="server" /> Weight <asp:Label ID="lblWeight" runat="server" /></div>
    <div>Description <asp:TextBox ID="txtDescription" runat="server" /></div>
    <asp:Button ID="butChangeDescription" runat="server" Text="Change description" OnClick="butChangeDescription_Click" />
    <asp:Button ID="butMoveBackward" runat="server" Text="Move back" OnClick="butMoveBackward_Click" />
    <asp:Button ID="butMoveForward" runat="server" Text="Move forward" OnClick="butMoveForward_Click" />
    <asp:Button ID="butSetAsDefault" runat="server" Text="Set as main picture" OnClick="butSetAsDefault_Click" />
    <asp:Button ID="butShowOnline" runat="server" Text="Hide" OnClick="butShowOnline_Click" />
    <asp:Button ID="butDelete" runat="server" Text="Delete" OnClick="butDelete_Click" />
  </div>
  <div>
    New picture <dj:DJFileUpload ID="fuNewPicture" runat="server" FileExtensions=".jpg,.jpeg,.gif,.png" />
    <asp:Button ID="butAddNew" runat="server" Text="Add new" OnClick="butAddNew_Click" />
    <asp:Button ID="butChangeExistent" runat="server" Text="Replace" OnClick="butChangeExistent_Click" />
  </div>
</div>
