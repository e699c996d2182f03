using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Messages
{
    /// <summary>
    /// A special message type which can be used to log the finished message.
    /// </summary>
    public class LoggingFinishedMessage : RawBuilderMessage
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggingFinishedMessage"/> class.
        /// </summary>
        /// <param name="logFilePath">Log file path.</param>
        public LoggingFinishedMessage(string logFilePath)
            : base(Severity.Info)
        {
            DialogFormat = DialogFormat.LoggingFinishedMessage;
            // This fixed code triple (99, 1555, 1) and module name identify this message; the file
            // parameter below is its only parameter.
            MainModuleNumber = 99;
            SubModuleNumber = 1555;
            MessageCode = 1;
            ModuleName = "BuilderCore";
            // The path is made absolute with Path.GetFullPath, so an empty or invalid path throws
            // here, in the constructor.
            Parameters.Add(MessageParameter.EncodeFileInformation(logFilePath));
        }
    }
}
