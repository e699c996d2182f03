using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Messages
{
    /// <summary>
    /// A <c>RawBuilderMessage</c> instance represents a non localized and non translated message which will be submitted via the <c>MessageForwarder</c>.
    /// </summary>
    /// <remarks>
    /// You can use derived classes from <c>RawBuilderMessage</c> which may effect the localization
    /// of your message (e.g. the <see cref="LoggingFinishedMessage"/> class effects localization in the EE dialog).
    /// Use the appropriate static methods on the <c>MessageForwarder</c>, e.g.:
    /// <code lang="C#">
    /// //This snippet sends a message into context of another message:
    /// msg1.Submit();
    /// msg2.SubmitWithContext();
    /// msg3.Submit();
    /// 
    /// torneTec.Veos.Common.Libraries.BuilderCore.BuilderCore.Default.MessageForwarder.RemoveContext();
    /// </code>
    /// which is readable like this in the EE dialog:
    /// <code lang="none">
    /// msg1
    /// msg2
    ///   msg3
    /// </code>
    /// <code lang="C#">
    /// //This snippet submits a message as context parent (like OperationStarted and
    /// //OperationFinished messages):
    /// msg4.SubmitAndRemoveContext();
    /// msg5.SubmitAndRemoveContext();
    /// </code>
    /// result:
    /// <code lang="none">
    /// msg1
    /// msg2
    ///   msg3
    /// msg4
    /// msg5
    /// </code>
    /// <code lang="C#">
    /// //This snippet will move the message msg8 into context of msg7:
    /// msg6.Submit();
    /// msg7.SubmitWithContext();
    /// msg8.Submit();
    /// </code>
    /// result:
    /// <code lang="none">
    /// msg1
    /// msg2
    ///   msg3
    /// msg4
    /// msg5
    /// msg6
    /// msg7
    ///   msg8
    /// </code>
    /// <b>Warning:</b> Be aware to manage context switches correctly. A context parent message (submitted via
    /// the method <code>SubmitAndRemoveContext</code>) should be submitted at the start of an operation and
    /// context should not be changed before the end of message context operation.
    /// </remarks>
    public abstract class RawBuilderMessage : IBuilderMessage
    {
        #region Members

        /// <summary>
        /// Created once in the constructor and never replaced; Parameters and ParametersNative
        /// expose this same list, so a change made through either one shows in both.
        /// </summary>
        private readonly List<IOffSimParameterListItem> parameters;
        private DialogFormat dialogFormat;
        private int mainModuleNumber;
        private int messageCode;
        private string moduleName;
        private Severity severity;
        private int subModuleNumber;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the kind of Error or Information dialog
        /// </summary>
        public DialogFormat DialogFormat
        {
            get
            {
                return dialogFormat;
            }

            // Only derived classes set these values; every other caller can only read them.
            protected set
            {
                dialogFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets the main code part of the message.
        /// </summary>
        public int MainModuleNumber
        {
            get
            {
                return mainModuleNumber;
            }

            protected set
            {
                mainModuleNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the code number of the message
        /// </summary>
        public int MessageCode
        {
            get
            {
                return messageCode;
            }

            protected set
            {
                messageCode = value;
            }
        }

        /// <summary>
        /// Gets or sets the logical name of the BuilderCore library.
        /// </summary>
        public string ModuleName
        {
            get
            {
                return moduleName;
            }

            protected set
            {
                moduleName = value;
            }
        }

        /// <summary>
        /// Gets the list of parameters of the message.
        /// </summary>
        public IList<IOffSimParameterListItem> Parameters
        {
            get
            {
                return parameters;
            }
        }

        /// <summary>
        /// Gets a non strongly typed list of parameters of the message.
        /// </summary>
        public IList ParametersNative
        {
            get
            {
                // This is the same list as Parameters; adding an object through this non-generic
                // view throws ArgumentException unless it is an IOffSimParameterListItem.
                return parameters;
            }
        }

        /// <summary>
        /// Gets or sets the message's severity.
        /// </summary>
        public Severity Severity
        {
            get
            {
                return severity;
            }

            protected set
            {
                severity = value;
            }
        }

        /// <summary>
        /// Gets or sets the sub code part of the message.
        /// </summary>
        public int SubModuleNumber
        {
            get
            {
                return subModuleNumber;
            }

            protected set
            {
                subModuleNumber = value;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RawBuilderMessage"/> class.
        /// </summary>
        /// <param name="severity">The severity of the message.</param>
        public RawBuilderMessage(Severity severity)
        {
            // The list is created first so that derived constructors can add parameters to it.
            parameters = new List<IOffSimParameterListItem>();
            Severity = severity;
        }

        #region Methods

        /// <summary>
        /// Removes the current message context in the <c>MessageForwarder</c> if there is one.
        /// </summary>
        public static void RemoveContext()
        {
            IMessageForwarder messaging = BuilderCore.Default.MessageForwarder;

            // Without a forwarder there is no context to remove, and the call does nothing.
            if (messaging != null)
            {
                messaging.RemoveContext();
            }
        }

        /// <summary>
        /// Submits this message to the global <c>MessageForwarder</c>.
        /// </summary>
        /// <returns>Returns a submitted message instance if a
        /// <c>MessageSubmitted</c> event is registered; <c>null</c> otherwise.</returns>
        public ISubmittedMessage Submit()
        {
            IMessageForwarder messaging = BuilderCore.Default.MessageForwarder;

            // A forwarder takes precedence; the event path is used only when no forwarder is set.
            if (messaging != null)
            {
                return messaging.Submit(this);
            }

            if (BuilderCore.Default.HasMessageSubmissionEvent)
            {
                return new SubmittedMessage(this,
                                            BuilderCore.Default.SubmitMessage(this, OffSimMessageType.RegularMessage),
                                            MessageContextKind.Normal);
            }

            // Returns null when there is neither a forwarder nor a submission event, so callers
            // must check the result for null.
            return null;
        }

        /// <summary>
        /// Submits this message to the global <c>MessageForwarder</c> and sets the context.
        /// </summary>
        /// <param name="submitAsRootMessage">If set to <c>true</c> this message
        /// will be submitted as a new root message; <c>false</c> otherwise.</param>
        /// <returns>Returns a submitted message instance if a
        /// <c>MessageSubmitted</c> event is registered; <c>null</c> otherwise.</returns>
        public ISubmittedMessage SubmitWithContext(bool submitAsRootMessage = false)
        {
            IMessageForwarder messaging = BuilderCore.Default.MessageForwarder;
            if (messaging != null)
            {
                // False opens a new context under the current one; true starts a new root instead.
                return submitAsRootMessage ? messaging.SubmitAsRoot(this) : messaging.OpenNewContextAndSubmit(this);
            }

            if (BuilderCore.Default.HasMessageSubmissionEvent)
            {
                // Mirrors the forwarder choice: false gives NewCurrentMessage with NewContext, and
                // true gives NewRootMessage with NewRootContext.
                return new SubmittedMessage(this,
                                            BuilderCore.Default.SubmitMessage(this,
                                                                              !submitAsRootMessage
                                                                                  ? OffSimMessageType.NewCurrentMessage
                                                                                  : OffSimMessageType.NewRootMessage),
                                            !submitAsRootMessage ? MessageContextKind.NewContext : MessageContextKind.NewRootContext);
            }
            return null;
        }

        /// <summary>
        /// Submits this message to the global <c>MessageForwarder</c> and removes the current context.
        /// </summary>
        /// <returns>Returns a submitted message instance if a
        /// <c>MessageSubmitted</c> event is registered; <c>null</c> otherwise.</returns>
        public ISubmittedMessage SubmitAndRemoveContext()
        {
            IMessageForwarder messaging = BuilderCore.Default.MessageForwarder;
            if (messaging != null)
            {
                // The message is submitted before the context is removed, so it still goes into
                // the context open at call time; only later messages see it removed.
                ISubmittedMessage submittedMsg = messaging.Submit(this);
                messaging.RemoveContext();
                return submittedMsg;
            }
            if (BuilderCore.Default.HasMessageSubmissionEvent)
            {
                // There is no RemoveContext call here; the event path only passes
                // MessageContextParent and the RemoveContext kind along.
                return new SubmittedMessage(this, BuilderCore.Default.SubmitMessage(this, OffSimMessageType.MessageContextParent), MessageContextKind.RemoveContext);
            }
            return null;
        }

        /// <summary>
        /// Adds a message fragment to the message.
        /// </summary>
        /// <param name="parameter">The message fragment</param>
        /// <example>
        /// <code lang="C#">
        /// RawBuilderMessage message = new SomeMessage();
        /// message.AddParameter("First part of message.");
        /// message.AddParameter(messageFragment);
        /// message.Submit();
        /// </code>
        /// </example>
        public void AddParameter(IOffSimParameterListItem parameter)
        {
            // There is no null check, so a null item is stored as is.
            parameters.Add(parameter);
        }

        /// <summary>
        /// Adds a message fragment to the message.
        /// </summary>
        /// <param name="value">The string representation of the message fragment.</param>
        /// <remarks>
        /// The value of the message fragment will not be masked internally.
        /// </remarks>
        public void AddParameter(string value)
        {
            // On Windows this is a backslash, so a path ending in '/' fails the first test but is
            // still treated as a folder because it has no extension.
            string directorySeparatorCharacter = new string(Path.DirectorySeparatorChar, 1);

            // Any exception in this block falls back to a plain value fragment; this includes a
            // null or relative value that Uri rejects, or a path that GetFullPath rejects. Such
            // input is still added, not lost.
            try
            {
                // For a path Uri accepts as a file, any path without an extension counts as a
                // folder; e.g. C:\temp\README is encoded as a folder and C:\temp\a.txt as a file.
                if (new Uri(value).IsFile)
                {
                    //If the last character equals the Path.DirectorySeparatorChar we have a directory path
                    if (value.EndsWith(directorySeparatorCharacter) || string.IsNullOrWhiteSpace(Path.GetExtension(value)))
                    {
                        // Special treatment for folder
                        parameters.Add(MessageParameter.EncodeFolderInformation(value));
                    }
                    else if (!string.IsNullOrWhiteSpace(Path.GetExtension(value)))
                    {
                        // This branch is reached only when the path has a non-blank extension; the
                        // link is the absolute path and the name is the file name.
                        parameters.Add(MessageParameter.EncodeFileInformation(value));
                    }
                    else
                    {
                        parameters.Add(MessageParameter.EncodeValueInformation(value));
                    }
                }
                else
                {
                    parameters.Add(MessageParameter.EncodeValueInformation(value));
                }
            }
            catch (Exception)
            {
                //Default case
                parameters.Add(MessageParameter.EncodeValueInformation(value));
            }
        }

        /// <summary>
        /// Adds a message fragment which contains a link to additional information.
        /// </summary>
        /// <param name="value">The value of the message fragment.</param>
        /// <param name="linkInfo">A url describing a location for additional information.</param>
        public void AddParameter(string value, string linkInfo)
        {
            // The value is never tested as a path here, unlike in AddParameter(string); a null
            // linkInfo keeps the value's own string form as the link.
            parameters.Add(MessageParameter.EncodeValueInformation(value, linkInfo));
        }

        /// <summary>
        /// Adds a message fragment which contains a link to additional information.
        /// </summary>
        /// <param name="value">The value of the message fragment.</param>
        /// <param name="linkInfo">A url describing a location for additional information.</param>
        public void AddParameter(object value, string linkInfo)
        {
            parameters.Add(MessageParameter.EncodeValueInformation(value, linkInfo));
        }

        /// <summary>
        /// Adds a message fragment to the message.
        /// </summary>
        /// <param name="value">The value of the message fragment</param>
        /// <example>
        /// <code lang="C#">
        /// RawBuilderMessage message = new SomeMessage();
        /// message.AddParameter("First part of message.");
        /// message.AddParameter((Object) 0.075);
        /// message.Submit();
        /// </code>
        /// </example>
        /// <remarks>
        /// The parameter <code>value</code> will be masked as a message fragment.
        /// </remarks>
        public void AddParameter(object value)
        {
            // A string whose static type is object reaches this overload and skips the path
            // detection in AddParameter(string).
            parameters.Add(MessageParameter.EncodeValueInformation(value));
        }

        /// <summary>
        /// Adds a collection of parameters/message fragments to the message.
        /// </summary>
        /// <param name="parameters">A collection of message fragments.</param>
        public void AddParameters(ICollection<IOffSimParameterListItem> parameters)
        {
            // Appends the given items in their order; a null collection throws
            // ArgumentNullException, and null items are added as is.
            this.parameters.AddRange(parameters);
        }
        #endregion
    }
}
