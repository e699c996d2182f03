using System.Collections;
using System.Collections.Generic;
using System.Linq;

using torneTec.Veos.Common.Libraries.BuilderTypes.IO;

namespace torneTec.Veos.Common.Libraries.BuilderCore.IO
{
    /// <summary>
    /// Collects an object of type TFileDescriptor, based on the <see cref="IFileDescriptor"/> interface and is internally organized in a <see cref="List{T}"/>,
    /// providing an additional lookup by file name.
    /// </summary>
    /// <typeparam name="TFileDescriptor">The type of the stored object.</typeparam>
    public class FileCollection<TFileDescriptor> :  IFileCollection<TFileDescriptor>
        where TFileDescriptor : IFileDescriptor
    {
        /// <summary>
        /// Wrapped list of files
        /// </summary>
        private readonly List<TFileDescriptor> filesList;

        #region Standard Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FileCollection{TFileDescriptor}" /> class.
        /// </summary>
        public FileCollection()
        {
            // Duplicates are allowed and insertion order is kept, so the name lookup below depends
            // on this order.
            this.filesList = new List<TFileDescriptor>();
        }
        #endregion

        #region Rectify Collection members

        #region IEnumerable Implementation
        /// <summary>
        /// Returns the <see cref="IEnumerator{TFileDescriptor}" /> for this collection.
        /// </summary>
        /// <returns><see cref="IEnumerator{T}" /> for this collection.</returns>
        public IEnumerator<TFileDescriptor> GetEnumerator()
        {
            return this.filesList.GetEnumerator();
        }

        /// <summary>
        /// Returns the <see cref="IEnumerator" /> for this collection.
        /// </summary>
        /// <returns><see cref="IEnumerator" /> of this list</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion

        public void Add(TFileDescriptor item)
        {
            this.filesList.Add(item);
        }

        public void Clear()
        {
            this.filesList.Clear();
        }

        public bool Contains(TFileDescriptor item)
        {
            // Contains, IndexOf and Remove use the default equality of TFileDescriptor. Unless
            // Equals is overridden, two descriptors for the same file count as different items.
            return this.filesList.Contains(item);
        }

        public void CopyTo(TFileDescriptor[] array, int arrayIndex)
        {
            this.filesList.CopyTo(array, arrayIndex);
        }

        public bool Remove(TFileDescriptor item)
        {
            return this.filesList.Remove(item);
        }

        public int Count { get { return this.filesList.Count; } }

        public bool IsReadOnly
        {
            // The collection is always writable.
            get { return false; }
        }

        public int IndexOf(TFileDescriptor item)
        {
            return this.filesList.IndexOf(item);
        }

        public void Insert(int index, TFileDescriptor item)
        {
            this.filesList.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            this.filesList.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the element with the given index.
        /// </summary>
        /// <value>The element with the given index.</value>
        TFileDescriptor IList<TFileDescriptor>.this[int index]
        {
            // This is an explicit implementation, so the int indexer is reachable only through an
            // IList<TFileDescriptor> reference. An index out of range throws
            // ArgumentOutOfRangeException.
            get { return this.filesList[index]; }
            set { this.filesList[index] = value; }
        }

        TFileDescriptor IFileCollection<TFileDescriptor>.this[string fileNameWithExtension]
        {
            get {
                // The lookup matches Name only, ignoring case, and the first item in list order
                // wins. "Config.XML" matches "config.xml", even when two items sit in different
                // directories. It returns default when nothing matches.
                return this.filesList.FirstOrDefault(item => string.Equals(item.Name, fileNameWithExtension, System.StringComparison.InvariantCultureIgnoreCase)); }
        }

        #endregion
    }
}
