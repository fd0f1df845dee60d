namespace Gurux.SNMP
{
    /// <summary>
    /// The native half of the packet.
    /// </summary>
    public sealed partial class GXSNMPPacket
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public unsafe GXSNMPPacket()
            : this(ATL.PacketPtr.CoCreateInstance())
        {
        }

        /// <summary>
        /// Wraps the native packet whose id, already counted, is given.
        /// </summary>
        internal unsafe GXSNMPPacket(int packet)
        {
            m_base = (PacketHolder*)NativeMethods.AllocHolder(packet);
        }

        ~GXSNMPPacket()
        {
            Dispose(false);
        }

        /// <summary>
        /// Command of the packet; a reply sets it to Response.
        /// </summary>
        public unsafe SnmpCommand Command
        {
            get
            {
                return (SnmpCommand)GetBase()->Command;
            }
            set
            {
                GetBase()->Command = (int)value;
            }
        }

        /// <summary>
        /// SNMP version of the packet.
        /// </summary>
        public unsafe SNMPVersion Version
        {
            get
            {
                return (SNMPVersion)GetBase()->Version;
            }
            set
            {
                GetBase()->Version = (int)value;
            }
        }

        /// <summary>
        /// Error status; in a Bulk request, the count of non-repeaters.
        /// </summary>
        public unsafe int ErrorStatus
        {
            get
            {
                return GetBase()->ErrorStatus;
            }
            set
            {
                GetBase()->ErrorStatus = value;
            }
        }

        /// <summary>
        /// Index of the item in error, from 1; in a Bulk request, the max-repetitions.
        /// </summary>
        public unsafe int ErrorIndex
        {
            get
            {
                return GetBase()->ErrorIndex;
            }
            set
            {
                GetBase()->ErrorIndex = value;
            }
        }

        /// <summary>
        /// Name of the error status.
        /// </summary>
        public unsafe string ErrorStatusAsString
        {
            get
            {
                return GetBase()->ErrorStatusAsString;
            }
        }

        /// <summary>
        /// Data items of the packet.
        /// </summary>
        public unsafe GXSNMPDataItemCollection DataItems
        {
            get
            {
                return new GXSNMPDataItemCollection(GetBase()->DataItems);
            }
        }

        private unsafe void __dtor()
        {
            NativeMethods.FreeHolder(m_base);
            m_base = null;
        }
    }
}
