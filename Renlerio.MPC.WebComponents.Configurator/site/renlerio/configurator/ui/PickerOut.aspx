<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.POCategory" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>PickerOut</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:Literal ID="uiStyleLink" runat="server" />
    <asp:Literal ID="litScript" runat="server" />
  </form>
</body>
</html>
