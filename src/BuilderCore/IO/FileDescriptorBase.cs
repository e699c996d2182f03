using System.IO;
using torneTec.Veos.Common.Libraries.BuilderTypes.IO;

namespace torneTec.Veos.Common.Libraries.BuilderCore.IO
{
    /// <summary>
    /// A file describes a mandatory literal name string, a mandatory path value to look for the <see cref="Name"/> in
    /// and a flag (<see cref="Exists"/>) to indicate, if it is really present or not.
    /// </summary>
    /// <seealso cref="IFileDescriptor" />
    public class FileDescriptorBase : IFileDescriptor
    {
        /// <summary>
        /// Gets or Sets the name (only) of the wrapped file, excluding its path.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the path (without the name) of the wrapped file.
        /// </summary>
        /// <value>
        /// The path of the file.
        /// </value>
        public string Path { get; set; }

        /// <summary>
        /// Gets the full path, including the name of the file.
        /// </summary>
        /// <value>
        /// The full path of the file.
        /// </value>
        public string FullPath
        {
            get { 
                // Combine throws if Path or Name is null. If Name is rooted, it replaces Path.
                string path = System.IO.Path.Combine(this.Path, this.Name);
                // A relative result is resolved against the current directory on every read, so it
                // changes if that directory changes. For example, Path "cfg" and Name "a.xml" with
                // current directory "/work" give "/work/cfg/a.xml".
                if(!System.IO.Path.IsPathRooted(path)) return System.IO.Path.Combine(Directory.GetCurrentDirectory(), path );
                return path;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this file is exists.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [exists]; otherwise, <c>false</c>.
        /// </value>
        public bool Exists
        {
            // This queries the file system on every read. It also returns false for a directory or
            // a path that cannot be accessed.
            get { return File.Exists(this.FullPath); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsValid
        {
            // Derived types may override this to add conditions beyond existence.
            get { return this.Exists; }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDescriptorBase"/> class.
        /// </summary>
        /// <param name="name">The name (only, no path).</param>
        /// <param name="path">The path (without the name).</param>
        public FileDescriptorBase(string name, string path)
        {
            // Null is stored as empty, so Combine in FullPath gets a non-null Name and Path from
            // this constructor.
            this.Name = name != null ? name : string.Empty;
            // Any directory part in name is dropped rather than moved into Path, so "sub/a.xml"
            // becomes "a.xml".
            this.Name = System.IO.Path.GetFileName(this.Name);
            this.Path = path != null ? path : string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDescriptorBase"/> class.
        /// Will split the given full file name into path and name the best possible way.
        /// </summary>
        /// <param name="fullName">The full name as name and path.</param>
        public FileDescriptorBase(string fullName)
        {
            this.Name = System.IO.Path.GetFileName(fullName);
            // GetDirectoryName gives an empty string for a bare file name, which FullPath then
            // resolves against the current directory. It gives null for a root or null input.
            this.Path = System.IO.Path.GetDirectoryName(fullName);
        }
        #endregion

    }
}
