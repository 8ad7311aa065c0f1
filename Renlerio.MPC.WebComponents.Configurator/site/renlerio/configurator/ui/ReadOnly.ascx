<%@ Control Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.ReadOnly" %>
<asp:Literal ID="pageTitle" runat="server" />
<div class="xMsg"><%= OutputString("READONLY_CAP") %></div>
