<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.IntermediatePage" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>IntermediatePage</title>
</head>
<body>
  <form id="form1" runat="server">
  </form>
</body>
</html>
