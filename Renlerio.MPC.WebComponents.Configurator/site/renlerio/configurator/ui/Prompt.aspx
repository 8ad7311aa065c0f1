<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.Prompt" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>Prompt</title>
</head>
<body>
  <form id="form1" runat="server">
  </form>
</body>
</html>
