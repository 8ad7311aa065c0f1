<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.Maintenance" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>Maintenance</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:Literal ID="litMaintenanceNotice" runat="server" />
  </form>
</body>
</html>
