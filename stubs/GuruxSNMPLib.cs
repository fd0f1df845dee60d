// Stand-in for the native SNMP engine that the component reaches through pointers (see IUnknown.cs).
// It does the real work: SNMPv1/v2c messages in BER, community "public", over a UDP socket
// connected to the target, with a receive thread that answers the waiting request and raises events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;
using Gurux.Common;

namespace Gurux.SNMP.GuruxSNMPLib
{
    /// <summary>
    /// Events that the engine raises on the sink object whose id stands in the slot given to Advise.
    /// </summary>
    public interface IGXSNMPEvents
    {
        /// <summary>
        /// A message is received; packet is the id of a new packet, counted once.
        /// </summary>
        void OnReceived(int packet, string senderInfo);

        /// <summary>
        /// An error occurred after the connection was opened.
        /// </summary>
        void OnError(string errorInfo);

        /// <summary>
        /// The connection's state changes.
        /// </summary>
        void OnMediaStateChange(MediaState state);
    }

    /// <summary>
    /// The SNMP session behind a slot.
    /// </summary>
    public unsafe struct IGXSNMP2
    {
        private int m_id;

        private Session Session
        {
            get { return (Session)IUnknown.GetObject(m_id); }
        }

        public string HostName
        {
            get { return Session.HostName; }
            set { Session.HostName = value; }
        }

        public int Port
        {
            get { return Session.Port; }
            set { Session.Port = value; }
        }

        public bool IsOpen
        {
            get { return Session.IsOpen; }
        }

        public void Open()
        {
            Session.Open();
        }

        public void Close()
        {
            Session.Close();
        }

        /// <summary>
        /// Gives the slot that holds the id of the event sink.
        /// </summary>
        public void Advise(int* sink)
        {
            Session.Advise((IntPtr)sink);
        }

        /// <summary>
        /// Sends a packet without waiting for its reply.
        /// </summary>
        public void Send(IGXSNMPPacket* packet)
        {
            Session.Send((Packet)((IUnknown*)packet)->Object);
        }

        /// <summary>
        /// Sends a packet and waits up to waitTime milliseconds for its reply.
        /// </summary>
        public bool SendSync(IGXSNMPPacket* packet, int waitTime)
        {
            return Session.SendSync((Packet)((IUnknown*)packet)->Object, waitTime);
        }
    }

    /// <summary>
    /// The packet behind a slot.
    /// </summary>
    public struct IGXSNMPPacket
    {
        private static readonly string[] s_errors = { "noError", "tooBig", "noSuchName", "badValue", "readOnly",
            "genErr", "noAccess", "wrongType", "wrongLength", "wrongEncoding", "wrongValue", "noCreation",
            "inconsistentValue", "resourceUnavailable", "commitFailed", "undoFailed", "authorizationError",
            "notWritable", "inconsistentName" };

        private int m_id;

        private Packet Packet
        {
            get { return (Packet)IUnknown.GetObject(m_id); }
        }

        public int Command
        {
            get { return Packet.Command; }
            set { Packet.Command = value; }
        }

        public int Version
        {
            get { return Packet.Version; }
            set { Packet.Version = value; }
        }

        public int ErrorStatus
        {
            get { return Packet.ErrorStatus; }
            set { Packet.ErrorStatus = value; }
        }

        public int ErrorIndex
        {
            get { return Packet.ErrorIndex; }
            set { Packet.ErrorIndex = value; }
        }

        public string ErrorStatusAsString
        {
            get
            {
                int status = Packet.ErrorStatus;
                return status >= 0 && status < s_errors.Length ? s_errors[status] : status.ToString();
            }
        }

        /// <summary>
        /// The id of the packet's item list, counted once.
        /// </summary>
        public int DataItems
        {
            get { return IUnknown.AddRef(Packet.Items); }
        }
    }

    /// <summary>
    /// The data item behind a slot.
    /// </summary>
    public struct IGXSNMPDataItem
    {
        private int m_id;

        private DataItem Item
        {
            get { return (DataItem)IUnknown.GetObject(m_id); }
        }

        public string OID
        {
            get { return Item.OID; }
            set { Item.OID = value; }
        }

        public int Type
        {
            get { return Item.Type; }
            set { Item.Type = value; }
        }

        public object Data
        {
            get { return Item.Data; }
            set { Item.Data = value; }
        }
    }

    /// <summary>
    /// The data item list behind a slot.
    /// </summary>
    public unsafe struct IGXSNMPDataItemCollection
    {
        private int m_id;

        private List<DataItem> Items
        {
            get { return ((DataItemList)IUnknown.GetObject(m_id)).Items; }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// The list itself; enumerating it gives each item's id, counted once.
        /// </summary>
        public IEnumerable NewEnum
        {
            get { return (IEnumerable)IUnknown.GetObject(m_id); }
        }

        /// <summary>
        /// The id of the item at index, counted once.
        /// </summary>
        public int GetItem(int index)
        {
            return IUnknown.AddRef(Items[index]);
        }

        public void SetItem(int index, IGXSNMPDataItem* item)
        {
            Items[index] = (DataItem)((IUnknown*)item)->Object;
        }

        public void Insert(int index, IGXSNMPDataItem* item)
        {
            Items.Insert(index, (DataItem)((IUnknown*)item)->Object);
        }

        public int IndexOf(IGXSNMPDataItem* item)
        {
            return Items.IndexOf((DataItem)((IUnknown*)item)->Object);
        }

        public void RemoveAt(int index)
        {
            Items.RemoveAt(index);
        }

        public void Clear()
        {
            Items.Clear();
        }
    }

    internal sealed class DataItem
    {
        public string OID;
        public int Type;
        public object Data;
    }

    internal sealed class DataItemList : IEnumerable
    {
        public List<DataItem> Items = new List<DataItem>();

        public IEnumerator GetEnumerator()
        {
            foreach (DataItem it in Items.ToArray())
            {
                yield return IUnknown.AddRef(it);
            }
        }
    }

    internal sealed class Packet
    {
        public int Command, Version, RequestId, ErrorStatus, ErrorIndex;
        public DataItemList Items = new DataItemList();

        public byte[] Encode()
        {
            List<byte> list = new List<byte>();
            foreach (DataItem it in Items.Items)
            {
                list.AddRange(Ber.Tlv(0x30, Ber.Tlv(6, Ber.Oid(it.OID)), Ber.Encode(it.Type, it.Data)));
            }
            byte[] pdu = Ber.Tlv(Command, Ber.Int(2, RequestId), Ber.Int(2, ErrorStatus),
                Ber.Int(2, ErrorIndex), Ber.Tlv(0x30, list.ToArray()));
            return Ber.Tlv(0x30, Ber.Int(2, Version), Ber.Tlv(4, Encoding.ASCII.GetBytes("public")), pdu);
        }

        /// <summary>
        /// Reads a message; throws when the data is not an SNMP message.
        /// </summary>
        public static Packet Parse(byte[] data)
        {
            byte[] msg, c, pdu, list;
            int pos = 0;
            if (Ber.Read(data, ref pos, out msg) != 0x30 || pos != data.Length)
            {
                throw new FormatException();
            }
            Packet p = new Packet();
            pos = 0;
            p.Version = Ber.ReadInt(msg, ref pos);
            Ber.Read(msg, ref pos, out c);
            p.Command = Ber.Read(msg, ref pos, out pdu);
            pos = 0;
            p.RequestId = Ber.ReadInt(pdu, ref pos);
            p.ErrorStatus = Ber.ReadInt(pdu, ref pos);
            p.ErrorIndex = Ber.ReadInt(pdu, ref pos);
            Ber.Read(pdu, ref pos, out list);
            for (pos = 0; pos < list.Length;)
            {
                byte[] vb;
                int i = 0;
                Ber.Read(list, ref pos, out vb);
                DataItem it = new DataItem();
                Ber.Read(vb, ref i, out c);
                it.OID = Ber.OidString(c);
                it.Type = Ber.Read(vb, ref i, out c);
                it.Data = Ber.Decode(ref it.Type, c);
                p.Items.Items.Add(it);
            }
            return p;
        }
    }

    internal sealed unsafe class Session : IDisposable
    {
        public string HostName;
        public int Port;
        private Socket m_socket;
        private Thread m_thread;
        private IntPtr m_sink;
        private int m_requestId;
        private Packet m_pending;
        private readonly ManualResetEvent m_replied = new ManualResetEvent(false);
        private readonly object m_lock = new object();

        public bool IsOpen
        {
            get { return m_socket != null; }
        }

        private IGXSNMPEvents Sink
        {
            get
            {
                lock (m_lock)
                {
                    return m_sink == IntPtr.Zero ? null : IUnknown.GetObject(*(int*)m_sink) as IGXSNMPEvents;
                }
            }
        }

        public void Advise(IntPtr sink)
        {
            lock (m_lock)
            {
                m_sink = sink;
            }
        }

        public void Open()
        {
            Sink?.OnMediaStateChange(MediaState.Opening);
            IPAddress[] list = Dns.GetHostAddresses(HostName);
            IPAddress address = list.FirstOrDefault(it => it.AddressFamily == AddressFamily.InterNetwork) ?? list[0];
            Socket socket = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            socket.Connect(address, Port);
            m_socket = socket;
            m_thread = new Thread(Receive);
            m_thread.IsBackground = true;
            m_thread.Start(socket);
            Sink?.OnMediaStateChange(MediaState.Open);
        }

        public void Close()
        {
            if (m_socket != null)
            {
                Sink?.OnMediaStateChange(MediaState.Closing);
                m_socket.Close();
                m_thread.Join();
                m_socket = null;
                Sink?.OnMediaStateChange(MediaState.Closed);
            }
        }

        public void Send(Packet packet)
        {
            packet.RequestId = Interlocked.Increment(ref m_requestId);
            m_socket.Send(packet.Encode());
        }

        public bool SendSync(Packet packet, int waitTime)
        {
            lock (m_lock)
            {
                m_pending = packet;
                m_replied.Reset();
            }
            Send(packet);
            bool ret = m_replied.WaitOne(waitTime);
            lock (m_lock)
            {
                ret &= m_pending == null;
                m_pending = null;
            }
            return ret;
        }

        private void Receive(object state)
        {
            Socket socket = (Socket)state;
            byte[] buff = new byte[65536];
            while (true)
            {
                byte[] data;
                try
                {
                    data = buff.Take(socket.Receive(buff)).ToArray();
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ConnectionRefused)
                {
                    // The target refused: the waiting request ends without a reply.
                    m_replied.Set();
                    Sink?.OnError(ex.Message);
                    continue;
                }
                catch (Exception)
                {
                    return;
                }
                Packet reply;
                try
                {
                    reply = Packet.Parse(data);
                }
                catch (Exception)
                {
                    Sink?.OnError("Received data is not an SNMP message.");
                    continue;
                }
                // The event gets a packet of its own, so its items are not those of the waiting request.
                Sink?.OnReceived(IUnknown.AddRef(Packet.Parse(data)), socket.RemoteEndPoint.ToString());
                lock (m_lock)
                {
                    if (m_pending != null && m_pending.RequestId == reply.RequestId)
                    {
                        m_pending.Command = reply.Command;
                        m_pending.ErrorStatus = reply.ErrorStatus;
                        m_pending.ErrorIndex = reply.ErrorIndex;
                        m_pending.Items.Items = reply.Items.Items;
                        m_pending = null;
                        m_replied.Set();
                    }
                }
            }
        }

        public void Dispose()
        {
            Advise(IntPtr.Zero);
            Close();
        }
    }

    /// <summary>
    /// BER encoding of SNMP messages.
    /// </summary>
    internal static class Ber
    {
        public static byte[] Tlv(int tag, params byte[][] parts)
        {
            byte[] content = parts.SelectMany(it => it).ToArray();
            List<byte> b = new List<byte> { (byte)tag };
            int n = content.Length;
            if (n < 128)
            {
                b.Add((byte)n);
            }
            else
            {
                int k = n > 0xFFFF ? 3 : n > 0xFF ? 2 : 1;
                b.Add((byte)(0x80 | k));
                while (k-- > 0)
                {
                    b.Add((byte)(n >> (8 * k)));
                }
            }
            b.AddRange(content);
            return b.ToArray();
        }

        public static byte[] Int(int tag, BigInteger value)
        {
            return Tlv(tag, value.ToByteArray().Reverse().ToArray());
        }

        /// <summary>
        /// Reads a big-endian integer, two's complement unless unsigned.
        /// </summary>
        public static BigInteger Big(byte[] c, bool unsigned)
        {
            return new BigInteger(c.Reverse().Concat(new byte[] { (byte)(!unsigned && c.Length != 0 && c[0] >= 0x80 ? 0xFF : 0) }).ToArray());
        }

        public static byte[] Oid(string oid)
        {
            ulong[] arcs = oid.Trim('.').Split('.').Select(ulong.Parse).ToArray();
            List<byte> b = new List<byte>();
            for (int i = 1; i < arcs.Length; ++i)
            {
                ulong v = i == 1 ? arcs[0] * 40 + arcs[1] : arcs[i];
                int start = b.Count;
                b.Add((byte)(v & 0x7F));
                while ((v >>= 7) != 0)
                {
                    b.Insert(start, (byte)(0x80 | (v & 0x7F)));
                }
            }
            return b.ToArray();
        }

        public static string OidString(byte[] c)
        {
            List<ulong> arcs = new List<ulong>();
            ulong v = 0;
            foreach (byte it in c)
            {
                v = (v << 7) | (ulong)(it & 0x7F);
                if ((it & 0x80) == 0)
                {
                    if (arcs.Count == 0)
                    {
                        arcs.Add(Math.Min(v / 40, 2));
                        v -= arcs[0] * 40;
                    }
                    arcs.Add(v);
                    v = 0;
                }
            }
            return string.Join(".", arcs);
        }

        /// <summary>
        /// Encodes a value by its type; no value is sent as Null.
        /// </summary>
        public static byte[] Encode(int type, object data)
        {
            if (data == null)
            {
                return Tlv(5);
            }
            switch (type)
            {
                case 2:
                    return Int(2, Convert.ToInt32(data));
                case 65:
                case 66:
                case 67:
                case 71:
                    return Int(type, Convert.ToUInt32(data));
                case 70:
                    return Int(70, Convert.ToUInt64(data));
                case 6:
                    return Tlv(6, Oid(Convert.ToString(data)));
                case 64:
                    return Tlv(64, IPAddress.Parse(Convert.ToString(data)).GetAddressBytes());
                default:
                    return Tlv(type, data as byte[] ?? Encoding.ASCII.GetBytes(Convert.ToString(data)));
            }
        }

        /// <summary>
        /// Decodes a value by its tag; Null and the SNMPv2 exceptions give type Null and no value.
        /// </summary>
        public static object Decode(ref int type, byte[] c)
        {
            switch (type)
            {
                case 2:
                    return (int)Big(c, false);
                case 4:
                    return c.All(it => (it >= 0x20 && it < 0x7F) || it == '\t' || it == '\r' || it == '\n') ? (object)Encoding.ASCII.GetString(c) : c;
                case 6:
                    return OidString(c);
                case 64:
                    return string.Join(".", c);
                case 65:
                case 66:
                case 67:
                case 71:
                    return (uint)Big(c, true);
                case 70:
                    return (ulong)Big(c, true);
                case 5:
                case 0x80:
                case 0x81:
                case 0x82:
                    type = 5;
                    return null;
                default:
                    return c;
            }
        }

        /// <summary>
        /// Reads the signed integer at pos.
        /// </summary>
        public static int ReadInt(byte[] d, ref int pos)
        {
            byte[] c;
            Read(d, ref pos, out c);
            return (int)Big(c, false);
        }

        /// <summary>
        /// Reads one tag, length and content at pos; gives the tag.
        /// </summary>
        public static int Read(byte[] d, ref int pos, out byte[] content)
        {
            int tag = d[pos++];
            int len = d[pos++];
            if (len > 0x80)
            {
                int k = len & 0x7F;
                for (len = 0; k-- > 0;)
                {
                    len = (len << 8) | d[pos++];
                }
            }
            content = new byte[len];
            Array.Copy(d, pos, content, 0, len);
            pos += len;
            return tag;
        }
    }
}
