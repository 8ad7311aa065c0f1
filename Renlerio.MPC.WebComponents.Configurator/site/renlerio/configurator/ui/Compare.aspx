<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.Compare" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>Compare</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="styles" runat="server" />
  </form>
</body>
</html>
