<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.ConfigurationMsg" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>ConfigurationMsg</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:Panel ID="pnlAllMsgs" runat="server" />
    <asp:Panel ID="pnlOnlyErrMsgs" runat="server" />
  </form>
</body>
</html>
