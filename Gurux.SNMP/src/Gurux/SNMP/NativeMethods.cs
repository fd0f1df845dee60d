using System;
using System.Runtime.InteropServices;

namespace Gurux.SNMP
{
    /// <summary>
    /// Holder of a native session: the object slot at offset 16 and the event sink slot at offset 20.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct SnmpHolder
    {
    }

    /// <summary>
    /// Holder of a native packet: the object slot at offset 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct PacketHolder
    {
    }

    /// <summary>
    /// Holder of a native data item: the object slot at offset 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct DataItemHolder
    {
    }

    /// <summary>
    /// Holder of a native data item list: the object slot at offset 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct DataItemCollectionHolder
    {
    }

    /// <summary>
    /// Counts the event handlers of a component.
    /// </summary>
    internal struct EventSink
    {
        public int Count;
    }

    /// <summary>
    /// Glue between the wrappers and the native engine.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        internal static Gurux.SNMP.GuruxSNMPLib.IGXSNMP2* GetSnmp(ATL.SnmpPtr* p)
        {
            return (Gurux.SNMP.GuruxSNMPLib.IGXSNMP2*)p;
        }

        internal static Gurux.SNMP.GuruxSNMPLib.IGXSNMPPacket* GetPacket(ATL.PacketPtr* p)
        {
            return (Gurux.SNMP.GuruxSNMPLib.IGXSNMPPacket*)p;
        }

        internal static Gurux.SNMP.GuruxSNMPLib.IGXSNMPDataItem* GetDataItem(ATL.DataItemPtr* p)
        {
            return (Gurux.SNMP.GuruxSNMPLib.IGXSNMPDataItem*)p;
        }

        internal static Gurux.SNMP.GuruxSNMPLib.IGXSNMPDataItemCollection* GetDataItemCollection(ATL.DataItemCollectionPtr* p)
        {
            return (Gurux.SNMP.GuruxSNMPLib.IGXSNMPDataItemCollection*)p;
        }

        /// <summary>
        /// Returns the engine object behind a native pointer.
        /// </summary>
        internal static object GetObjectForUnknown(IUnknown* p)
        {
            return p->Object;
        }

        /// <summary>
        /// Releases the object in a slot and puts value, an id already counted, in its place.
        /// </summary>
        internal static void ResetPointer(ATL.UnknownPtr* p, int value)
        {
            p->Release();
            p->Attach(value);
        }

        /// <summary>
        /// Creates an event sink that counts no handler yet.
        /// </summary>
        internal static EventSink* CreateEventSink()
        {
            EventSink* sink = (EventSink*)Marshal.AllocHGlobal(sizeof(EventSink));
            sink->Count = 0;
            return sink;
        }

        /// <summary>
        /// Counts one handler down, or all when forced, and frees the sink at 0.
        /// </summary>
        /// <returns>The handlers that are left.</returns>
        internal static int ReleaseEventSink(EventSink* sink, bool force)
        {
            if (force || --sink->Count <= 0)
            {
                Marshal.FreeHGlobal((IntPtr)sink);
                return 0;
            }
            return sink->Count;
        }

        /// <summary>
        /// Allocates a zeroed holder and puts id, already counted, in its object slot.
        /// </summary>
        internal static IntPtr AllocHolder(int id)
        {
            byte* p = (byte*)Marshal.AllocHGlobal(24);
            for (int pos = 0; pos != 24; ++pos)
            {
                p[pos] = 0;
            }
            ((ATL.UnknownPtr*)(p + 16))->Attach(id);
            return (IntPtr)p;
        }

        /// <summary>
        /// Releases the object in a holder's slot and frees the holder; null is ignored.
        /// </summary>
        internal static void FreeHolder(void* holder)
        {
            if (holder != null)
            {
                ResetPointer((ATL.UnknownPtr*)((byte*)holder + 16), 0);
                Marshal.FreeHGlobal((IntPtr)holder);
            }
        }
    }
}
