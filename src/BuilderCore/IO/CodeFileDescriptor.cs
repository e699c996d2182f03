using System.Collections.Generic;
using System.IO;
using torneTec.Veos.Common.Libraries.BuilderCore.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderTypes.IO;

namespace torneTec.Veos.Common.Libraries.BuilderCore.IO
{
    /// <summary>
    /// Describes a code file in terms of RTOS generation.
    /// </summary>
    public class CodeFileDescriptor : FileDescriptorBase, ICodeFileDescriptor
    {
        #region Attributes
        /// <summary>
        /// The file extension of CSource files supported by default.
        /// </summary>
        private const string CSourceFileExtension = ".c";

        /// <summary>
        /// The file extension of C++ source files, supported depending on the target platform.
        /// </summary>
        private const string CppSourceFileExtension = ".cpp";

        /// <summary>
        /// The file extension of CHeader files supported by default.
        /// </summary>
        private const string CHeaderFileExtension = ".h";

        /// <summary>
        /// The file extension of C++ header files, supported depending on the target platform.
        /// </summary>
        private const string CppHeaderFileExtension = ".hpp";

        /// <summary>
        /// The file extension of Library files.
        /// </summary>
        private const string StaticLibraryFileExtension1 = ".lib";
        /// <summary>
        /// Second library extension; both values map to LibraryFile in the default table.
        /// </summary>
        private const string StaticLibraryFileExtension2 = ".a";

        /// <summary>
        /// The file extension of Assembler files.
        /// </summary>
        private const string AssemblerFileExtension = ".asm";

        /// <summary>
        /// The file extension of Object files supported by default.
        /// </summary>
        private const string ObjectFileExtension1 = ".obj";

        /// <summary>
        /// The object extensions ".obj", ".o" and ".o64" all map to ObjectFile.
        /// </summary>
        private const string ObjectFileExtension2 = ".o";

        private const string ObjectFileExtension3 = ".o64";

        /// <summary>
        /// Collection of dependencies (if any).
        /// </summary>
        private readonly IList<ICodeFileDescriptor> dependencies = new List<ICodeFileDescriptor>();

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the target platform.
        /// </summary>
        /// <value>
        /// The target platform.
        /// </value>
        public ITargetPlatform TargetPlatform { get; set; }

        /// <summary>
        /// Gets the file format.
        /// </summary>
        /// <value>
        /// The file format.
        /// </value>
        public CodeFileFormat FileFormat
        {
            // Recomputed on every read, so a change to Name or TargetPlatform takes effect at
            // once.
            get { return this.GetCodeFileFormatFromExtension(); }
        }

        /// <summary>
        /// Gets the collection of dependencies of this file.
        /// </summary>
        /// <value>
        /// The dependencies.
        /// </value>
        public IList<ICodeFileDescriptor> Dependencies
        {
            get { return this.dependencies; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public override bool IsValid
        {
            // Files whose extension maps to no format, such as ".cpp" on a platform without C++
            // support, are never valid.
            get { return base.IsValid && this.FileFormat != CodeFileFormat.Unknown; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeFileDescriptor" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="path">The path.</param>
        public CodeFileDescriptor(string name, string path)
            : base(name, path)
        {
            // This is the default - when the container (CodeFileCollection) is used, this should be overriden
            this.TargetPlatform = new NeutralTargetPlatform();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeFileDescriptor" /> class.
        /// </summary>
        /// <param name="fullPath">The full path.</param>
        public CodeFileDescriptor(string fullPath) : base(fullPath)
        {
            // This is the default - when the container (CodeFileCollection) is used, this should be overriden
            this.TargetPlatform = new NeutralTargetPlatform();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets the code file format from the current extension.
        /// </summary>
        /// <returns>The <see cref="CodeFileFormat"/> with which this file is associated with.</returns>
        private CodeFileFormat GetCodeFileFormatFromExtension()
        {
            // The format comes from Name, not from Path. GetExtension keeps the leading dot, so
            // "Main.C" yields ".C". A name with no extension returns Unknown.
            string extension = System.IO.Path.GetExtension(this.Name);

            if (!string.IsNullOrWhiteSpace(extension))
            {
                // Lowercased so the case-sensitive switch below matches ".C" or ".H" as well.
                extension = extension.ToLowerInvariant();

                #region Target platform specific

                // Platform-specific extensions are tested before the default table, so a platform
                // value wins over a default. For example, if a platform's ObjFileExtension were
                // ".a", a ".a" file would be an ObjectFile, not a LibraryFile. Platform extensions
                // must include the leading dot to match.
                if (this.TargetPlatform != null && this.TargetPlatform.DesiredTargetPlatform != null)
                {
                    // The object extension is tested before the library extension, so if a
                    // platform uses the same value for both, ObjectFile wins. A null platform
                    // extension never matches.
                    if (string.Equals(extension, this.TargetPlatform.DesiredTargetPlatform.ObjFileExtension, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        return CodeFileFormat.ObjectFile;
                    }

                    if (string.Equals(extension, this.TargetPlatform.DesiredTargetPlatform.LibFileExtension, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        return CodeFileFormat.LibraryFile;
                    }

                    // C++ files are reported as C formats only when the platform supports them.
                    // Otherwise ".cpp" and ".hpp" fall through to the default table and end up
                    // Unknown.
                    if (string.Equals(extension, CppSourceFileExtension, System.StringComparison.CurrentCultureIgnoreCase) && this.TargetPlatform.DesiredTargetPlatform.CPlusPlusSourceFileBuildSupported)
                    {
                        return CodeFileFormat.CSource;
                    }

                    if (string.Equals(extension, CppHeaderFileExtension, System.StringComparison.CurrentCultureIgnoreCase) && this.TargetPlatform.DesiredTargetPlatform.CPlusPlusSourceFileBuildSupported)
                    {
                        return CodeFileFormat.CHeader;
                    }
                }
                #endregion

                #region Default extensions
                switch (extension)
                {
                    case CSourceFileExtension:
                        return CodeFileFormat.CSource;

                    case CHeaderFileExtension:
                        return CodeFileFormat.CHeader;

                    case AssemblerFileExtension:
                        return CodeFileFormat.Assembler;

                    case StaticLibraryFileExtension1:
                    case StaticLibraryFileExtension2:
                        return CodeFileFormat.LibraryFile;

                    case ObjectFileExtension1:
                    case ObjectFileExtension2:
                    case ObjectFileExtension3:
                        return CodeFileFormat.ObjectFile;

                    default:
                        // Non-Standard extension
                        return CodeFileFormat.Unknown;
                }
            }

                // No extension
            else return CodeFileFormat.Unknown; 
            #endregion
        }

        #endregion
    }
}
