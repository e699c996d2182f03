using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Veos.Common.Libraries.BuilderTypes;
using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Messages
{
    /// <summary>
    /// Keeps submitted messages as a tree. currentContextParentMessage is the active context, and
    /// messageStack holds its enclosing contexts, with the oldest at the bottom. The active context
    /// itself is never on the stack until a newer context is opened.
    /// </summary>
    internal class MessageForwarder : IMessageForwarder
    {
        #region Fields

        private readonly Stack<SubmittedMessage> messageStack;
        private SubmittedMessage currentContextParentMessage;
        #endregion

        #region Construction

        internal MessageForwarder()
        {
            messageStack = new Stack<SubmittedMessage>();
            currentContextParentMessage = null;

            SuppressMessageForwarding = false;
            // Off by default; BuilderCore.Default switches it on for its instance.
            InterceptRegularMessages = false;
        }
        #endregion

        #region Public events

        /// <summary>
        /// Is fired when the message context changed after a given message was submitted.
        /// </summary>
        /// <remarks>
        /// The event can be used to interact with an UI, single-step e.g. on a case-by-case basis.
        /// The forwarder itself does not wait for user interaction or the end of any operation.
        /// </remarks>
        public event MessageContextChangedDelegate MessageContextChanged;

        /// <summary>
        /// Is fired when a message is sent to the <c>MessageForwarder</c>.
        /// </summary>
        /// <example>
        /// Say there is an application with an attached dialog. To display all messages on this dialog, the dialog must register
        /// the <code>MessageSubmitted</code> event and display it in the UI. To do that, handler of this event
        /// could look like the following:
        /// <code lang="C#">
        /// private void MessageSubmittedHandler(object sender, torneTec.Veos.Common.Libraries.BuilderTypes.Messages.ISubmittedMessage msg)
        /// {
        ///     TextBox msgBox = this.OutputTextBox;
        ///
        ///     String s = msg.Message.ParametersNative[0];
        ///     
        ///     if( msg.SubmitterKind == MessageSubmitterKind.ExternalLibrary )
        ///     {
        ///         s = Resources.STRING_MSGBOXPARAMETERPREFIX_HOST + " " + s;
        ///     }
        ///     else
        ///     {
        ///         s = Resources.STRING_MSGBOXPARAMETERPREFIX_LIB + " " + s;
        ///     }
        ///
        ///     if( msgBox.InvokeRequired )
        ///     {
        ///          msgBox.BeginInvoke( new MethodInvoker( delegate
        ///          {
        ///                msgBox.Text += s + Environment.NewLine;
        ///          } ) );
        ///     }
        ///     else
        ///     {
        ///          msgBox.Text += s + Environment.NewLine;
        ///     }
        /// }
        /// </code>
        /// </example>
        public event MessageSubmissionDelegate MessageSubmitted;

        /// <summary>
        /// Is fired when a message context left and was removed from the forwarder's stacktrace.
        /// </summary>
        /// <remarks>
        /// The event can be used to interact with an UI, single-step e.g. on a case-by-case basis.
        /// The forwarder itself does not wait for user interaction or the end of any operation.
        /// </remarks>
        public event MessageContextRemovedDelegate ContextRemoved;
        #endregion

        #region Public properties

        /// <summary>
        /// This instance will intercept all messages and prevent the forwarder from sending them.
        /// </summary>
        public bool SuppressMessageForwarding { get; set; }

        /// <summary>
        /// This instance adopts all messages.
        /// </summary>
        public bool InterceptRegularMessages { get; set; }
        #endregion

        #region Public methods

        /// <summary>
        /// Submits the message to the global message singleton.
        /// </summary>
        /// <param name="message">The message which will be submitted</param>
        /// <returns>
        /// Returns a submitted message instance containing the serialized message.
        /// </returns>
        public ISubmittedMessage Submit(IBuilderMessage message)
        {
            // A regular message becomes a child of the active context but does not change it.
            // Without an active context it has no parent.
            ISubmittedMessage submittedMessage = SubmitMessage(message, OffSimMessageType.RegularMessage);

            if (currentContextParentMessage != null)
            {
                currentContextParentMessage.AddChildMessage(submittedMessage);
            }

            // The context event is raised before the submission event, so handlers see the context
            // kind first.
            FireMessageContextChangedEvent(MessageContextKind.Normal);
            FireMessageSubmissionEvent(submittedMessage);

            return submittedMessage;
        }

        /// <summary>
        /// Sets the message context to the given message.
        /// </summary>
        /// <param name="message">The message which will be submitted and represent the context.</param>
        /// <remarks>
        /// If an existing context was set before this method will retain the old context and
        /// set the given message as the new <b>current</b> or <b>active</b> context, respectively.
        /// </remarks>
        /// <returns>Returns the submitted message instance.</returns>
        public ISubmittedMessage OpenNewContextAndSubmit(IBuilderMessage message)
        {
            SubmittedMessage submittedMessage = SubmitMessage(message, OffSimMessageType.NewCurrentMessage);

            if (currentContextParentMessage != null)
            {
                // The previous context is pushed before being replaced, so RemoveContext can pop
                // back to it. The new message also becomes its child. Without a previous context,
                // nothing is pushed and the new message starts at the top level.
                messageStack.Push(currentContextParentMessage);
                currentContextParentMessage.AddChildMessage(submittedMessage);
            }

            currentContextParentMessage = submittedMessage;
            FireMessageContextChangedEvent(MessageContextKind.NewContext);
            FireMessageSubmissionEvent(submittedMessage);

            return submittedMessage;
        }

        /// <summary>
        /// This method submits a given message and set the message as the new context's root message,
        /// so all old context will be removed from the forwarders internal stacktrace.
        /// </summary>
        /// <param name="message">The newly set context's root message</param>
        /// <remarks>
        /// Any existing contexts will be discarded, and the new context will represent the context's root node.
        /// </remarks>
        /// <returns>Returns the submitted message instance.</returns>
        public ISubmittedMessage SubmitAsRoot(IBuilderMessage message)
        {
            SubmittedMessage submittedMessage = SubmitMessage(message, OffSimMessageType.NewRootMessage);
            // All enclosing contexts are discarded, and the previous active context is not made
            // the parent of the new root.
            messageStack.Clear();
            currentContextParentMessage = submittedMessage;

            FireMessageContextChangedEvent(MessageContextKind.NewRootContext);
            FireMessageSubmissionEvent(submittedMessage);

            return submittedMessage;
        }

        /// <summary>
        /// Saves the current messaging context (root message and parent message).
        /// </summary>
        /// <returns>The saved messaging context.</returns>
        public IMessageForwarderContext SaveCurrentContext()
        {
            return new MessageForwarderContext(messageStack, currentContextParentMessage);
        }

        /// <summary>
        /// Restores a given message forwarder context.
        /// </summary>
        /// <param name="context">The context which must be restored.</param>
        public void RestoreMessageContext(IMessageForwarderContext context)
        {
            // A null context, or one whose messages are no longer on the stack, leaves everything
            // unchanged.
            if (context == null || CheckMessagesContainedInContext(context) == false)
            {
                return;
            }

            // The loop runs diff + 1 times. For example, with 3 entries on the stack and a saved
            // level of 1, the diff is 2 and RemoveContext is called three times. Equal levels
            // remove one context, and a negative diff removes none.
            long intendationLevelDiff = messageStack.Count - context.IntendationLevel;

            // Do something if the current intendation level differs from the
            // given intendation level.
            if (intendationLevelDiff != 0)
            {
                // Remove as many contexts as needed.
                for (long i = intendationLevelDiff; i >= 0; i--)
                {
                    RemoveContext();
                }
            }
            else
            {
                RemoveContext();
            }
        }

        /// <summary>
        /// Removes the context on top in the internal stacktrace of this forwarder instance.
        /// </summary>
        public void RemoveContext()
        {
            // Subscribers of BuilderCore.SubmitMessageEvent receive a null message with
            // MessageContextParent to learn that a context was left. The returned SubmittedMessage
            // is discarded.
            SubmitMessage(null, OffSimMessageType.MessageContextParent);

            // Remove context itself
            RemoveContextInternal();

            // Raised after the pop, so handlers already see the restored parent context.
            FireMessageContextChangedEvent(MessageContextKind.RemoveContext);
            FireMessageContextLeft();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Unlisted message types count as Normal.
        /// </summary>
        private static MessageContextKind DetermineMessageSubmissionContext(OffSimMessageType messageType)
        {
            MessageContextKind msgSubmissionKind = MessageContextKind.Normal;

            switch (messageType)
            {
                case OffSimMessageType.NewRootMessage:
                    msgSubmissionKind = MessageContextKind.NewRootContext;
                    break;
                case OffSimMessageType.NewCurrentMessage:
                    msgSubmissionKind = MessageContextKind.NewContext;
                    break;
                case OffSimMessageType.MessageContextParent:
                    msgSubmissionKind = MessageContextKind.RemoveContext;
                    break;
                case OffSimMessageType.RegularMessage:
                default:
                    msgSubmissionKind = MessageContextKind.Normal;
                    break;
            }

            return msgSubmissionKind;
        }

        private SubmittedMessage SubmitMessage(IBuilderMessage message, OffSimMessageType messageType)
        {
            string serializedMessage = String.Empty;

            // Messages that entered through BuilderCore.InterceptExternalMessage arrive as
            // ExternalMessageAdapter and are not passed back out. SuppressMessageForwarding blocks
            // every message. In both cases the serialized text stays empty, but the
            // SubmittedMessage is still created and the local events still fire.
            if (!(message is ExternalMessageAdapter) && !SuppressMessageForwarding)
            {
                // Always reports through the singleton, whichever BuilderCore owns this forwarder.
                if (BuilderCore.Default.HasMessageSubmissionEvent)
                {
                    serializedMessage = BuilderCore.Default.SubmitMessage(message, messageType);
                }
            }

            MessageContextKind messageSubmissionKind = DetermineMessageSubmissionContext(messageType);

            return new SubmittedMessage(message, serializedMessage, messageSubmissionKind);
        }

        private bool CheckMessagesContainedInContext(IMessageForwarderContext context)
        {
            //Check if the root message submitted earlier still exists:
            if (context.MessageForwarderRoot != null)
            {
                // Enumerating a Stack goes from top to bottom, so LastOrDefault is the oldest
                // entry. The saved root must still sit at the bottom.
                bool rootExists = context.MessageForwarderRoot == messageStack.LastOrDefault();
                if (rootExists == false)
                {
                    return false;
                }
            }

            //Check if the current node submitted earlier does still exist:
            if (context.CurrentNode != null)
            {
                // Uses the default equality comparer of SubmittedMessage.
                bool currentNodeExists = messageStack.Contains(context.CurrentNode);
                if (currentNodeExists == false)
                {
                    return false;
                }
            }

            return true;
        }

        private void FireMessageSubmissionEvent(ISubmittedMessage messageToSend)
        {
            // Copied to a local so a concurrent unsubscribe cannot null the field between the
            // check and the call.
            MessageSubmissionDelegate handler = MessageSubmitted;
            if (handler != null)
            {
                handler(this, messageToSend);
            }
        }

        private void FireMessageContextChangedEvent(MessageContextKind context)
        {
            MessageContextChangedDelegate handler = MessageContextChanged;
            if (handler != null)
            {
                handler(this, context);
            }
        }

        private void FireMessageContextLeft()
        {
            MessageContextRemovedDelegate handler = ContextRemoved;
            if (handler != null)
            {
                handler(this);
            }
        }

        private void RemoveContextInternal()
        {
            // With an empty stack there is no enclosing context, so the active context becomes
            // null. Removing more contexts than were opened leaves it null without failing.
            if ( messageStack.Any() )
            {
                currentContextParentMessage = messageStack.Pop();
            }
            else
            {
                currentContextParentMessage = null;
            }
        }
        #endregion
    }
}
