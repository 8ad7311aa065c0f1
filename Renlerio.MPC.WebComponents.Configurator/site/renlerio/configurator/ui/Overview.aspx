<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.Overview" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>Overview</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="content" runat="server" />
    <asp:PlaceHolder ID="phMain" runat="server" />
  </form>
</body>
</html>
