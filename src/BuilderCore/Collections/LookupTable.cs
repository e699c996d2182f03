using System.Linq;
using System.Collections;
using System.Collections.Generic;
using torneTec.Veos.Common.Libraries.BuilderTypes.Collections;

namespace torneTec.Veos.Common.Libraries.BuilderCore.Collections
{
    /// <summary>
    /// Represents a lookup table. This lookup table does not throw KeyNotFoundException but instead returns null.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    public class LookupTable<TKey, TValue> : ILookupTable<TKey, TValue>
    {
        /// <summary>
        /// Interally used Dictionary as dependency for this type.
        /// </summary>
        private readonly IDictionary<TKey, TValue> wrappedDictioary;

        /// <summary>
        /// Gets the number of elements contained in this lookup table.
        /// </summary>
        /// <value>
        /// The number of elements in this lookup table. 
        /// </value>
        public int Count
        {
            get { return this.wrappedDictioary.Count; }
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <value>
        /// The value of the specified key if it is present; otherwise, the default value of <typeparamref name="TValue"/>.
        /// </value>
        public TValue this[TKey index]
        {
            get
            {
                // Checking first turns a missing key into default(TValue) instead of a
                // KeyNotFoundException. So a stored default value looks the same as an absent key.
                // A null key still throws ArgumentNullException from the dictionary.
                if (this.wrappedDictioary.ContainsKey(index))
                {
                    return this.wrappedDictioary[index];
                }

                return default(TValue);
            }
        }

        /// <summary>
        /// Gets an array containing the keys of this dictionary.
        /// </summary>
        /// <value>
        /// An array containing the keys of the <see cref="LookupTable{TKey,TValue}" />.
        /// </value>
        public TKey[] Keys
        {
            get
            {
                // ToArray takes a snapshot, so the caller gets a fresh copy on each read and
                // cannot change the table through it.
                return this.wrappedDictioary.Keys.ToArray();
            }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new empty instance of the <see cref="LookupTable{TKey,TValue}" /> class.
        /// </summary>
        /// <remarks>
        /// TKey must implement the <see cref="object.GetHashCode"/> method.
        /// </remarks>
        internal LookupTable()
        {
            // Uses the default equality comparer of TKey, so string keys match case-sensitively.
            this.wrappedDictioary = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LookupTable{TKey,TValue}" /> class containing elements from a given
        /// dictionary.
        /// </summary>
        /// <param name="source"><see cref="IDictionary{TKey,TValue}" /> to copy elements from.</param>
        /// <exception cref="System.ArgumentException">An element with the same key already exists.</exception>
        /// <remarks>
        /// TKey must implement the <see cref="object.GetHashCode"/> method.
        /// </remarks>
        public LookupTable(IDictionary<TKey, TValue> source)
            : this()
        {
            // The chained this() has already created an empty dictionary; it is replaced here by a
            // copy of source. Later edits to source do not show here. The copy uses the default
            // comparer, not the comparer of source. A null source throws ArgumentNullException.
            this.wrappedDictioary = new Dictionary<TKey, TValue>(source);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LookupTable{TKey,TValue}" /> class containing elements from a given
        /// collection of <see cref="KeyValuePair{TKey,TValue}" />;
        /// </summary>
        /// <param name="source"><see cref="IEnumerable{KeyValuePair}" /> to copy elements from.</param>
        /// <remarks>
        /// TKey must implement the <see cref="object.GetHashCode"/> method.
        /// </remarks>
        /// <exception cref="System.ArgumentException">An element with the same key already exists.</exception>
        public LookupTable(IEnumerable<KeyValuePair<TKey, TValue>> source)
            : this()
        {
            // Unlike the IDictionary overload, a null source yields an empty table.
            if (source != null)
            {
                foreach (KeyValuePair<TKey, TValue> keyValuePair in source)
                {
                    // A duplicate key throws ArgumentException, which aborts construction.
                    this.wrappedDictioary.Add(keyValuePair);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LookupTable{TKey,TValue}" /> class containing elements from a given
        /// LINQ IGrouping;
        /// </summary>
        /// <param name="source">LINQ <see cref="IGrouping{TKey,TElement}" /> to copy elements from.</param>
        /// <remarks>
        /// TKey must implement the <see cref="object.GetHashCode"/> method.
        /// </remarks>
        /// <exception cref="System.ArgumentException">An element with the same key already exists.</exception>
        public LookupTable(IEnumerable<IGrouping<TKey, TValue>> source)
            : this()
        {
            // There is no null guard, so a null source throws when enumerated.
            foreach (IGrouping<TKey, TValue> list in source)
            {
                // Empty groups are skipped, and only the first element of each group is kept. For
                // example, groups a:[1,2] and b:[] give the table {a:1}. Two groups with the same
                // key throw ArgumentException.
                if (list.Any())
                {
                    this.wrappedDictioary.Add(list.Key, list.First());
                }
            } 
        }

        #endregion

        #region Rectify Collection members

        #region IEnumerable Implementation

        /// <summary>
        /// Returns the <see cref="IEnumerator{T}" /> for this collection.
        /// </summary>
        /// <returns><see cref="IEnumerator{T}" /> for this collection.</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Enumeration follows the dictionary's order, which is not insertion-ordered by
            // contract.
            return this.wrappedDictioary.GetEnumerator();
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

        #endregion

    }
}
