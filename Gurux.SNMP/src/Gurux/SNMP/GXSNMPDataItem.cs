/*
 * Managed wrapper around a native SNMP data item reached through m_base. GetBase guards access to
 * the native interface, throwing ObjectDisposedException when m_base is null, so GetOcx fails the
 * same way after disposal. Both Dispose paths end in __dtor.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Gurux.SNMP
{
    public sealed partial class GXSNMPDataItem : IDisposable, Gurux.Common.IGXComponentHost
    {
        internal unsafe DataItemHolder* m_base;

        internal unsafe Gurux.SNMP.GuruxSNMPLib.IGXSNMPDataItem* GetBase()
        {
            if (this.m_base == null)
            {
                throw new System.ObjectDisposedException("GXSNMPDataItem");
            }
            // The interface pointer is read at a fixed offset inside the holder that m_base points
            // to.
            return NativeMethods.GetDataItem((ATL.DataItemPtr*)((IntPtr)this.m_base + 16));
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
            Dispose(true);
            // After an explicit Dispose, SuppressFinalize keeps any finalizer from repeating the
            // teardown.
            GC.SuppressFinalize(this);
        }
    }
}
