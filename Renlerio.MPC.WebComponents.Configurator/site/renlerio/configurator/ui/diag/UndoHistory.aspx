<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.Diag.UndoHistory" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>UndoHistory</title>
</head>
<body>
  <form id="form1" runat="server">
  </form>
</body>
</html>
