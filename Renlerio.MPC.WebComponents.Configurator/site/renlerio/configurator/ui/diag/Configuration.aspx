<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.Diag.Configuration" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>Configuration</title>
</head>
<body>
  <form id="form1" runat="server">
  </form>
</body>
</html>
