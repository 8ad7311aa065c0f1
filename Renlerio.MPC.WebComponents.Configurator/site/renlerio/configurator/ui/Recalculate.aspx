<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.Recalculate" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>Recalculate</title>
</head>
<body>
  <form id="form1" runat="server">
    <renlerio:CustomSurface ID="exp" runat="server">
      <ToolBar runat="server" />
      <Content runat="server">
        <asp:Literal ID="recalcContent" runat="server" />
      </Content>
    </renlerio:CustomSurface>
    <asp:PlaceHolder ID="serverGenScripts" runat="server" />
  </form>
</body>
</html>
