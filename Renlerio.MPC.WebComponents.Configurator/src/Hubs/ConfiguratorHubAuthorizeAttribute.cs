/*
 * Decides whether SignalR clients may connect to, and call methods on, the hubs it decorates, and
 * can log a detailed dump of each connection request. Connection requests go to
 * isRequestAuthorized, which accepts them all, and method calls are always allowed.
 */
using Renlerio.Common.Utility;

using System;
using System.Text;
using System.Web;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs
{
  /// <summary>
  /// This class handles authorizing incoming hub connections to the hubs it decorates.
  /// </summary>
  [CLSCompliant(false)]
  [AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
  public sealed class ConfiguratorHubAuthorizeAttribute : Attribute, IAuthorizeHubConnection, IAuthorizeHubMethodInvocation
  {
    /// <summary>
    /// This method controls acceptance or rejection of a connection request to the hub.
    /// </summary>
    /// <param name="hubDescriptor">descriptor of the hub being requested.</param>
    /// <param name="request">request being made.</param>
    /// <returns>True if access to the hub should be allowed, false if it should not.</returns>
    public bool AuthorizeHubConnection(HubDescriptor hubDescriptor, IRequest request)
    {
      // The report is passed as a delegate, so logRequest builds the text only if Log.WriteIf
      // invokes it at diagnostic level 3.
      Log.WriteIf(3, () => logRequest(hubDescriptor, request), "Real Time Server Notification");
      return isRequestAuthorized(request);
    }

    /// <summary>
    /// Returns true for every method invocation on a decorated hub, whatever the method.
    /// </summary>
    public bool AuthorizeHubMethodInvocation(IHubIncomingInvokerContext hubIncomingInvokerContext, bool appliesToMethod)
    {
      return true;
    }


    /// <summary>
    /// Always returns true, so every connection request to a decorated hub is accepted.
    /// </summary>
    private bool isRequestAuthorized(IRequest request)
    {
      return true;
    }
    

    
    /// <summary>
    /// Builds a plain-text report with the target hub name and local path, every OWIN environment
    /// entry (nulls shown as NULL), then the user's type and identity name; req.User and its
    /// Identity must not be null.
    /// </summary>
    private string logRequest(HubDescriptor hubDescriptor, IRequest req)
    {
      var builder = new StringBuilder();
      builder.AppendLine("Incoming connection request.");
      builder.AppendLine();
      builder.AppendLine("General");
      builder.AppendLine("----------------------------");
      // The -25 alignment left-justifies each label in a 25-character column, so "Target" is
      // padded with 19 spaces before " : ".
      builder.AppendFormat("{0,-25} : {1}\r\n", "Target", hubDescriptor.Name);
      builder.AppendFormat("{0,-25} : {1}\r\n", "LocalPath", req.LocalPath);

      builder.AppendLine();
      builder.AppendLine("Request.Environment");
      builder.AppendLine("----------------------------");
      foreach (var item in req.Environment)
      {
        if (item.Value == null)
        {
          builder.AppendFormat("  {0,-25} : NULL\r\n", item.Key);
        }
        else
        {
          builder.AppendFormat("  {0,-25} : {1}\r\n", item.Key, item.Value.ToString());
        }
      }

      builder.AppendLine();
      builder.AppendLine("Request.User");
      builder.AppendLine("----------------------------");
      builder.AppendLine("  Type     : " + req.User.GetType().ToString());
      builder.AppendLine("  Identity : " + req.User.Identity.Name);

      return builder.ToString();
    }
  }
}
