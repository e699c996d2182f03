using torneTec.Veos.Common.Libraries.BuilderTypes.Messages;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Messages
{
    /// <summary>
    /// An <c>ExternalMessageAdapter</c> instance represents an raw message, which has been submitted by an external tool and is submitted by the <c>MessageForwarder</c> of VEOS Builder.
    /// </summary>
    internal class ExternalMessageAdapter : RawBuilderMessage
    {
        #region Fields

        private IOffSimRawMessage adaptedMessage;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalMessageAdapter"/> class.
        /// </summary>
        /// <param name="adaptedMessage">The message that was submitted by an external tool.</param>
        public ExternalMessageAdapter(IOffSimRawMessage adaptedMessage) : base(adaptedMessage.Severity)
        {
            // A null adaptedMessage has already failed in the base constructor call, which reads
            // its Severity before this line runs.
            this.adaptedMessage = adaptedMessage;

            // Appends the external message's parameter items themselves, not copies, to the list
            // the base constructor created empty; a null collection makes AddRange throw.
            AddParameters(adaptedMessage.Parameters);
            DialogFormat = adaptedMessage.DialogFormat;
            MainModuleNumber = adaptedMessage.MainModuleNumber;
            MessageCode = adaptedMessage.MessageCode;
            ModuleName = adaptedMessage.ModuleName;
            Severity = adaptedMessage.Severity;
            SubModuleNumber = adaptedMessage.SubModuleNumber;
        }
    }
}
