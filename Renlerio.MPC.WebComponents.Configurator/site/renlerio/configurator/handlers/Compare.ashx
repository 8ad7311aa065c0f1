<%@ WebHandler Language="C#" Class="Renlerio.MPC.WebComponents.Configurator.Handlers.CompareHandler" %>
