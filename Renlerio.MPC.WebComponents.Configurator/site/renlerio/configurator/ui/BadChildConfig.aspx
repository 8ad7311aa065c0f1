<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.BadChildConfig" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>BadChildConfig</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:Literal ID="litTitle" runat="server" />
    <asp:Literal ID="litContent" runat="server" />
  </form>
</body>
</html>
