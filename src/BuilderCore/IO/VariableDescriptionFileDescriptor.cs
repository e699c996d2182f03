using System.IO;
using torneTec.Veos.Common.Libraries.BuilderTypes.IO;
using torneTec.Veos.Common.Libraries.BuilderTypes.VariableDescription;

namespace torneTec.Veos.Common.Libraries.BuilderCore.IO
{
    /// <summary>
    /// Represents the a variable description file.
    /// </summary>
    public class VariableDescriptionFileDescriptor : FileDescriptorBase, IVariableDescriptionFileDescriptor
    {
        #region Constants

        /// <summary>
        /// Each constant is used in both GetVarDescFileFormatFromExtension and
        /// GetExtensionFromVarDescFileFormat, so a new type needs an entry in both switches.
        /// </summary>
        private const string Asap2FileExtension = ".a2l";
        private const string TraceFileExtension = ".trc";
        private const string CompiledTraceFileExtension = ".trz";
        private const string CompilerMapFileExtension = ".map";
        private const string SystemDescriptionFileExtension = ".sdf";
        #endregion

        #region Public properties

        /// <summary>
        /// Gets the variable description file format.
        /// </summary>
        /// <value>The variable description file format.</value>
        public VariableDescriptionType VariableFilesType
        {
            get
            {
                return GetVarDescFileFormatFromExtension();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="FileDescriptorBase"/> instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public override bool IsValid
        {
            get
            {
                // Only the five extension-mapped types can pass. GetVarDescFileFormatFromExtension
                // has no case that yields Elf.
                return base.IsValid && VariableFilesType != VariableDescriptionType.Unknown &&
                       VariableFilesType != VariableDescriptionType.Elf;
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="VariableDescriptionFileDescriptor"/> class.
        /// </summary>
        /// <param name="name">The unique name of the file.</param>
        /// <param name="path">A string path that points to a directory.</param>
        public VariableDescriptionFileDescriptor(string name, string path) : base(name, path)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableDescriptionFileDescriptor"/> class.
        /// </summary>
        /// <param name="fullName">The unique name and path of the file.</param>
        public VariableDescriptionFileDescriptor(string fullName) : base(fullName)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="VariableDescriptionFileDescriptor"/> class.
        /// </summary>
        /// <param name="type">The type that represents the variable description file type.</param>
        /// <param name="name">The name of the file without an extension.</param>
        /// <param name="path">The path that points to a directory.</param>
        public VariableDescriptionFileDescriptor(VariableDescriptionType type, string name, string path)
            : this(name, path)
        {
            // A type without an extension mapping gives an empty string, so Name stays as given.
            // For example, (Asap2, "model", dir) yields "model.a2l", while Unknown leaves "model",
            // which then reports Unknown.
            string extension = GetExtensionFromVarDescFileFormat(type);
            // Set after the base constructor, which therefore received the name without its
            // extension.
            Name = name + extension;
        }

        #endregion

        #region Private methods

        private VariableDescriptionType GetVarDescFileFormatFromExtension()
        {
            // Read from Name and lowercased, so "Model.A2L" maps to Asap2. A name without an
            // extension is Unknown.
            string extension = System.IO.Path.GetExtension(Name);

            if (!string.IsNullOrWhiteSpace(extension))
            {
                extension = extension.ToLowerInvariant();

                switch (extension)
                {
                    case Asap2FileExtension:
                        return VariableDescriptionType.Asap2;
                    case TraceFileExtension:
                        return VariableDescriptionType.Tracefile;
                    case CompiledTraceFileExtension:
                        return VariableDescriptionType.CompiledTraceFile;
                    case CompilerMapFileExtension:
                        return VariableDescriptionType.CompilerMapFile;
                    case SystemDescriptionFileExtension:
                        return VariableDescriptionType.SystemDescription;
                    default:
                        return VariableDescriptionType.Unknown;
                }
            }

            return VariableDescriptionType.Unknown;
        }

        /// <summary>
        /// Reverse of GetVarDescFileFormatFromExtension; each case must stay in step with it.
        /// </summary>
        private string GetExtensionFromVarDescFileFormat(VariableDescriptionType varDescType)
        {
            switch (varDescType)
            {
                case VariableDescriptionType.Asap2:
                    return Asap2FileExtension;
                case VariableDescriptionType.Tracefile:
                    return TraceFileExtension;
                case VariableDescriptionType.CompiledTraceFile:
                    return CompiledTraceFileExtension;
                case VariableDescriptionType.CompilerMapFile:
                    return CompilerMapFileExtension;
                case VariableDescriptionType.SystemDescription:
                    return SystemDescriptionFileExtension;
                default:
                    return string.Empty;
            }
        }
        #endregion
    }
}
