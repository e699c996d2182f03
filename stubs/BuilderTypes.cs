// Stand-in for the product's BuilderTypes library (not available here): only the types and members that BuilderCore uses.
using System;
using System.Collections.Generic;
using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderTypes.Collections;
using torneTec.Veos.Common.Libraries.BuilderTypes.Output;
using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;
using torneTec.Veos.Common.Libraries.VeosCore;
using torneTec.Veos.Common.Libraries.VeosTypes;

namespace torneTec.Veos.Common.Libraries.BuilderTypes.Messages
{
    public enum MessageContextKind
    {
        Normal,
        NewContext,
        NewRootContext,
        RemoveContext,
        Other
    }

    public interface IBuilderMessage : IOffSimRawMessage
    {
        ISubmittedMessage Submit();
        ISubmittedMessage SubmitWithContext(bool submitAsRootMessage = false);
        ISubmittedMessage SubmitAndRemoveContext();
    }

    public interface ISubmittedMessage : IOffSimRawMessage
    {
        string MessageText { get; }
        IEnumerable<ISubmittedMessage> ChildMessages { get; }
        MessageContextKind MessageContext { get; }
        bool HasErrors { get; }
        bool HasWarnings { get; }
    }

    public interface IMessageForwarderContext
    {
        uint IntendationLevel { get; }
        ISubmittedMessage MessageForwarderRoot { get; }
        ISubmittedMessage CurrentNode { get; }
    }

    public delegate void MessageSubmissionDelegate(object sender, ISubmittedMessage message);

    public delegate void MessageContextChangedDelegate(object sender, MessageContextKind context);

    public delegate void MessageContextRemovedDelegate(object sender);

    public interface IMessageForwarder
    {
        event MessageContextChangedDelegate MessageContextChanged;
        event MessageSubmissionDelegate MessageSubmitted;
        event MessageContextRemovedDelegate ContextRemoved;

        bool SuppressMessageForwarding { get; set; }
        bool InterceptRegularMessages { get; set; }

        ISubmittedMessage Submit(IBuilderMessage message);
        ISubmittedMessage OpenNewContextAndSubmit(IBuilderMessage message);
        ISubmittedMessage SubmitAsRoot(IBuilderMessage message);
        IMessageForwarderContext SaveCurrentContext();
        void RestoreMessageContext(IMessageForwarderContext context);
        void RemoveContext();
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.Output
{
    public enum VerbosityLevel
    {
        NoOutput,
        Debug,
        Trace,
        Detailed,
        Verbose
    }

    public interface ILogWriter : IDisposable
    {
        VerbosityLevel OutputModeLevel { get; set; }
        VerbosityLevel LogFileLevel { get; set; }

        void WriteLine(string message, VerbosityLevel verbosityLevel);
        void WriteLine(string message);
        void WriteDebugMessage(string message);
        void WriteTraceMessage(string message);
        void WriteVerboseMessage(string message);
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.Preferences
{
    public interface ILoggingSettings
    {
        bool CreateLogFile { get; set; }
        string LogFilePath { get; set; }
        VerbosityLevel DisplayDetailLevel { get; set; }
        VerbosityLevel LogFileDetailLevel { get; set; }
    }

    public interface IGenerationBuildPreferences
    {
        ITargetPlatform DefaultPlatformTarget { get; set; }
        ILoggingSettings BuildProcessLogging { get; }
        ILoggingSettings CodeGenerationLogging { get; }
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration
{
    public enum CodeFileFormat
    {
        Unknown,
        CSource,
        CHeader,
        ObjectFile,
        LibraryFile,
        Assembler
    }

    public interface ITargetPlatform
    {
        PlatformType PlatformSpecification { get; }
        ITsmConfiguration DesiredTargetPlatform { get; }
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.Collections
{
    public interface ILookupTable<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        int Count { get; }
        TValue this[TKey index] { get; }
        TKey[] Keys { get; }
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.IO
{
    public interface IFileDescriptor
    {
        string Name { get; }
        string Path { get; }
        string FullPath { get; }
        bool Exists { get; }
        bool IsValid { get; }
    }

    public interface IFileCollection<TFileDescriptor> : IList<TFileDescriptor>
        where TFileDescriptor : IFileDescriptor
    {
        TFileDescriptor this[string fileNameWithExtension] { get; }
    }

    public interface ICodeFileDescriptor : IFileDescriptor
    {
        CodeFileFormat FileFormat { get; }
    }

    public interface ICodeFileCollection : IFileCollection<ICodeFileDescriptor>
    {
        ITargetPlatform TargetPlatform { get; }
        IEnumerable<ICodeFileDescriptor> CSourceFiles { get; }
        IEnumerable<ICodeFileDescriptor> CHeaderFiles { get; }
        IEnumerable<ICodeFileDescriptor> ObjectFiles { get; }
        IEnumerable<ICodeFileDescriptor> LibraryFiles { get; }
        IEnumerable<ICodeFileDescriptor> AssemblerFiles { get; }
        IEnumerable<string> IncludeDirectories { get; }
        IEnumerable<ICodeFileDescriptor> FilterByType(CodeFileFormat format);
    }

    public interface IModuleConfigurationFileDescriptor : IFileDescriptor
    {
        ILookupTable<string, string> DefinitionReferenceParameterDefinitions { get; }
        IEnumerable<string> ContainedDefinitionReferences { get; }
    }

    public interface IModuleConfigurations : IFileCollection<IModuleConfigurationFileDescriptor>
    {
        IEnumerable<IModuleConfigurationFileDescriptor> GetModuleConfigurationFilesForDefinitionReference(string definitionReference);
        IEnumerable<IModuleConfigurationFileDescriptor> GetModuleConfigurationFilesForParameterDefinition(string parameterDefinitionFileName);
    }

    public interface IVariableDescriptionFileDescriptor : IFileDescriptor
    {
        VariableDescriptionType VariableFilesType { get; }
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription
{
    public enum VariableDescriptionType
    {
        Unknown,
        Asap2,
        Tracefile,
        CompiledTraceFile,
        CompilerMapFile,
        SystemDescription,
        Elf
    }

    public interface IVariableDescriptor
    {
        string ReadableName { get; }
    }

    public interface IVariableDescriptorHierarchy
    {
        IVariableDescriptor[] Variables { get; }
        IVariableDescriptorGroup[] Groups { get; }

        void AddVariableDescriptor(IVariableDescriptor variableDescriptor);
        void AddVariableDescriptorGroup(IVariableDescriptorGroup variableDescriptorGroup);
        bool ContainsVariableDescriptor(IVariableDescriptor variableDescriptor, bool recursive = false);
        bool ContainsVariableDescriptorGroup(IVariableDescriptorGroup variableDescriptorGroup, bool recursive = false);
        void RemoveVariableDescriptor(IVariableDescriptor variableDescriptor);
        void RemoveVariableDescriptorGroup(IVariableDescriptorGroup variableDescriptorGroup);
    }

    public interface IVariableDescriptorGroup : IVariableDescriptorHierarchy
    {
        string ReadableName { get; }
    }

    public interface IVariableDescription : IVariableDescriptorHierarchy
    {
    }
}

namespace torneTec.Veos.Common.Libraries.BuilderTypes.Expression.Derivation
{
    public interface IScaling
    {
        string Name { get; set; }
        string ToAsapMcd2McRawString();
    }
}
