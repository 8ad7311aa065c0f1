<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.LicenseWarning" %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>LicenseWarning</title>
</head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="content" runat="server" />
    <asp:Image ID="imgLogo" runat="server" />
    <asp:Literal ID="litCompanyName" runat="server" />
    <asp:Literal ID="litCopyright" runat="server" />
    <asp:Literal ID="litLabelLicensedTo" runat="server" />
    <asp:Literal ID="litLicenseWarning" runat="server" />
    <asp:Literal ID="litLicenseInfo" runat="server" />
  </form>
</body>
</html>
