<%@ Control Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.ModelHeader" %>
<asp:Literal ID="pageTitle" runat="server" />
