<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.LoadingSplash" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>LoadingSplash</title>
</head>
<body>
  <form id="form1" runat="server">
  </form>
</body>
</html>
