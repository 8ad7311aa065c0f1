<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.BadRequest" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>BadRequest</title>
</head>
<body>
  <form id="form1" runat="server">
  </form>
</body>
</html>
