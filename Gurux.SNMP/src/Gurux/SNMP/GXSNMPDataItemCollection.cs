/*
 * Managed list of SNMP data items backed by a native collection pointer, plus the enumerator that
 * walks it. Access goes through GetBase, which throws ObjectDisposedException once m_base is null,
 * so enumeration cannot start on a disposed collection. The enumerator exposes items through
 * Current, which refuses to return when no item is held. Its teardown only drops the source
 * enumerator reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Gurux.SNMP
{
    public partial class GXSNMPDataItemCollection : System.Collections.Generic.IList<GXSNMPDataItem>, System.IDisposable, Gurux.Common.IGXComponentHost
	{
        private unsafe DataItemCollectionHolder* m_base;

        internal unsafe Gurux.SNMP.GuruxSNMPLib.IGXSNMPDataItemCollection* GetBase()
        {
            if (this.m_base == null)
            {
                throw new System.ObjectDisposedException("GXSNMPDataItemCollection");
            }
            // As with the other wrappers, the native interface pointer sits at a fixed offset
            // inside the holder.
            return NativeMethods.GetDataItemCollection((ATL.DataItemCollectionPtr*)((IntPtr)this.m_base + 16));
		}

		/// <summary>
		/// Retrieves a reference to the underlying ActiveX control.
		/// </summary>
		[Description("Retrieves a reference to the underlying ActiveX control.")]
		internal unsafe virtual object GetOcx() 
		{
			return NativeMethods.GetObjectForUnknown((IUnknown*)this.GetBase());
		}

		#region IGXComponentHost Members
		object Gurux.Common.IGXComponentHost.GetOcx()
		{
			return this.GetOcx();
		}
		#endregion

        #region IList<GXSNMPDataItem> Members

        /// <summary>
        /// Returns GetEnumerator.
        /// </summary>
        public unsafe virtual IEnumerator<GXSNMPDataItem> GetEnumerator()
        {
            // GetBase runs before the enumerator is built, so a disposed collection fails here
            // rather than during iteration.
            return new SnmpDataItemEnumerator(GetBase());
        }

        #endregion

        void __Finalize()
		{
          this.__dtor();
        }

        /// <summary>
        /// Virtual so a derived collection can add its own cleanup; both branches end in __dtor,
        /// the disposing branch through __Finalize.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing) 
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
          GC.SuppressFinalize(this);
        }
	}
}

internal partial class SnmpDataItemEnumerator : System.Collections.Generic.IEnumerator<Gurux.SNMP.GXSNMPDataItem>
{
    private object m_SourceEnum;
    private object m_Source;
    private Gurux.SNMP.GXSNMPDataItem m_item;
    private object m_lock;

    void __Finalize()
    {
        this.__dtor();
    }

    void __dtor()
    {
        m_SourceEnum = null;
    }

    #region IEnumerator Members

    /// <summary>
    /// The non-generic Current forwards to the typed one, so it throws under the same condition.
    /// </summary>
    object System.Collections.IEnumerator.Current
    {
        get
        {
            return Current;
        }
    }

    #endregion

    #region IEnumerator<GXSNMPDataItem> Members

    public virtual Gurux.SNMP.GXSNMPDataItem Current
    {
        get
        {
            // A null m_item is reported as ObjectDisposedException, with ToString supplying the
            // object name.
            if (m_item == null)
            {
                throw new System.ObjectDisposedException(this.ToString());
            }
            return m_item;
        }
    }

    #endregion

    protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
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
        GC.SuppressFinalize(this);
    }
}
