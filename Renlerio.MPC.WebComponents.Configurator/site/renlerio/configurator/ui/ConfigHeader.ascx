<%@ Control Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.Controls.ConfigHeader" %>
<asp:Literal ID="pageTitle" runat="server" />
