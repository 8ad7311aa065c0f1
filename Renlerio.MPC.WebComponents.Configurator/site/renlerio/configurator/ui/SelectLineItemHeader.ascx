<%@ Control Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.SelectLineItemHeader" %>
<asp:Literal ID="pageTitle" runat="server" />
