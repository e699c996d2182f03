// Stand-in for the product's VeosTypes library (not available here): only the types and members that BuilderCore uses.
using System;
using System.Collections.Generic;

namespace torneTec.Veos.Common.Libraries.VeosTypes
{
    public enum Severity
    {
        Info,
        Warning,
        Error,
        Fatal,
        Invalid,
        Debug
    }

    public enum DialogFormat
    {
        None,
        LoggingFinishedMessage
    }

    public enum ParameterType
    {
        MessageParameter,
        Generic
    }

    public enum OffSimMessageType
    {
        RegularMessage,
        NewRootMessage,
        NewCurrentMessage,
        MessageContextParent
    }

    public interface IOffSimParameterListItem
    {
        string LinkInfo { get; }
        ParameterType ParameterType { get; }
        object Value { get; }
    }

    public interface IOffSimMessageParameter
    {
        Guid ObjectId { get; }
        string LinkType { get; }
        string Name { get; }
    }

    public interface IOffSimRawMessage
    {
        DialogFormat DialogFormat { get; }
        int MainModuleNumber { get; }
        int MessageCode { get; }
        string ModuleName { get; }
        IList<IOffSimParameterListItem> Parameters { get; }
        Severity Severity { get; }
        int SubModuleNumber { get; }

        void AddParameter(IOffSimParameterListItem parameter);
        void AddParameter(string value);
        void AddParameter(string value, string linkInfo);
        void AddParameter(object value, string linkInfo);
        void AddParameter(object value);
        void AddParameters(ICollection<IOffSimParameterListItem> parameters);
    }

    /// <summary>
    /// Hands a message to the master process, which returns the message's text.
    /// </summary>
    public delegate string SubmitMessageEventHandler(IOffSimRawMessage message, OffSimMessageType messageType);
}
