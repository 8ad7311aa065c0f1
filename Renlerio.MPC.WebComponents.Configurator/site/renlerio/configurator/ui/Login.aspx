<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.Login" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>Login</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:Image ID="imgLogo" runat="server" />
    <asp:Literal ID="litCopyright" runat="server" />
    <asp:Literal ID="litVersion" runat="server" />
    <asp:Literal ID="litLabelVersion" runat="server" />
    <asp:Literal ID="litIPAddressLabel" runat="server" />
    <asp:Literal ID="litIPAddress" runat="server" />
    <asp:Literal ID="litLabelUser" runat="server" />
    <asp:Literal ID="litUserName" runat="server" />
    <table><tr id="trLic01" runat="server"><td></td></tr></table>
  </form>
</body>
</html>
