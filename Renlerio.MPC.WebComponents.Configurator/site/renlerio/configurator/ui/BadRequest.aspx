<%@ Page Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.BadRequest" %>
<% Response.StatusCode = 400; %>
<!DOCTYPE html>
<html>
<head id="pageHead" runat="server">
  <title>Bad Request</title>
</head>
<body>
  <form id="form1" runat="server">
    <div id="bodyContent" class="xCfg">
      <h1>Bad Request</h1>
      <div class="xERNotice">The request could not be processed: its parameters are missing or not valid for this page.
        Return to the application that opened the configurator and start again.</div>
    </div>
  </form>
</body>
</html>
