<%@ Control Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.AccessDenied" %>
<asp:Literal ID="pageTitle" runat="server" />
<div class="xMsg"><%= OutputString("ACCESSDENIED_CAP") %></div>
