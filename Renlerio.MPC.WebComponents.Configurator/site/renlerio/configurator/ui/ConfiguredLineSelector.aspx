<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.ConfiguredLineSelector" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>ConfiguredLineSelector</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="StyleContent" runat="server" />
  </form>
</body>
</html>
