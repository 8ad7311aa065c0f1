<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.ChildConfigHost" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>ChildConfigHost</title>
</head>
<body>
  <form id="form1" runat="server">
    <renlerio:ChildConfigSurface ID="config" runat="server" />
  </form>
</body>
</html>
