/*
 * Sends string messages, tagged with a source name, to two channels: diagnostic output for Info
 * and Error, and the client channel for Phase, Step and StepError. Each public method wraps the
 * caller's message function in a StringMessage built by getMessage. Send picks one of these
 * methods from a MessageType, using the level-aware overloads when a diagnostic level is given.
 * The public constructor takes its channels from MessageHelper, and CreateForExtension reuses the
 * same channel instances under the source "Extension".
 */
using System;
using Renlerio.Common.Channels.ConfigState;
using Renlerio.Common.Messaging;

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>Holds a set of <see cref="IMessageChannel"/> implementation instances as properties for use by <see cref="WebIntegratorContext"/> and <see cref="IWebIntegrator"/> implementations.</summary>
    public sealed class WebIntegratorMessageChannels
    {
        /// <summary>
        /// Fixed at construction and shared with every instance made by CreateForExtension.
        /// </summary>
        private readonly IMessageChannel _diagOutputChannel;
        private readonly IMessageChannel _clientChannel;
        private readonly IConfigStateChannel _configStateChannel;
        /// <summary>
        /// Stamped as Source on every message this instance sends.
        /// </summary>
        private readonly string _source;

        /// <summary>
        /// Channels are fetched from MessageHelper each time an instance is built this way.
        /// </summary>
        public WebIntegratorMessageChannels(string source)
            : this(MessageHelper.GetDiagOutputChannel(), MessageHelper.GetClientChannel(), MessageHelper.GetConfigStateChannel(), source)
        { }

        private WebIntegratorMessageChannels(IMessageChannel diagOutput, IMessageChannel client, IConfigStateChannel configState, string source)
        {
            _diagOutputChannel = diagOutput;
            _clientChannel = client;
            _configStateChannel = configState;
            _source = source;
        }

        public WebIntegratorMessageChannels CreateForExtension()
        {
            // Only the source differs from the parent instance.
            return new WebIntegratorMessageChannels(_diagOutputChannel, _clientChannel, _configStateChannel, "Extension");
        }

        public void DiagOutputInfo(Func<string> fnGetMessage)
        {
            // The caller's function runs inside the lambda given to Send, so the message text is
            // produced only if the channel invokes it.
            _diagOutputChannel.Send(() => getMessage(fnGetMessage, MessageType.Info));
        }

        public void DiagOutputInfo(int diagnosticLevel, Func<string> fnGetMessage)
        {
            // The level is handed to the channel together with the same deferred message.
            _diagOutputChannel.Send(diagnosticLevel, () => getMessage(fnGetMessage, MessageType.Info));
        }

        public void DiagOutputError(Func<string> fnGetMessage)
        {
            _diagOutputChannel.Send(() => getMessage(fnGetMessage, MessageType.Error));
        }

        public void DiagOutputError(int diagnosticLevel, Func<string> fnGetMessage)
        {
            _diagOutputChannel.Send(diagnosticLevel, () => getMessage(fnGetMessage, MessageType.Error));
        }

        public void ClientPhase(Func<string> fnGetMessage)
        {
            _clientChannel.Send(() => getMessage(fnGetMessage, MessageType.Phase));
        }

        public void ClientPhase(int diagnosticLevel, Func<string> fnGetMessage)
        {
            _clientChannel.Send(diagnosticLevel, () => getMessage(fnGetMessage, MessageType.Phase));
        }

        public void ClientStep(Func<string> fnGetMessage)
        {
            _clientChannel.Send(() => getMessage(fnGetMessage, MessageType.Step));
        }

        public void ClientStep(int diagnosticLevel, Func<string> fnGetMessage)
        {
            _clientChannel.Send(diagnosticLevel, () => getMessage(fnGetMessage, MessageType.Step));
        }

        public void ClientStepError(Func<string> fnGetMessage)
        {
            _clientChannel.Send(() => getMessage(fnGetMessage, MessageType.StepError));
        }

        public void ClientStepError(int diagnosticLevel, Func<string> fnGetMessage)
        {
            _clientChannel.Send(diagnosticLevel, () => getMessage(fnGetMessage, MessageType.StepError));
        }

        /// <summary>
        /// A null diagnosticLevel sends unconditionally, and a value routes to the level-aware
        /// overload. Example: Send(MessageType.Step, f) calls ClientStep(f), while
        /// Send(MessageType.Step, f, 2) calls ClientStep(2, f).
        /// </summary>
        public void Send(MessageType messageType, Func<string> fnGetMessage, int? diagnosticLevel = default(int?))
        {
            if (diagnosticLevel == null)
            {
                sendMessage(messageType, fnGetMessage);
            }
            else
                sendMessageIf(diagnosticLevel.Value, messageType, fnGetMessage);
        }

        /// <summary>
        /// Maps each type to its channel method. ActionPlan, RowStatus and ConfigurationSetState
        /// throw ArgumentException, and any other unmapped value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void sendMessage(MessageType messageType, Func<string> fnGetMessage)
        {
            switch (messageType)
            {
                case MessageType.Info:
                    DiagOutputInfo(fnGetMessage);
                    break;
                case MessageType.Error:
                    DiagOutputError(fnGetMessage);
                    break;
                case MessageType.Phase:
                    ClientPhase(fnGetMessage);
                    break;
                case MessageType.Step:
                    ClientStep(fnGetMessage);
                    break;
                case MessageType.StepError:
                    ClientStepError(fnGetMessage);
                    break;
                case MessageType.ActionPlan:
                case MessageType.RowStatus:
                case MessageType.ConfigurationSetState:
                    throw new ArgumentException("This message type is currently not supported.", nameof(messageType));
                default:
                    throw new ArgumentOutOfRangeException(nameof(messageType), messageType, "Unrecognized message type.");
            }
        }

        /// <summary>
        /// Uses the same mapping as sendMessage but passes the level through; the two switches must
        /// list the same types to behave alike.
        /// </summary>
        private void sendMessageIf(int diagnosticLevel, MessageType messageType, Func<string> fnGetMessage)
        {
            switch (messageType)
            {
                case MessageType.Info:
                    DiagOutputInfo(diagnosticLevel, fnGetMessage);
                    break;
                case MessageType.Error:
                    DiagOutputError(diagnosticLevel, fnGetMessage);
                    break;
                case MessageType.Phase:
                    ClientPhase(diagnosticLevel, fnGetMessage);
                    break;
                case MessageType.Step:
                    ClientStep(diagnosticLevel, fnGetMessage);
                    break;
                case MessageType.StepError:
                    ClientStepError(diagnosticLevel, fnGetMessage);
                    break;
                case MessageType.ActionPlan:
                case MessageType.RowStatus:
                case MessageType.ConfigurationSetState:
                    throw new ArgumentException("This message type is currently not supported.", nameof(messageType));
                default:
                    throw new ArgumentOutOfRangeException(nameof(messageType), messageType, "Unrecognized message type.");
            }
        }

        /// <summary>
        /// fn is invoked here, when the message is built, so an exception from it surfaces from
        /// whichever channel call builds the message.
        /// </summary>
        private StringMessage getMessage(Func<string> fn, MessageType type)
        {
            return new StringMessage
            {
                Type = type,
                Source = _source,
                Content = fn()
            };
        }
    }
}
