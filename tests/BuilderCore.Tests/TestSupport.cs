using System;
using System.Collections.Generic;
using torneTec.Veos.Common.Libraries.BuilderCore.Messages;
using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.VeosCore;
using torneTec.Veos.Common.Libraries.VeosTypes;
using Xunit;

// BuilderCore.Default and LogManager are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.Veos.Common.Libraries.BuilderCore.Tests
{
    /// <summary>
    /// A module's message, as a caller derives it from <see cref="RawBuilderMessage"/>.
    /// </summary>
    internal sealed class TestMessage : RawBuilderMessage
    {
        /// <summary>
        /// The text is always the first parameter, and every test message gets the module name
        /// "Tests".
        /// </summary>
        public TestMessage(string text, Severity severity = Severity.Info)
            : base(severity)
        {
            ModuleName = "Tests";
            AddParameter(text);
        }
    }

    /// <summary>
    /// Plays the master process: records what reaches it and returns the message's text. Unsubscribes when disposed.
    /// </summary>
    internal sealed class Master : IDisposable
    {
        /// <summary>
        /// An entry is null wherever the master was told to remove a context.
        /// </summary>
        public readonly List<IOffSimRawMessage> Messages = new List<IOffSimRawMessage>();
        public readonly List<OffSimMessageType> Types = new List<OffSimMessageType>();

        /// <summary>
        /// This subscribes to the shared core. Use it in a using block so Dispose detaches it
        /// before the next test.
        /// </summary>
        public Master()
        {
            BuilderCore.Default.SubmitMessageEvent += this.OnSubmit;
        }

        public void Dispose()
        {
            BuilderCore.Default.SubmitMessageEvent -= this.OnSubmit;
        }

        /// <summary>
        /// The returned string becomes the submitted message's MessageText, for example "Info:
        /// root". A null message yields empty text.
        /// </summary>
        private string OnSubmit(IOffSimRawMessage message, OffSimMessageType messageType)
        {
            this.Messages.Add(message);
            this.Types.Add(messageType);
            return message == null ? string.Empty : message.Severity + ": " + string.Join(" ", message.Parameters);
        }
    }

    /// <summary>
    /// A target platform as the caller hands it in.
    /// </summary>
    internal sealed class TargetPlatform : ITargetPlatform
    {
        /// <summary>
        /// The configuration may be null; the byte-order test passes null to get BO_Unknown.
        /// </summary>
        public TargetPlatform(ITsmConfiguration configuration)
        {
            this.DesiredTargetPlatform = configuration;
        }

        public PlatformType PlatformSpecification { get; set; }
        public ITsmConfiguration DesiredTargetPlatform { get; private set; }
    }

    internal sealed class TsmConfiguration : ITsmConfiguration
    {
        public string ObjFileExtension { get; set; }
        public string LibFileExtension { get; set; }
        public bool CPlusPlusSourceFileBuildSupported { get; set; }
        public IDictionary<string, ITargetBaseType> TargetBaseTypes { get; set; }
    }
}
