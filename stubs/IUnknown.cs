// Stand-in for COM's IUnknown and ATL's smart pointers: a native pointer is a pointer to a 4-byte
// slot that holds the id of an object in this object table, 0 for none. The table counts one
// reference per slot, as AddRef and Release do, and forgets an object at 0.
using System.Collections.Generic;

/// <summary>
/// A slot holding the id of an object in the object table.
/// </summary>
public struct IUnknown
{
    private static readonly Dictionary<int, object> s_objects = new Dictionary<int, object>();
    private static readonly Dictionary<object, int> s_ids = new Dictionary<object, int>();
    private static readonly Dictionary<int, int> s_counts = new Dictionary<int, int>();
    private static int s_next;

    private int m_id;

    /// <summary>
    /// The object behind this slot.
    /// </summary>
    public object Object
    {
        get { return GetObject(m_id); }
    }

    /// <summary>
    /// Gives the id of an object, counted once more for the slot that receives it.
    /// </summary>
    public static int AddRef(object value)
    {
        lock (s_objects)
        {
            int id;
            if (!s_ids.TryGetValue(value, out id))
            {
                id = ++s_next;
                s_ids[value] = id;
                s_objects[id] = value;
                s_counts[id] = 0;
            }
            ++s_counts[id];
            return id;
        }
    }

    /// <summary>
    /// Counts one reference to an object down; at 0 the object is forgotten.
    /// </summary>
    public static void Release(int id)
    {
        object value;
        lock (s_objects)
        {
            if (!s_objects.TryGetValue(id, out value) || --s_counts[id] != 0)
            {
                return;
            }
            s_objects.Remove(id);
            s_ids.Remove(value);
            s_counts.Remove(id);
        }
        // An engine session closes when its last reference goes, as a COM object's destructor runs.
        (value as Gurux.SNMP.GuruxSNMPLib.Session)?.Dispose();
    }

    /// <summary>
    /// The object behind an id, or null.
    /// </summary>
    public static object GetObject(int id)
    {
        object value;
        lock (s_objects)
        {
            s_objects.TryGetValue(id, out value);
        }
        return value;
    }
}

namespace ATL
{
    using Gurux.SNMP.GuruxSNMPLib;

    /// <summary>
    /// A slot of any object.
    /// </summary>
    public struct UnknownPtr
    {
        private int m_id;

        /// <summary>
        /// Releases the object in the slot and empties it.
        /// </summary>
        public void Release()
        {
            IUnknown.Release(m_id);
            m_id = 0;
        }

        /// <summary>
        /// Puts an id, already counted, in the slot.
        /// </summary>
        public void Attach(int id)
        {
            m_id = id;
        }
    }

    /// <summary>
    /// A slot of an SNMP session.
    /// </summary>
    public struct SnmpPtr
    {
        private int m_id;

        /// <summary>
        /// Creates a session and gives its id.
        /// </summary>
        public static int CoCreateInstance()
        {
            return IUnknown.AddRef(new Session());
        }
    }

    /// <summary>
    /// A slot of a packet.
    /// </summary>
    public struct PacketPtr
    {
        private int m_id;

        /// <summary>
        /// Creates a packet and gives its id.
        /// </summary>
        public static int CoCreateInstance()
        {
            return IUnknown.AddRef(new Packet());
        }
    }

    /// <summary>
    /// A slot of a data item.
    /// </summary>
    public struct DataItemPtr
    {
        private int m_id;

        /// <summary>
        /// Creates a data item and gives its id.
        /// </summary>
        public static int CoCreateInstance()
        {
            return IUnknown.AddRef(new DataItem());
        }
    }

    /// <summary>
    /// A slot of a data item list.
    /// </summary>
    public struct DataItemCollectionPtr
    {
        private int m_id;
    }
}
