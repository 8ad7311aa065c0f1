/*
 * Delivers diagnostic and other messages to hub T clients in the current ASP.NET session's group.
 * Level-gated Send overloads compare against ExpSettings.Diagnostics.Level and forward to the
 * plain overloads. Those run the matching sendImpl method on a thread-pool thread through delegate
 * BeginInvoke and return at once. String content is wrapped in a StringMessage before
 * TargetedNotifier.Notify pushes it.
 */
using System;
using System.Web;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Messaging;
using Microsoft.AspNet.SignalR;

namespace Renlerio.MPC.WebComponents.Configurator.Hubs
{
  [CLSCompliant(false)]
  public class MessageChannel<T> : IMessageChannel where T : Hub
  {
    private readonly TargetedNotifier<T> _notifier;

    /// <summary>
    /// The session id is captured once here, so an instance stays tied to the session of the
    /// request that created it.
    /// </summary>
    public MessageChannel()
    {
      if (HttpContext.Current?.Session != null)
      {
        var expId = HttpContext.Current.Session.SessionID;
        _notifier = new TargetedNotifier<T>(expId);
      }
      else
        throw new InvalidOperationException("ASP.NET Session State is required to use a session-based MessageChannel.");
    }

    /// <summary>
    /// A message is sent only when its level does not exceed the configured level; with level 2
    /// configured, levels 0 to 2 pass and 3 is dropped.
    /// </summary>
    public void Send(int diagnosticLevel, string message, MessageType type = MessageType.Diagnostic)
    {
      if (ExpSettings.Diagnostics.Level >= diagnosticLevel)
        Send(message, type);
    }

    /// <summary>
    /// The delegate is not called here; its text is built later on the background thread by
    /// sendImpl_Func.
    /// </summary>
    public void Send(int diagnosticLevel, Func<string> message, MessageType type = MessageType.Diagnostic)
    {
      if (ExpSettings.Diagnostics.Level >= diagnosticLevel)
        Send(message, type);
    }

    public void Send(int diagnosticLevel, MessageBase message)
    {
      if (ExpSettings.Diagnostics.Level >= diagnosticLevel)
        Send(message);
    }

    public void Send(int diagnosticLevel, Func<MessageBase> message)
    {
      if (ExpSettings.Diagnostics.Level >= diagnosticLevel)
        Send(message);
    }

    public void Send(string message, MessageType type = MessageType.Diagnostic)
    {
      var messageDelegate = new MessageStringDelegateDirect(sendImpl_Direct);
      // The callback takes the delegate back from AsyncState and calls EndInvoke to finish the
      // asynchronous call; separate Send calls may run concurrently, so delivery order is not
      // guaranteed.
      messageDelegate.BeginInvoke(message, type, r =>
      {
        var d = (MessageStringDelegateDirect)r.AsyncState;
        d.EndInvoke(r);
      }, messageDelegate);
    }

    public void Send(MessageBase message)
    {
      var messageDelegate = new MessageBaseDelegateDirect(sendImpl_Direct);
      messageDelegate.BeginInvoke(message, r =>
      {
        var d = (MessageBaseDelegateDirect)r.AsyncState;
        d.EndInvoke(r);
      }, messageDelegate);
    }

    public void Send(Func<string> message, MessageType type = MessageType.Diagnostic)
    {
      var messageDelegate = new MessageStringDelegateFunc(sendImpl_Func);
      messageDelegate.BeginInvoke(message, type, r =>
      {
        var d = (MessageStringDelegateFunc)r.AsyncState;
        d.EndInvoke(r);
      }, messageDelegate);
    }

    public void Send(Func<MessageBase> message)
    {
      var messageDelegate = new MessageBaseDelegateFunc(sendImpl_Func);
      messageDelegate.BeginInvoke(message, r =>
      {
        var d = (MessageBaseDelegateFunc)r.AsyncState;
        d.EndInvoke(r);
      }, messageDelegate);
    }

    #region Implementation

    /// <summary>
    /// These delegate types give BeginInvoke signatures matching each sendImpl overload.
    /// </summary>
    private delegate void MessageBaseDelegateDirect(MessageBase msg);

    private delegate void MessageBaseDelegateFunc(Func<MessageBase> msg);

    private delegate void MessageStringDelegateDirect(string msg, MessageType type);

    private delegate void MessageStringDelegateFunc(Func<string> msg, MessageType type);

    private void sendImpl_Direct(string message, MessageType type = MessageType.Diagnostic)
    {
      var stringMessage = new StringMessage
      {
        Content = message,
        Type = type
      };

      _notifier.Notify(stringMessage);
    }

    private void sendImpl_Direct(MessageBase message) => _notifier.Notify(message);

    private void sendImpl_Func(Func<string> message, MessageType type = MessageType.Diagnostic)
    {
      var stringMessage = new StringMessage
      {
        Content = message(),
        Type = type
      };

      _notifier.Notify(stringMessage);
    }

    private void sendImpl_Func(Func<MessageBase> message) => _notifier.Notify(message());

    #endregion
  }
}
