/*
 * Exposes a native data item list as a list of GXSNMPDataItem wrappers, with an enumerator over
 * the same native list. Every member forwards to the native list through GetBase. Each item read,
 * by index or by enumeration, is wrapped anew from the id the engine returns, so two reads of one
 * position give distinct wrappers over one native item.
 */
using System.Collections;
using System.Collections.Generic;

namespace Gurux.SNMP
{
    /// <summary>
    /// The native half of the data item collection.
    /// </summary>
    public partial class GXSNMPDataItemCollection
    {
        /// <summary>
        /// Wraps the native list whose id, already counted, is given.
        /// </summary>
        internal unsafe GXSNMPDataItemCollection(int collection)
        {
            m_base = (DataItemCollectionHolder*)NativeMethods.AllocHolder(collection);
        }

        ~GXSNMPDataItemCollection()
        {
            Dispose(false);
        }

        #region IList<GXSNMPDataItem> Members

        public unsafe GXSNMPDataItem this[int index]
        {
            get
            {
                // GetItem gives an item id, and the new wrapper takes it into its own holder.
                return new GXSNMPDataItem(GetBase()->GetItem(index));
            }
            set
            {
                GetBase()->SetItem(index, value.GetBase());
            }
        }

        public unsafe int Count
        {
            get
            {
                return GetBase()->Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public unsafe int IndexOf(GXSNMPDataItem item)
        {
            return GetBase()->IndexOf(item.GetBase());
        }

        public unsafe void Insert(int index, GXSNMPDataItem item)
        {
            GetBase()->Insert(index, item.GetBase());
        }

        public unsafe void RemoveAt(int index)
        {
            GetBase()->RemoveAt(index);
        }

        /// <summary>
        /// Inserting at the current Count appends, so with 3 items the new one goes to index 3.
        /// </summary>
        public void Add(GXSNMPDataItem item)
        {
            Insert(Count, item);
        }

        public unsafe void Clear()
        {
            GetBase()->Clear();
        }

        public bool Contains(GXSNMPDataItem item)
        {
            // Relies on IndexOf giving -1 for an item that is not in the list.
            return IndexOf(item) != -1;
        }

        public void CopyTo(GXSNMPDataItem[] array, int arrayIndex)
        {
            // Count is read again on every pass; with 3 items and arrayIndex 2 the wrappers land
            // in array[2], array[3] and array[4], and a shorter array throws
            // IndexOutOfRangeException.
            for (int pos = 0; pos != Count; ++pos)
            {
                array[arrayIndex + pos] = this[pos];
            }
        }

        public bool Remove(GXSNMPDataItem item)
        {
            // Only the first match is removed, and the return says whether one was found.
            int index = IndexOf(item);
            if (index != -1)
            {
                RemoveAt(index);
            }
            return index != -1;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        private unsafe void __dtor()
        {
            NativeMethods.FreeHolder(m_base);
            m_base = null;
        }
    }
}

/// <summary>
/// Enumerates the items of a native list; it holds the list itself, not its wrapper.
/// </summary>
internal partial class SnmpDataItemEnumerator
{
    internal unsafe SnmpDataItemEnumerator(Gurux.SNMP.GuruxSNMPLib.IGXSNMPDataItemCollection* source)
    {
        m_lock = new object();
        m_Source = source->NewEnum;
        m_SourceEnum = ((IEnumerable)m_Source).GetEnumerator();
    }

    ~SnmpDataItemEnumerator()
    {
        Dispose(false);
    }

    public bool MoveNext()
    {
        // The lock keeps MoveNext and Reset from changing m_item and m_SourceEnum under each
        // other.
        lock (m_lock)
        {
            IEnumerator e = (IEnumerator)m_SourceEnum;
            // Past the end m_item becomes null, so false comes back with no current item.
            m_item = e.MoveNext() ? new Gurux.SNMP.GXSNMPDataItem((int)e.Current) : null;
            return m_item != null;
        }
    }

    public void Reset()
    {
        lock (m_lock)
        {
            // A fresh enumerator is taken from the source rather than rewinding the old one.
            m_SourceEnum = ((IEnumerable)m_Source).GetEnumerator();
            m_item = null;
        }
    }
}
