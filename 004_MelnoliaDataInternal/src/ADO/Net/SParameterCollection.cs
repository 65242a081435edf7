/*
 * Keeps an ordered list of SParameter objects and tracks membership through each parameter's
 * IsInCollection flag. Add and Insert reject a parameter already flagged by any collection, and
 * Clear, Remove and RemoveAt clear the flag so the parameter can be reused. While a parameter is
 * held, the collection subscribes to its Changed event and re-raises it as its own Changed event.
 * Every add, insert, replace, remove or clear also raises that event once. Name lookups compare
 * with ordinal case-insensitive matching and stop at the first match. Cloning copies each
 * parameter into a new collection.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Melnolia.Data.Internal.ADO.Net.Properties;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// Melnolia Parameter Collection, it is not intended for direct use by end-users,
    /// use the one referenced by the command object instead 
    /// </summary>	
    public class SParameterCollection : DbParameterCollection, ICloneable
    {
        #region Member Variables

        /// <summary>
        /// Positions in this list are the indices used by the indexers, IndexOf, Insert and
        /// RemoveAt; the order is insertion order unless Insert places an item elsewhere.
        /// </summary>
        IList m_Parameters = new ArrayList();

        // event handler
        ChangedEventHandler agg;

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SParameterCollection"/> class.
        /// </summary>
        protected internal SParameterCollection() : base()
        {
            SLog.LogFunctionEntrance();
        }
        #endregion


        #region Properties
        /// <inheritdoc cref="System.Data.Common.DbParameterCollection.Count" />
        public override int Count
        {
            get
            {
                return m_Parameters.Count;
            }
        }

        #region For Binding

        /// <inheritdoc cref="System.Data.Common.DbParameterCollection.IsFixedSize" />
        public override bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc cref="System.Data.Common.DbParameterCollection.IsReadOnly" />
        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc cref="System.Data.Common.DbParameterCollection.IsSynchronized" />
        public override bool IsSynchronized
        {
            get
            {
                return m_Parameters.IsSynchronized;
            }
        }

        /// <inheritdoc cref="System.Data.Common.DbParameterCollection.SyncRoot" />
        public override object SyncRoot
        {
            get
            {
                return m_Parameters.SyncRoot;
            }
        }

        /// <inheritdoc cref="System.Data.Common.DbParameterCollection.this[int]" />
        public new SParameter this[int index]
        {
            get
            {
                return (SParameter)m_Parameters[index];
            }
            set
            {
                // A null value is rejected before anything changes; the parameter being replaced,
                // if any, is unflagged so it may be added elsewhere.
                CheckNull(value);

                if (m_Parameters[index] != null)
                {
                    (m_Parameters[index] as SParameter).IsInCollection = false;
                }

                value.Changed += ParameterChanged;
                value.IsInCollection = true;

                m_Parameters[index] = value;

                OnChanged(EventArgs.Empty);
            }
        }

        /// <inheritdoc cref="System.Data.Common.DbParameterCollection.this[string]" />
        public new SParameter this[string parameterName]
        {
            get
            {
                // IndexOf returns -1 for an unknown name, and reading the list at -1 throws
                // ArgumentOutOfRangeException.
                return (SParameter)m_Parameters[IndexOf(parameterName)];
            }
            set
            {
                // Like the integer indexer, this setter clears the flag on the parameter it
                // replaces and flags the new value as in a collection.
                int index = IndexOf(parameterName);
                value.Changed += ParameterChanged;
                (m_Parameters[index] as SParameter).IsInCollection = false;
                value.IsInCollection = true;
                m_Parameters[index] = value;

                OnChanged(EventArgs.Empty);
            }
        }

        #endregion
        #endregion

        #region Public Methods

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int Add(object value)
        {
            SLog.LogFunctionEntrance(value);

            // CheckType throws ArgumentNullException for null and InvalidCastException for
            // anything that is not an SParameter, so the as conversion below cannot yield null.
            CheckType(value);
            SParameter param = value as SParameter;

            // The flag is shared across collections, so this rejects adding the same parameter
            // twice to this collection and also adding one that another collection still holds.
            if (param.IsInCollection)
            {
                SLog.LogError(Resources.ADD_DUPLICATE_PARAM);

                throw new ArgumentException(Resources.ADD_DUPLICATE_PARAM);
            }

            param.IsInCollection = true;
            param.Changed += ParameterChanged;

            // ArrayList.Add appends and returns the new position; adding to a collection of 2
            // parameters returns 2.
            int index = m_Parameters.Add(value);

            OnChanged(EventArgs.Empty);

            return index;
        }

        /// <summary>
        /// Inherited from <see cref="DbParameterCollection.Add(object)" />.
        /// </summary>
        /// <param name="value"> The <see cref="SParameter"/> to be added into the collection</param>
        /// <returns>The location where the Parameter is added.</returns>
        /// <exception cref="System.ArgumentException">Throws an exception when the Parameter exists in any collection.</exception>
		public int Add(SParameter value)
        {
            SLog.LogFunctionEntrance(value);

            CheckNull(value);

            // The same membership rule as the object overload applies; only the type check is
            // skipped because the signature already guarantees an SParameter.
            if (value.IsInCollection)
            {
                SLog.LogError(Resources.ADD_DUPLICATE_PARAM);

                throw new ArgumentException(Resources.ADD_DUPLICATE_PARAM);
            }

            value.IsInCollection = true;
            value.Changed += ParameterChanged;

            int index = m_Parameters.Add(value);

            OnChanged(EventArgs.Empty);

            return index;
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void AddRange(Array values)
        {
            SLog.LogFunctionEntrance(values);

            // Each element goes through Add(object), so one bad element throws after earlier
            // elements have already been added, and those stay in the collection; each successful
            // element raises its own Changed event.
            foreach (object param in values)
            {
                Add(param);
            }
        }

        /// <inheritdoc cref="SParameterCollection.AddRange(System.Array)" />
        public void AddRange(SParameter[] values)
        {
            SLog.LogFunctionEntrance((object[])values);

            foreach (SParameter param in values)
            {
                this.Add(param);
            }
        }

        /// <inheritdoc />
        public override void Clear()
        {
            SLog.LogFunctionEntrance();

            // Unflagging and unsubscribing every parameter before the list is emptied lets them
            // join another collection and stops their changes from reaching this collection's
            // subscribers; one Changed event follows.
            foreach( SParameter param in m_Parameters )
            {
                param.IsInCollection = false;
                param.Changed -= ParameterChanged;
            }

            m_Parameters.Clear();

            OnChanged(EventArgs.Empty);
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Contains(object value)
        {
            SLog.LogFunctionEntrance(value);
            CheckType(value);

            // ArrayList.Contains compares with Equals, whereas the string overload matches on
            // ParameterName.
            return m_Parameters.Contains(value);
        }

        /// <summary>
        /// Inherited from <see cref="DbParameterCollection.Contains(object)" />.
        /// </summary>
        /// <param name="value"> The <see cref="SParameter"/> to search for in the collection.</param> 
        /// <returns>Whether the Parameter exists in the collection.</returns>
        public bool Contains(SParameter value)
        {
            SLog.LogFunctionEntrance(value);
            CheckNull(value);

            return m_Parameters.Contains(value);
        }

        /// <inheritdoc />
        public override bool Contains(string parameterName)
        {
            SLog.LogFunctionEntrance(parameterName);

            foreach (SParameter param in m_Parameters)
            {
                // Ordinal case-insensitive comparison, so "@P1" matches a parameter named "@p1".
                if (parameterName.Equals(param.ParameterName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void CopyTo(Array array, int index)
        {
            SLog.LogFunctionEntrance(array, index);

            Utilities.NullCheck("array", array);
            m_Parameters.CopyTo(array, index);
        }

        /// <summary>
        /// Inherited from <see cref="DbParameterCollection.CopyTo(Array, int)" />.
        /// </summary>
        /// <param name="array">The destination array to copy the elements to.</param>
        /// <param name="index">The 0-based index in the destination array at which copying should begin.</param>
        public void CopyTo(SParameter[] array, int index)
        {
            SLog.LogFunctionEntrance(array, index);

            Utilities.NullCheck("array", array);
            m_Parameters.CopyTo(array, index);
        }

        /// <inheritdoc />
        public override IEnumerator GetEnumerator()
        {
            SLog.LogFunctionEntrance();
            // This is the list's own enumerator, so adding or removing parameters during
            // enumeration makes it throw InvalidOperationException.
            return m_Parameters.GetEnumerator();
        }

        /// <inheritdoc />
        protected override DbParameter GetParameter(int index)
        {
            SLog.LogFunctionEntrance(index);
            return (DbParameter)m_Parameters[index];
        }

        /// <inheritdoc />
        protected override DbParameter GetParameter(string parameterName)
        {
            SLog.LogFunctionEntrance(parameterName);

            // Reached through the DbParameterCollection string indexer. Unlike IndexOf, which
            // returns -1, an unknown name throws ArgumentOutOfRangeException carrying the name.
            foreach (SParameter param in m_Parameters)
            {
                if (parameterName.Equals(param.ParameterName, StringComparison.OrdinalIgnoreCase))
                {
                    return param;
                }
            }

            SLog.LogError(Resources.INVALID_PARAM_NAME + parameterName);

            throw new ArgumentOutOfRangeException(Resources.INVALID_PARAM_NAME + parameterName);
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int IndexOf(object value)
        {
            SLog.LogFunctionEntrance(value);

            CheckType(value);
            return m_Parameters.IndexOf(value);
        }

        /// <summary>
        /// Inherited from <see cref="DbParameterCollection.IndexOf(object)" />.
        /// </summary>
        /// <param name="value">The SParameter object in the collection to locate.</param>
        /// <returns>The zero-based index of the SParameter object, or -1 if the SParameter object is not found in the collection.
        /// </returns>
        public int IndexOf(SParameter value)
        {
            SLog.LogFunctionEntrance(value);

            CheckNull(value);
            return m_Parameters.IndexOf(value);
        }

        /// <inheritdoc />
        public override int IndexOf(string parameterName)
        {
            SLog.LogFunctionEntrance(parameterName);

            // The counter advances in step with the foreach, so for names "a", "B", "c" a lookup
            // of "b" returns 1, and an unmatched name returns -1.
            int index = 0;

            foreach (SParameter param in m_Parameters)
            {
                if ( parameterName.Equals(param.ParameterName, StringComparison.OrdinalIgnoreCase) )
                {
                    return index;
                }
                index += 1;
            }

            return -1;
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Insert(int index, object value)
        {
            SLog.LogFunctionEntrance(index, value);
            CheckType(value);
            SParameter param = value as SParameter;

            // Insert follows the same rules as Add; ArrayList.Insert accepts indices from 0 to
            // Count, and Count appends.
            if (param.IsInCollection)
            {
                SLog.LogError(Resources.ADD_DUPLICATE_PARAM);

                throw new ArgumentException(Resources.ADD_DUPLICATE_PARAM);
            }

            param.IsInCollection = true;
            param.Changed += ParameterChanged;

            m_Parameters.Insert(index, param);

            OnChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Inherited from <see cref="DbParameterCollection.Insert(int, object)" />.
        /// </summary>
        /// <param name="index">The Location to insert the SParameter into the collection.</param>
        /// <param name="value">The SParameter Object to be inserted into the collection.</param>
        public void Insert(int index, SParameter value)
        {
            SLog.LogFunctionEntrance(index, value);

            CheckNull(value);

            if (value.IsInCollection)
            {
                SLog.LogError(Resources.ADD_DUPLICATE_PARAM);

                throw new ArgumentException(Resources.ADD_DUPLICATE_PARAM);
            }

            value.IsInCollection = true;
            value.Changed += ParameterChanged;

            m_Parameters.Insert(index, value);

            OnChanged(EventArgs.Empty);
        }

        /// <inheritdoc />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Remove(object value)
        {
            SLog.LogFunctionEntrance(value);

            CheckType(value);
            // A value that is not present is ignored without raising Changed.
            if (m_Parameters.Contains(value))
            {
                (value as SParameter).IsInCollection = false;

                (value as SParameter).Changed -= ParameterChanged;

                m_Parameters.Remove(value);

                OnChanged(EventArgs.Empty);
            }
        }

        /// <inheritdoc cref="Remove(object)" />
        public void Remove(SParameter value)
        {
            SLog.LogFunctionEntrance(value);

            CheckNull(value);
            if (m_Parameters.Contains(value))
            {
                value.IsInCollection = false;

                value.Changed -= ParameterChanged;

                m_Parameters.Remove(value);

                OnChanged(EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public override void RemoveAt(int index)
        {
            SLog.LogFunctionEntrance(index);

            // An out-of-range index throws at this read, before any flag or subscription changes.
            SParameter param = m_Parameters[index] as SParameter;

            if (param != null)
            {
                param.IsInCollection = false;

                param.Changed -= ParameterChanged;
            }
            
            m_Parameters.RemoveAt(index);

            OnChanged(EventArgs.Empty);
        }

        /// <inheritdoc />
        public override void RemoveAt(string parameterName)
        {
            SLog.LogFunctionEntrance(parameterName);

            // Only the first parameter whose name matches is removed, because the method returns
            // right after it; an unmatched name throws ArgumentOutOfRangeException.
            for (int i = 0; i < m_Parameters.Count; i++)
            {
                SParameter param = m_Parameters[i] as SParameter;

                if (parameterName.Equals(param.ParameterName, StringComparison.OrdinalIgnoreCase))
                {
                    param.IsInCollection = false;

                    param.Changed -= ParameterChanged;

                    m_Parameters.RemoveAt(i);

                    OnChanged(EventArgs.Empty);

                    return;
                }

            }

            SLog.LogError(Resources.INVALID_PARAM_NAME + parameterName);

            throw new ArgumentOutOfRangeException(Resources.INVALID_PARAM_NAME + parameterName);
        }

        /// <inheritdoc />
        protected override void SetParameter(int index, DbParameter value)
        {
            SLog.LogFunctionEntrance(index, value);

            // Reached through the DbParameterCollection integer indexer; the new parameter is
            // flagged and the replaced one unflagged so it may be added elsewhere.
            CheckType(value);

            SParameter param = value as SParameter;
            param.IsInCollection = true;

            SParameter oldParam = m_Parameters[index] as SParameter;
            if (oldParam != null)
            {
                oldParam.IsInCollection = false;
            }

            m_Parameters[index] = param;

            OnChanged(EventArgs.Empty);
        }

        /// <inheritdoc />
        protected override void SetParameter(string parameterName, DbParameter value)
        {
            SLog.LogFunctionEntrance(parameterName, value);

            CheckType(value);

            // Replaces the first parameter whose name matches case-insensitively, unflagging it
            // and flagging the new one; an unmatched name throws ArgumentOutOfRangeException.
            for (int i = 0; i < m_Parameters.Count; i++)
            {
                SParameter param = m_Parameters[i] as SParameter;

                if (parameterName.Equals(param.ParameterName, StringComparison.OrdinalIgnoreCase))
                {
                    param.IsInCollection = false;

                    var newParam = value as SParameter;
                    newParam.IsInCollection = true;

                    m_Parameters[i] = newParam;

                    OnChanged(EventArgs.Empty);

                    return;
                }
            }

            SLog.LogError(Resources.INVALID_PARAM_NAME + parameterName);

            throw new ArgumentOutOfRangeException(Resources.INVALID_PARAM_NAME + parameterName);
        }

        /// <summary>
        /// Raises the <see cref="Changed"/> event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnChanged(EventArgs e)
        {
            // Subscribers always receive the collection as the sender; the method is virtual so a
            // derived collection can extend how the event is raised.
            if(agg != null)
            {
                agg(this, e);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// The null check runs first, so null gives ArgumentNullException rather than
        /// InvalidCastException.
        /// </summary>
        static void CheckType(object parameter)
        {
            CheckNull(parameter);

            if (!(parameter is SParameter))
            {
                throw new InvalidCastException(Resources.INVALID_PARAM_OBJECT);
            }
        }

        static void CheckNull(object parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(Resources.INVALID_PARAM_NULL);
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// Handles Changed from every held parameter and re-raises it with the collection as the
        /// sender, passing the original event arguments through unchanged.
        /// </summary>
        void ParameterChanged(object sender, EventArgs e)
        {
            // propegate the event to the group aggregator
            if(agg != null)
            {
                agg(this, e);
            }
        }
        #endregion

        #region Interface Implementations

        #region ICloneable Members

        /// <summary>
        /// Each clone goes through Add(object), so the new collection flags the copies and
        /// subscribes to their changes. Subscribers to this collection's Changed event are not
        /// carried over to the copy.
        /// </summary>
        object ICloneable.Clone()
        {
            SParameterCollection collection = new SParameterCollection();
            foreach (SParameter param in this)
            {
                collection.Add(param.Clone());
            }
            return collection;
        }

        /// <inheritdoc cref="ICloneable.Clone" />
        public virtual SParameterCollection Clone()
        {
            // The typed Clone delegates to the explicit interface implementation and casts its
            // result.
            return (SParameterCollection)(this as ICloneable).Clone();
        }
        #endregion
        #endregion

        /// <inheritdoc />
        public event ChangedEventHandler Changed
        {
            // Synchronized makes add and remove lock on this instance, so concurrent subscriptions
            // do not lose updates to agg, the delegate that OnChanged and ParameterChanged invoke.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.agg += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.agg -= value;
            }
            
        }
    }
}
