/*
 * Drives the message forwarder of the shared BuilderCore.Default. Builder messages can be
 * submitted plainly, open a context (optionally a new root) or close one. The tests check the
 * types that reach the master, the events the forwarder raises, the parent and child tree of
 * submitted messages, and how errors and warnings roll up through that tree. They also cover
 * restoring a saved context, merging messages handed in from outside, encoding message parameters,
 * and writing lines to the output method. Because the forwarder is shared, each test that attaches
 * handlers or changes a flag detaches or resets them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;
using torneTec.Veos.Common.Libraries.VeosTypes;
using Xunit;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// Read on every access, so all tests act on the single forwarder of the default core.
        /// </summary>
        private static IMessageForwarder Forwarder
        {
            get { return BuilderCore.Default.MessageForwarder; }
        }

        [Fact]
        public void MessagesReachTheMasterWithTheirTypeAndEventsFire()
        {
            var submitted = new List<ISubmittedMessage>();
            var contextChanges = new List<MessageContextKind>();
            int removedContexts = 0;
            MessageSubmissionDelegate onSubmitted = (sender, message) => submitted.Add(message);
            MessageContextChangedDelegate onChanged = (sender, kind) => contextChanges.Add(kind);
            MessageContextRemovedDelegate onRemoved = sender => removedContexts++;
            Forwarder.MessageSubmitted += onSubmitted;
            Forwarder.MessageContextChanged += onChanged;
            Forwarder.ContextRemoved += onRemoved;
            try
            {
                using (var master = new Master())
                {
                    var rootMessage = new TestMessage("root");
                    // Submitting with context and true opens a new root context and reaches the
                    // master as NewRootMessage; without the flag, as on the next line, the message
                    // arrives as NewCurrentMessage.
                    ISubmittedMessage root = rootMessage.SubmitWithContext(true);
                    new TestMessage("context").SubmitWithContext();
                    new TestMessage("regular").Submit();
                    // This message is expected to arrive as RegularMessage and then be followed by
                    // a separate MessageContextParent entry with no message attached. The static
                    // RemoveContext below adds one more such entry, giving six types in all.
                    new TestMessage("parent").SubmitAndRemoveContext();
                    RawBuilderMessage.RemoveContext();

                    Assert.Equal(new[]
                    {
                        OffSimMessageType.NewRootMessage, OffSimMessageType.NewCurrentMessage, OffSimMessageType.RegularMessage,
                        OffSimMessageType.RegularMessage, OffSimMessageType.MessageContextParent, OffSimMessageType.MessageContextParent
                    }, master.Types);
                    Assert.Null(master.Messages[4]);
                    Assert.Equal("Info: root", root.MessageText);
                    // The submitted result is expected to equal the builder message it came from
                    // under the set's default equality.
                    Assert.Contains(rootMessage, new HashSet<object> { root });
                    // MessageSubmitted fires once per submitted message and not for context
                    // removals, so four texts are expected against six types at the master.
                    Assert.Equal(new[] { "Info: root", "Info: context", "Info: regular", "Info: parent" }, submitted.Select(message => message.MessageText));
                    Assert.Equal(new[]
                    {
                        MessageContextKind.NewRootContext, MessageContextKind.NewContext, MessageContextKind.Normal,
                        MessageContextKind.Normal, MessageContextKind.RemoveContext, MessageContextKind.RemoveContext
                    }, contextChanges);
                    // Two removals are expected: one from SubmitAndRemoveContext and one from
                    // RemoveContext.
                    Assert.Equal(2, removedContexts);

                    // With forwarding suppressed, the master is expected to receive nothing (the
                    // count stays 6) and the message text to be empty, but MessageSubmitted still
                    // fires with the message.
                    Forwarder.SuppressMessageForwarding = true;
                    ISubmittedMessage suppressed = new TestMessage("suppressed").Submit();

                    Assert.Equal(6, master.Types.Count);
                    Assert.Equal(string.Empty, suppressed.MessageText);
                    Assert.Same(suppressed, submitted.Last());
                }
            }
            finally
            {
                // Restores the shared forwarder for the other tests.
                Forwarder.SuppressMessageForwarding = false;
                Forwarder.MessageSubmitted -= onSubmitted;
                Forwarder.MessageContextChanged -= onChanged;
                Forwarder.ContextRemoved -= onRemoved;
            }
        }

        [Fact]
        public void MessagesInsideAContextAreItsChildrenAndRollUpErrorsAndWarnings()
        {
            // Builds root, then context under root, with warning and error under context.
            // RemoveContext returns to root; info then opens a context under root and takes the
            // debug message. No master is set up here, yet the tree is still built.
            ISubmittedMessage root = new TestMessage("root").SubmitWithContext(true);
            ISubmittedMessage context = new TestMessage("context").SubmitWithContext();
            ISubmittedMessage warning = new TestMessage("warning", Severity.Warning).Submit();
            ISubmittedMessage error = new TestMessage("error", Severity.Fatal).Submit();
            RawBuilderMessage.RemoveContext();
            ISubmittedMessage info = new TestMessage("info").SubmitWithContext();
            new TestMessage("debug", Severity.Debug).Submit();
            RawBuilderMessage.RemoveContext();

            // Only messages submitted with a context become children of root; warning and error
            // belong to context instead.
            Assert.Equal(new[] { context, info }, root.ChildMessages);
            Assert.Equal(new[] { warning, error }, context.ChildMessages);
            Assert.Equal(MessageContextKind.NewContext, context.MessageContext);
            // Flags roll up from grandchildren: root has errors because of the Fatal message two
            // levels down, so Fatal counts as an error.
            Assert.True(root.HasErrors);
            Assert.True(root.HasWarnings);
            Assert.False(warning.HasErrors);
            // Each flag follows its own severity: a warning has no errors and a Fatal message no
            // warnings.
            Assert.False(error.HasWarnings);
            // A Debug child sets neither flag on its parent.
            Assert.False(info.HasErrors || info.HasWarnings);
        }

        [Fact]
        public void RestoringASavedContextPutsNewMessagesUnderIt()
        {
            new TestMessage("root").SubmitWithContext(true);
            ISubmittedMessage saved = new TestMessage("saved").SubmitWithContext();
            // Saved right after "saved" opened its context, so the saved current node is "saved".
            IMessageForwarderContext context = Forwarder.SaveCurrentContext();
            new TestMessage("deeper").SubmitWithContext();
            new TestMessage("deepest").SubmitWithContext();

            // Restoring jumps back past the two deeper contexts, so the next plain message becomes
            // a child of "saved".
            Forwarder.RestoreMessageContext(context);
            ISubmittedMessage restored = new TestMessage("restored").Submit();

            Assert.Contains(restored, saved.ChildMessages);

            // once its messages are gone, the saved context is left alone
            ISubmittedMessage newRoot = new TestMessage("new root").SubmitWithContext(true);
            Forwarder.RestoreMessageContext(context);
            // Restoring null is also expected to leave the current context alone, so "later" lands
            // under the new root.
            Forwarder.RestoreMessageContext(null);
            ISubmittedMessage later = new TestMessage("later").Submit();

            Assert.Equal(new[] { later }, newRoot.ChildMessages);
            Assert.DoesNotContain(later, saved.ChildMessages);
        }

        [Fact]
        public void ExternalMessagesAreMergedByType()
        {
            var submitted = new List<ISubmittedMessage>();
            int removedContexts = 0;
            MessageSubmissionDelegate onSubmitted = (sender, message) => submitted.Add(message);
            MessageContextRemovedDelegate onRemoved = sender => removedContexts++;
            Forwarder.MessageSubmitted += onSubmitted;
            Forwarder.ContextRemoved += onRemoved;
            try
            {
                using (var master = new Master())
                {
                    BuilderCore core = BuilderCore.Default;
                    // External messages are expected to join the builder's tree according to their
                    // message type and to raise MessageSubmitted. Going by the master's types
                    // below, only the context removals reach the master.
                    core.InterceptExternalMessage(new ExternalMessage("root"), OffSimMessageType.NewRootMessage);
                    core.InterceptExternalMessage(new ExternalMessage("context"), OffSimMessageType.NewCurrentMessage);
                    core.InterceptExternalMessage(new ExternalMessage("child", Severity.Error), OffSimMessageType.RegularMessage);
                    // A null message of type MessageContextParent still removes a context. The
                    // next call removes another, and its own text is not submitted.
                    core.InterceptExternalMessage(null, OffSimMessageType.MessageContextParent);
                    core.InterceptExternalMessage(new ExternalMessage("removes"), OffSimMessageType.MessageContextParent);

                    // Each external message's single value parameter is expected to turn back into
                    // its text through ToString.
                    Assert.Equal(new[] { "root", "context", "child" }, submitted.Select(message => message.Parameters.Single().ToString()));
                    Assert.Equal(new[] { MessageContextKind.NewRootContext, MessageContextKind.NewContext, MessageContextKind.Normal },
                                 submitted.Select(message => message.MessageContext));
                    Assert.Equal(new[] { submitted[1] }, submitted[0].ChildMessages);
                    Assert.Equal(new[] { submitted[2] }, submitted[1].ChildMessages);
                    // The Error child two levels down marks the root as having errors.
                    Assert.True(submitted[0].HasErrors);
                    Assert.Equal(2, removedContexts);
                    // A null regular message gives an empty string and submits nothing.
                    Assert.Equal(string.Empty, core.InterceptExternalMessage(null, OffSimMessageType.RegularMessage));

                    // a builder message is not intercepted, nor anything while interception is off
                    Assert.Equal(string.Empty, core.InterceptExternalMessage(new TestMessage("builder"), OffSimMessageType.RegularMessage));
                    // With regular interception off, the external message is dropped, so three
                    // submissions remain.
                    Forwarder.InterceptRegularMessages = false;
                    core.InterceptExternalMessage(new ExternalMessage("ignored"), OffSimMessageType.RegularMessage);

                    Assert.Equal(3, submitted.Count);
                    Assert.Equal(new[] { OffSimMessageType.MessageContextParent, OffSimMessageType.MessageContextParent }, master.Types);
                }
            }
            finally
            {
                // Turns interception back on, since the forwarder is shared.
                Forwarder.InterceptRegularMessages = true;
                Forwarder.MessageSubmitted -= onSubmitted;
                Forwarder.ContextRemoved -= onRemoved;
            }
        }

        [Fact]
        public void ParametersBecomeFileFolderObjectOrValueFragments()
        {
            string folder = Path.GetTempPath();
            string file = Path.Combine(folder, "model.c");
            var message = new TestMessage("plain text");
            // The message text was already added as parameter 0 (Generic), so these additions land
            // at indexes 1 to 5.
            message.AddParameter(file);
            message.AddParameter(folder);
            message.AddParameter(Path.Combine(folder, "subfolder"));
            message.AddParameter("value", "info");
            message.AddParameter((object)0.5);

            IOffSimParameterListItem[] parameters = message.Parameters.ToArray();
            Assert.Equal(ParameterType.Generic, parameters[0].ParameterType);
            Assert.Equal("plain text", parameters[0].Value);
            Assert.Equal(ParameterType.MessageParameter, parameters[1].ParameterType);
            // A path to a file is expected to become a message parameter shown as the file name,
            // with the full path linked as "<url>path</url>".
            Assert.Equal("model.c", parameters[1].ToString());
            Assert.Equal("<url>" + file + "</url>", parameters[1].LinkInfo);
            // A folder path is expected to be shown whole. A subfolder that does not exist is
            // still linked the same way.
            Assert.Equal(folder, parameters[2].ToString());
            Assert.Equal("<url>" + folder + "</url>", parameters[2].LinkInfo);
            Assert.Equal("<url>" + Path.Combine(folder, "subfolder") + "</url>", parameters[3].LinkInfo);
            // An explicit link info is expected to be kept as given.
            Assert.Equal("info", parameters[4].LinkInfo);
            Assert.Equal(0.5, parameters[5].Value);

            Guid id = Guid.NewGuid();
            // The fragment's value carries the object's id and name, and its link info is the
            // name.
            IOffSimParameterListItem objectFragment = MessageParameter.EncodeObjectInformation("Board", id);
            var objectParameter = (IOffSimMessageParameter)objectFragment.Value;
            Assert.Equal(id, objectParameter.ObjectId);
            Assert.Equal("Board", objectParameter.Name);
            Assert.Equal("Board", objectFragment.LinkInfo);
            // A value fragment's link info is expected to be the value as text, here "42".
            Assert.Equal("42", MessageParameter.EncodeValueInformation(42).LinkInfo);
        }

        [Fact]
        public void LinesAreWrittenToTheOutputMethod()
        {
            var output = new StringBuilder();
            BuilderCore core = BuilderCore.Default;
            core.OutputMethod = text => output.Append(text);
            try
            {
                // The module name's surrounding spaces are expected to be dropped and the parts
                // joined as "Module : text".
                core.WriteLineToOutput(" Module ", "text");
                // Text already ending in a newline is expected not to get a second one.
                core.WriteLineToOutput("ended" + Environment.NewLine);
                // Passing false writes the text without a newline.
                core.WriteLineToOutput("open", false);
                // The assertion below expects this parameterless call to add nothing to the
                // output.
                core.WriteLineToOutput();

                Assert.Equal("Module : text" + Environment.NewLine + "ended" + Environment.NewLine + "open", output.ToString());

                // With no output method set, none of these calls is expected to throw.
                core.OutputMethod = null;
                core.WriteLineToOutput("Module", "nowhere");
                core.WriteLineToOutput("nowhere");
                core.WriteLineToOutput();
            }
            finally
            {
                core.OutputMethod = null;
            }
        }

        /// <summary>
        /// An external tool's message, as the master process hands it in.
        /// </summary>
        private sealed class ExternalMessage : IOffSimRawMessage
        {
            /// <summary>
            /// Holds its text as the single value parameter, the same way builder messages encode
            /// values.
            /// </summary>
            public ExternalMessage(string text, Severity severity = Severity.Info)
            {
                this.Severity = severity;
                this.Parameters = new List<IOffSimParameterListItem> { MessageParameter.EncodeValueInformation(text) };
            }

            public DialogFormat DialogFormat { get; set; }
            public int MainModuleNumber { get; set; }
            public int MessageCode { get; set; }
            public string ModuleName { get; set; }
            public IList<IOffSimParameterListItem> Parameters { get; private set; }
            public Severity Severity { get; private set; }
            public int SubModuleNumber { get; set; }

            // the merge reads the message only
            public void AddParameter(IOffSimParameterListItem parameter) => throw new NotSupportedException();
            public void AddParameter(string value) => throw new NotSupportedException();
            public void AddParameter(string value, string linkInfo) => throw new NotSupportedException();
            public void AddParameter(object value, string linkInfo) => throw new NotSupportedException();
            public void AddParameter(object value) => throw new NotSupportedException();
            public void AddParameters(ICollection<IOffSimParameterListItem> parameters) => throw new NotSupportedException();
        }
    }
}
