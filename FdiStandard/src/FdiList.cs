using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Fdi
{
    /// <summary>
    /// A generic list that implements required interfaces.
    /// </summary>
    [Serializable]
    [CollectionDataContractAttribute]
    public class FdiList<T> : List<T>, IVerifiable where T : FdiDataType<T>
    {
        #region ctor

        /// <summary>
        /// Constructs an <see cref="FdiList{T}"/> object.
        /// </summary>
        public FdiList()
        {

        }

        /// <summary>
        /// Constructs an <see cref="FdiList{T}"/> object and initializes it with the specified item.
        /// </summary>
        /// <param name="item">An item of type <typeparamref name="T"/> that is held by this list.</param>
        public FdiList(T item)
        {
            // A null item is added as it is; Verify would then fail on it with a null dereference.
            Add(item);
        }

        /// <summary>
        /// Constructs an <see cref="FdiList{T}"/> object and initializes it with the specified items.
        /// </summary>
        /// <param name="items">An array of items of type <typeparamref name="T"/> that are held by this list.</param>
        public FdiList(T[] items)
        {
            // AddRange throws ArgumentNullException when items is null.
            AddRange(items);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new list that holds a clone of each item of this list.
        /// </summary>
        /// <returns>The cloned list.</returns>
        public virtual FdiList<T> Clone()
        {
            // This is a deep copy: each element is cloned through FdiDataType Clone, so changing
            // the copy does not touch the items of this list.
            FdiList<T> clone = new FdiList<T>();
            foreach (T item in this)
            {
                clone.Add(item.Clone());
            }

            return clone;
        }

        #endregion

        #region IVerifiable Members

        /// <summary>
        /// Check the array for null values and the inner items for validity.
        /// </summary>
        /// <exception cref="VerifyException">If the array is empty.</exception>
        public void Verify()
        {
            // An empty list is rejected on purpose, so callers must not send empty request lists.
            // For example, a ReadSpecifier list with no entries fails with "ReadSpecifier list
            // shall not be empty."
            if (Count == 0)
            {
                throw new VerifyException(typeof(T).Name + " list shall not be empty.");
            }

            // Each item checks itself; the first invalid item stops verification by throwing.
            foreach (T item in this)
            {
                item.Verify();
            }
        }

        #endregion
    }

}
