<%@ Control Language="C#" AutoEventWireup="true" Inherits="Renlerio.MPC.WebComponents.Configurator.UI.PleaseWait" %>
<%@ Register TagPrefix="ui" Namespace="Renlerio.MPC.WebComponents.Configurator.UI" Assembly="Renlerio.MPC.WebComponents.Configurator" %>
<ui:ProgressBox ID="pb" runat="server" />
