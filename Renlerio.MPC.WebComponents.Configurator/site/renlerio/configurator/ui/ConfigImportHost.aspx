<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.ConfigImportHost" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>ConfigImportHost</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="styleContent" runat="server" />
    <asp:PlaceHolder ID="tabControl" runat="server" />
  </form>
</body>
</html>
