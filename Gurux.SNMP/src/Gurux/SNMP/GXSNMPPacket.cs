/*
 * Managed wrapper for a native SNMP packet, the type passed to GXSNMP's ReceivedEventHandler.
 * GetBase throws ObjectDisposedException when m_base is null, so GetOcx and the
 * IGXComponentHost.GetOcx forward share that check. Dispose with either flag ends in __dtor.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Gurux.SNMP
{
    /// <summary>
    /// SNMP Packet that handle SNMP commands.
    /// </summary>
    public sealed partial class GXSNMPPacket : IDisposable, Gurux.Common.IGXComponentHost
    {
        private unsafe PacketHolder* m_base;

        internal unsafe Gurux.SNMP.GuruxSNMPLib.IGXSNMPPacket* GetBase()
        {
			if (this.m_base == null)
			{
				throw new System.ObjectDisposedException("GXSNMPPacket");
			}
            // Reads the interface pointer at a fixed offset within the holder that m_base points
            // to.
            return NativeMethods.GetPacket((ATL.PacketPtr*)((IntPtr)this.m_base + 16));
		}

        /// <summary>
        /// Retrieves a reference to the underlying ActiveX control.
        /// </summary>
        [Description("Retrieves a reference to the underlying ActiveX control.")]
        internal unsafe object GetOcx()
        {
            return NativeMethods.GetObjectForUnknown((IUnknown*)this.GetBase());
        }

        #region IGXComponentHost Members

        object Gurux.Common.IGXComponentHost.GetOcx()
        {
            return this.GetOcx();
        }

        #endregion

        private void __Finalize()
        {
            this.__dtor();
        }

        protected void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
        {
            if (disposing)
            {
                // dispose managed resources
                this.__Finalize();
            }
            else
            {
                // Finalize for unmanaged resources
                this.__dtor();
            }
        }

        public void Dispose()
        {
            // Runs the disposing path, then GC.SuppressFinalize tells the runtime not to finalize
            // this object afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
