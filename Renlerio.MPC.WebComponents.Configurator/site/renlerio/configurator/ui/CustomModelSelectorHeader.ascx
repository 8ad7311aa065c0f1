<%@ Control Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.CustomModelSelectorHeader" %>
<asp:Literal ID="pageTitle" runat="server" />
