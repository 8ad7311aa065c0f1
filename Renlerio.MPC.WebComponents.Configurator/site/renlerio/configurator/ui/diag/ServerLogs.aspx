<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.Diag.ServerLogs" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>ServerLogs</title>
</head>
<body>
  <form id="form1" runat="server">
  </form>
</body>
</html>
