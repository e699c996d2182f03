using System;

using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
using torneTec.Veos.Common.Libraries.BuilderCore.Preferences;
using torneTec.Veos.Common.Libraries.BuilderTypes.Preferences;
using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderCore
{
    /// <summary>
    /// The main class for the torneTec.Veos.Common.Libraries.BuilderCore support library.
    /// While the BuilderTypes library is used to share type information, this library is the point to access most of the features offered by this library.
    /// </summary>
    public sealed class BuilderCore
    {
        #region Singleton implementation

        /// <summary>
        /// Thread Safe static Singleton instance
        /// </summary>
        private static BuilderCore instance;

        /// <summary>
        /// Guards the lazy creation in Default, so callers racing on first access still share one
        /// instance.
        /// </summary>
        private static readonly object Syncroot = new object();

        /// <summary>
        /// Gets the default instance of the main torneTec.Veos.Common.Libraries.BuilderCore support library.
        /// </summary>
        /// <returns>An instance of the '<see cref="BuilderCore"/>' class</returns>
        public static BuilderCore Default
        {
            get
            {
                // The lock is taken on every read of Default, not only on the first one.
                lock (Syncroot)
                {
                    if (instance == null)
                    {
                        // The forwarder's own constructor leaves InterceptRegularMessages false.
                        // Only the instance handed out here turns it on, and the private
                        // constructor means this is the only instance.
                        instance = new BuilderCore { MessageForwarder = { InterceptRegularMessages = true } };
                    }
                    return instance;
                }
            }
        }

        #endregion

        #region MessageForwarder

        /// <summary>
        /// Gets the message forwarder.
        /// </summary>
        /// <value>
        /// The message forwarder.
        /// </value>
        public IMessageForwarder MessageForwarder { get; private set; }

        #endregion

        #region Message submission related members

        /// <summary>
        /// The event submitting a message which is interpreted by the master project/solution.
        /// </summary>
        private SubmitMessageEventHandler _submitMessageEvent;

        /// <summary>
        /// Add or remove the value of the SubmitEventHandler to the existing list.
        /// </summary>
        /// <value>
        /// The SubmitEventHandler value.
        /// </value>
        public event SubmitMessageEventHandler SubmitMessageEvent
        {
            add
            {
                // Lock-free subscribe. Delegates are immutable, so Combine builds a new list.
                // CompareExchange stores it only if the field still holds the list that was read.
                // Otherwise the loop retries with the newer list, so a concurrent add or remove is
                // never lost.
                SubmitMessageEventHandler oldValue;
                SubmitMessageEventHandler newValue = _submitMessageEvent;
                do
                {
                    oldValue = newValue;
                    SubmitMessageEventHandler updatedValue = (SubmitMessageEventHandler) Delegate.Combine(oldValue, value);
                    newValue = System.Threading.Interlocked.CompareExchange(ref _submitMessageEvent, updatedValue, oldValue);
                }
                while (newValue != oldValue);
            }

            remove
            {
                // Same retry loop as add. Removing the last handler makes Delegate.Remove return
                // null, and HasMessageSubmissionEvent then reports false. Removing a handler that
                // was never added leaves the list unchanged and ends after one pass.
                SubmitMessageEventHandler oldValue;
                SubmitMessageEventHandler newValue = _submitMessageEvent;
                do
                {
                    oldValue = newValue;
                    SubmitMessageEventHandler updatedValue = (SubmitMessageEventHandler) Delegate.Remove(oldValue, value);
                    newValue = System.Threading.Interlocked.CompareExchange(ref _submitMessageEvent, updatedValue, oldValue);
                }
                while (newValue != oldValue);
            }
        }

        #endregion

        #region Preferences

        /// <summary>
        /// Gets the preference object which contains the settings for the Library Creation Process.
        /// </summary>
        /// <value>
        /// The preferences for the Library Creation Process.
        /// </value>
        public IGenerationBuildPreferences Preferences { get; private set; }

        #endregion

        #region OutputInformation

        /// <summary>
        /// A method of this delegate type is used to wire up the BuilderCore logging output to an output window
        /// </summary>
        /// <param name="textToWrite">text to write to the output</param>
        public delegate void TextWriterDelegate(string textToWrite);
        
        /// <summary>
        /// Gets or sets the message output for the library to create.
        /// The Output logging method must be of corresponding parameter type "(string)textLine".
        /// </summary>
        /// <remarks>
        /// If null, no output is written.
        /// </remarks>
        public TextWriterDelegate OutputMethod { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="BuilderCore"/> class from being created.
        /// </summary>
        private BuilderCore()
        {
            // Initialize instance members required all the time
            this.MessageForwarder = new MessageForwarder();
            this.Preferences = new GenerationBuildPreferences();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Use this method to notify BuilderCore about all messages communicated by a modules that might be referenced by the model.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="messageType">Specifies, whether the message type is related to building the one function project defining the DataDictionary object, or a regular submission</param>
        /// <returns><see cref="String.Empty"/> in case the message is not intercepted or not submitted, otherwise the submitted message text.</returns>
        public string InterceptExternalMessage(IOffSimRawMessage message, OffSimMessageType messageType)
        {
            // Only handle messages from outside of BuilderCore when regular messages are intercepted
            if (this.MessageForwarder.InterceptRegularMessages)
            {
                // Returns the submitted message text, or an empty string when nothing was
                // submitted.
                return this.OnExternalMessageSubmitted(message, messageType);
            }

            return string.Empty;
        }

        #region TextWriterDelegate event related methods

        /// <summary>
        /// Writes the given line of text prefixed by the module name to the <see cref="OutputMethod"/> and appends a new line unless
        /// the text already contains a new line at it's end or appendNewLineAutomatically is <see langword="false"/>.
        /// </summary>
        /// <param name="moduleName">The name of the module writing this line.</param>
        /// <param name="textLine">The text to write to the project's output.</param>
        /// <param name="appendNewLineAutomatically">If <see langword="true"/> (default), a line ending is automatically added at
        /// the end of the text if it does not already end with a line ending.</param>
        public void WriteLineToOutput(string moduleName, string textLine, bool appendNewLineAutomatically = true)
        {
            if (this.OutputMethod != null)
            {
                // A null module name becomes empty, and the name is trimmed. For example, "  Gen "
                // and "done" give "Gen : done". The line-ending test below looks only at textLine,
                // which is what ends the formatted string.
                this.OutputMethod.Invoke(string.Format("{0} : {1}", (moduleName ?? string.Empty).Trim(),  textLine));

                if (appendNewLineAutomatically)
                {
                    // IsNullOrWhiteSpace is checked first, so a null textLine never reaches
                    // EndsWith. It also means a text that is only Environment.NewLine still gets a
                    // second line ending.
                    if (string.IsNullOrWhiteSpace(textLine) || !textLine.EndsWith(Environment.NewLine))
                    {
                        this.OutputMethod.Invoke(Environment.NewLine);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the given line of text to the <see cref="OutputMethod"/> and appends a new line unless
        /// the text already contains a new line at it's end or appendNewLineAutomatically is <see langword="false"/>.
        /// </summary>
        /// <param name="textLine">The text to write to the project's output.</param>
        /// <param name="appendNewLineAutomatically">If <see langword="true"/> (default), a line ending is automatically added at
        /// the end of the text if it does not already end with a line ending.</param>
        public void WriteLineToOutput(string textLine, bool appendNewLineAutomatically = true)
        {
            if (this.OutputMethod != null)
            {
                // textLine is passed on unchanged, including null.
                this.OutputMethod.Invoke(textLine);

                if (appendNewLineAutomatically)
                {
                    // Same rule as the overload with a module name: null or whitespace text always
                    // gets a line ending appended.
                    if (string.IsNullOrWhiteSpace(textLine) || !textLine.EndsWith(Environment.NewLine))
                    {
                        this.OutputMethod.Invoke(Environment.NewLine);
                    }
                }
            }
        }

        /// <summary>
        /// Writes an empty string to the <see cref="OutputMethod"/>.
        /// </summary>
        public void WriteLineToOutput()
        {
            if (this.OutputMethod != null)
            {
                // No line ending is appended here, unlike the other overloads.
                this.OutputMethod.Invoke(string.Empty);
            }
        } 

        #endregion

        #endregion

        #region Internal Methods

        /// <summary>
        /// Used to submit the message to the master process.
        /// </summary>
        /// <param name="message">The message to submit.</param>
        /// <param name="submissionType">Specifies, whether the message type is related to building the one function project defining the DataDictionary object, or a regular submission</param>
        /// <returns>The result of the event if the message event is available, String.Empty otherwise.</returns>
        internal string SubmitMessage(IBuilderMessage message, OffSimMessageType submissionType)
        {
            // Copied to a local first, so a concurrent unsubscribe between the null check and the
            // call cannot leave a null to invoke. With several handlers, the value returned is the
            // one from the last handler called.
            SubmitMessageEventHandler submitMessageEvent = this._submitMessageEvent;
            if (submitMessageEvent != null)
            {
                // The message may be null; RemoveContext in the forwarder submits null with
                // MessageContextParent.
                return submitMessageEvent.Invoke(message, submissionType);
            }

            return string.Empty;
        }

        /// <summary>
        /// Specifies whether <see cref="SubmitMessageEvent"/> is set.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if <see cref="SubmitMessageEvent"/> is set; otherwise, <see langword="false"/>.
        /// </value>
        internal bool HasMessageSubmissionEvent
        {
            get
            {
                return this._submitMessageEvent != null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Wraps the external message into an <see cref="ExternalMessageAdapter"/> object and analyses the <paramref name="messageType" />
        ///  parameter to be managed as a regular or a message to mark the change of the context.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="messageType">Specifies, whether the message type is related to building the one function project defining the DataDictionary object, or a regular submission.</param>
        /// <returns><see cref="string.Empty"/> in case the given message is not submitted, otherwise the submitted message text.</returns>
        private string OnExternalMessageSubmitted(IOffSimRawMessage message, OffSimMessageType messageType)
        {
            // Messages that already implement IBuilderMessage are ignored and yield an empty
            // string. Only raw external messages get wrapped below.
            if (message is IBuilderMessage)
            {
                return string.Empty; // Do not handle a BuilderMessage
            }
            
            #region Handle Merged messages

            if (message != null)
            {
                ISubmittedMessage submittedMessage;

                #region Merge messages with the active context

                // The forwarder does not pass an ExternalMessageAdapter on to SubmitMessageEvent.
                // Intercepted messages are recorded in the context tree and raised through
                // MessageSubmitted, but are not sent back out.
                IBuilderMessage messageToSubmit = new ExternalMessageAdapter(message);

                switch (messageType)
                {
                    case OffSimMessageType.NewRootMessage:
                        submittedMessage = messageToSubmit.SubmitWithContext(true);

                        break;

                    case OffSimMessageType.RegularMessage:
                        submittedMessage = messageToSubmit.Submit();

                        break;

                    case OffSimMessageType.MessageContextParent:
                        // The message itself is dropped for this type. Only the current context is
                        // left, and an empty string is returned.
                        this.MessageForwarder.RemoveContext();
                        submittedMessage = null;

                        break;

                    case OffSimMessageType.NewCurrentMessage:
                        submittedMessage = messageToSubmit.SubmitWithContext(false);

                        break;
                    // Any other message type is neither submitted nor changes the context.
                    default:
                        submittedMessage = null;

                        break;
                }

                if (submittedMessage != null)
                {
                    return submittedMessage.MessageText;
                }

                #endregion
            }
            else if (messageType == OffSimMessageType.MessageContextParent)
            {
                // message == null and messageType == RemoveContext
                // => remove context
                this.MessageForwarder.RemoveContext();
                // A null message with any other type does nothing and also returns an empty
                // string.
                return string.Empty;
            }

            #endregion

            return string.Empty;
        }
        #endregion

    }
}
