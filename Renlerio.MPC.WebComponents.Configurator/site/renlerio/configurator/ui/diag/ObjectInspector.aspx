<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.Diag.ObjectInspector" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>ObjectInspector</title>
</head>
<body>
  <form id="form1" runat="server">
  </form>
</body>
</html>
