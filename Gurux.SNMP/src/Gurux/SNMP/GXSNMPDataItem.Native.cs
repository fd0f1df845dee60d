namespace Gurux.SNMP
{
    /// <summary>
    /// The native half of the data item.
    /// </summary>
    public sealed partial class GXSNMPDataItem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public unsafe GXSNMPDataItem()
            : this(ATL.DataItemPtr.CoCreateInstance())
        {
        }

        /// <summary>
        /// Wraps the native item whose id, already counted, is given.
        /// </summary>
        internal unsafe GXSNMPDataItem(int item)
        {
            m_base = (DataItemHolder*)NativeMethods.AllocHolder(item);
        }

        ~GXSNMPDataItem()
        {
            Dispose(false);
        }

        /// <summary>
        /// Object identifier, in dotted form.
        /// </summary>
        public unsafe string OID
        {
            get
            {
                return GetBase()->OID;
            }
            set
            {
                GetBase()->OID = value;
            }
        }

        /// <summary>
        /// Type of the value.
        /// </summary>
        public unsafe SnmpType Type
        {
            get
            {
                return (SnmpType)GetBase()->Type;
            }
            set
            {
                GetBase()->Type = (int)value;
            }
        }

        /// <summary>
        /// The value; null is sent as Null.
        /// </summary>
        public unsafe object Data
        {
            get
            {
                return GetBase()->Data;
            }
            set
            {
                GetBase()->Data = value;
            }
        }

        private unsafe void __dtor()
        {
            NativeMethods.FreeHolder(m_base);
            m_base = null;
        }
    }
}
