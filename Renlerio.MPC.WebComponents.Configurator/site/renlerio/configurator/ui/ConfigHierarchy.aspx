<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.ConfigHierarchy" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>ConfigHierarchy</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:Panel ID="pnlContent" runat="server" />
  </form>
</body>
</html>
