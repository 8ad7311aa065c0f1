<%@ Control Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.SeriesHeader" %>
<asp:Literal ID="pageTitle" runat="server" />
