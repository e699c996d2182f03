using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.Veos.Common.Libraries.BuilderTypes.CodeGeneration;
using torneTec.Veos.Common.Libraries.BuilderTypes.IO;

namespace torneTec.Veos.Common.Libraries.BuilderCore.IO
{
    /// <summary>
    /// Collects all objects of type <see cref="ICodeFileDescriptor"/> and is internally organized in a <see cref="List{T}"/>,
    /// providing additional properties or methods to filter the collection regarding different <see cref="CodeFileFormat"/> specifications.
    /// </summary>
    /// <seealso cref="FileCollection{TFileDescriptor}" />
    /// <seealso cref="ICodeFileCollection" />
    public class CodeFileCollection : FileCollection<ICodeFileDescriptor>, ICodeFileCollection
    {
        /// <summary>
        /// Gets the Target Platform that should be applied to this collection
        /// </summary>
        /// <value>
        /// The target platform.
        /// </value>
        public ITargetPlatform TargetPlatform { get; private set; }

        /// <summary>
        /// Gets an enumeration of the C code source files within this collection.
        /// <note>
        /// A <see cref="CodeFileFormat"/>.CSource must have an extension of '.c'
        /// </note>
        /// </summary>
        public IEnumerable<ICodeFileDescriptor> CSourceFiles
        {
            // ToArray returns a snapshot, so changes to the collection afterwards do not show up
            // in it. Each read runs FilterByType again, which re-stamps the target platform.
            get { return this.FilterByType(CodeFileFormat.CSource).ToArray(); }
        }

        /// <summary>
        /// Gets an enumeration of the C code header files within this collection.
        /// <note>
        /// A <see cref="CodeFileFormat"/>.CHeader must have an extension of '.h'
        /// </note>
        /// </summary>
        public IEnumerable<ICodeFileDescriptor> CHeaderFiles
        {
            get { return this.FilterByType(CodeFileFormat.CHeader).ToArray(); }
        }

        /// <summary>
        /// Gets an enumeration of the C code object files within this collection.
        /// <note>
        /// A <see cref="CodeFileFormat"/>.ObjectFile must have an extension of '.obj', '.o' or '.o64'
        /// </note>
        /// </summary>
        public IEnumerable<ICodeFileDescriptor> ObjectFiles
        {
            get { return this.FilterByType(CodeFileFormat.ObjectFile).ToArray(); }
        }

        /// <summary>
        /// Gets an enumeration of the C code library files within this collection.
        /// <note>
        /// A <see cref="CodeFileFormat"/>.LibraryFile must have an extension of '.lib' or '.a'
        /// </note>
        /// </summary>
        public IEnumerable<ICodeFileDescriptor> LibraryFiles
        {
            get { return this.FilterByType(CodeFileFormat.LibraryFile).ToArray(); }
        }

        /// <summary>
        /// Gets an enumeration of C code assembler files within this collection.
        /// <note>
        /// A <see cref="CodeFileFormat"/>.Assembler must have an extension of '.asm'
        /// </note>
        /// </summary>
        public IEnumerable<ICodeFileDescriptor> AssemblerFiles
        {
            get { return this.FilterByType(CodeFileFormat.Assembler).ToArray(); }
        }

        /// <summary>
        /// Gets the include directories based on all <see cref="CHeaderFiles"/> within this collection.
        /// </summary>
        public IEnumerable<string> IncludeDirectories
        {
            // Header directories with whitespace or empty paths are dropped, and duplicates are
            // removed with the default case-sensitive string comparer. For example, two headers in
            // "inc" give one entry, but "Inc" and "inc" both remain. The result is not
            // materialized, so it is recomputed on each enumeration.
            get { return this.CHeaderFiles.Select(this.GetIncludeDirectories).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct(); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeFileCollection" /> class.
        /// </summary>
        /// <param name="targetPlatform">The target platform.</param>
        public CodeFileCollection(ITargetPlatform targetPlatform)
        {
            // Every descriptor gets this platform stamped on it in FilterByType, so it must not be
            // null.
            if(targetPlatform == null) throw new ArgumentNullException("targetPlatform");
            this.TargetPlatform = targetPlatform;
        }
        /// <summary>
        /// Filters this instance for the specified format.
        /// </summary>
        /// <param name="format">The file format.</param>
        /// <returns>An <see cref="IEnumerable{T}" /> of all files with the desired format.</returns>
        public IEnumerable<ICodeFileDescriptor> FilterByType(CodeFileFormat format)
        {
            // FileFormat depends on TargetPlatform; for example, ".cpp" counts as CSource only
            // when the platform supports C++. So the collection's platform is written into each
            // concrete CodeFileDescriptor before filtering. Other ICodeFileDescriptor
            // implementations and null entries are skipped by OfType.
            foreach (var codeFile in this.OfType<CodeFileDescriptor>())
            {
                codeFile.TargetPlatform = this.TargetPlatform;
            }

            // Where is lazy: FileFormat is read when the result is enumerated. Files added after
            // this call are not stamped with the platform.
            IEnumerable<ICodeFileDescriptor> codeFiles = this.Where(codeFile => codeFile != null && codeFile.FileFormat == format);

            return codeFiles;
        }

        private string GetIncludeDirectories(ICodeFileDescriptor codeFile)
        {
            return codeFile.FileFormat == CodeFileFormat.CHeader ? codeFile.Path : string.Empty;
        }
    }
}
