<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.QuickView" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>QuickView</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="content" runat="server" />
  </form>
</body>
</html>
