<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.ErrorView" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>ErrorView</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:Literal ID="litBanner" runat="server" />
    <asp:Literal ID="litErrorMessage" runat="server" />
    <asp:Repeater ID="rptErrorStack" runat="server"><ItemTemplate><div class="xERItem"><b><%# Eval("Type") %></b>: <%# Eval("Message") %><pre><%# Eval("StackTrace") %></pre></div></ItemTemplate></asp:Repeater>
    <asp:Literal ID="litRequestUrl" runat="server" />
    <table class="xERInfo">
      <asp:Repeater ID="rptServerInfo" runat="server"><ItemTemplate><tr><td><%# Eval("Name") %></td><td><%# Eval("Value") %></td></tr></ItemTemplate></asp:Repeater>
    </table>
    <table class="xERInfo">
      <asp:Repeater ID="rptClientInfo" runat="server"><ItemTemplate><tr><td><%# Eval("Name") %></td><td><%# Eval("Value") %></td></tr></ItemTemplate></asp:Repeater>
    </table>
    <table class="xERInfo">
      <asp:Repeater ID="rptUserInfo" runat="server"><ItemTemplate><tr><td><%# Eval("Name") %></td><td><%# Eval("Value") %></td></tr></ItemTemplate></asp:Repeater>
    </table>
    <table class="xERInfo">
      <asp:Repeater ID="rptContextProperties" runat="server"><ItemTemplate><tr><td><%# Eval("Name") %></td><td><%# Eval("Value") %></td></tr></ItemTemplate></asp:Repeater>
    </table>
    <table class="xERInfo">
      <asp:Repeater ID="rptServerVariables" runat="server"><ItemTemplate><tr><td><%# Eval("Name") %></td><td><%# Eval("Value") %></td></tr></ItemTemplate></asp:Repeater>
    </table>
    <table class="xERInfo">
      <asp:Repeater ID="rptAssemblies" runat="server"><ItemTemplate><tr><td><%# Eval("Name") %></td><td><%# Eval("Value") %></td></tr></ItemTemplate></asp:Repeater>
    </table>
  </form>
</body>
</html>
