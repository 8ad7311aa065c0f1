<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.Picker" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>Picker</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="content" runat="server" />
  </form>
</body>
</html>
