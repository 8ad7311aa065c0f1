<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.WebUploader" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>WebUploader</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="serverContent" runat="server" />
    <asp:PlaceHolder ID="jsonServerContent" runat="server" />
  </form>
</body>
</html>
