/*
 * Runs the SNMP component against a local agent; Agent holds the address, two ports and helpers
 * that open a session, build a packet of bare OIDs and send it synchronously. SnmpTests covers
 * each command, the agent's error reply, a refused port, the item collection used as a list, and
 * disposal, while EventTests covers the received, error and state events. Replies are read from
 * the packet that was sent, because a reply fills that packet in place. Where a test plays the
 * remote side itself, it binds a UdpClient to a loopback port chosen by the system and opens the
 * component on that port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Gurux.Common;
using Gurux.SNMP;
using Xunit;

/// <summary>
/// The snmpd that the README's test command starts; SNMP_PORT and SNMP_CLOSED_PORT move it.
/// </summary>
internal static class Agent
{
    public static readonly string Host = "127.0.0.1";
    /// <summary>
    /// Port must reach the agent. Environment variables override the defaults 16161 and 16162.
    /// </summary>
    public static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("SNMP_PORT") ?? "16161");
    /// <summary>
    /// Nothing may answer on ClosedPort, so the host refuses datagrams sent there, and the tests
    /// expect that refusal to end a wait early.
    /// </summary>
    public static readonly int ClosedPort = int.Parse(Environment.GetEnvironmentVariable("SNMP_CLOSED_PORT") ?? "16162");

    public static GXSNMP Open(int port)
    {
        GXSNMP snmp = new GXSNMP();
        snmp.HostName = Host;
        snmp.SNMPPort = port;
        snmp.Open();
        return snmp;
    }

    /// <summary>
    /// Each item gets only an OID; its type and value are left unset, as a read request needs.
    /// </summary>
    public static GXSNMPPacket Packet(SnmpCommand command, params string[] oids)
    {
        GXSNMPPacket packet = new GXSNMPPacket();
        packet.Command = command;
        foreach (string it in oids)
        {
            GXSNMPDataItem item = new GXSNMPDataItem();
            item.OID = it;
            packet.DataItems.Add(item);
        }
        return packet;
    }

    /// <summary>
    /// The assertion requires a reply within 5000 ms. The items returned are by then the reply's,
    /// and the using block closes the session before the caller inspects them.
    /// </summary>
    public static List<GXSNMPDataItem> Send(GXSNMPPacket packet)
    {
        using (GXSNMP snmp = Open(Port))
        {
            Assert.True(snmp.SendSync(packet, null, 5000));
            return packet.DataItems.ToList();
        }
    }
}

public class SnmpTests
{
    [Fact]
    public void GetGivesEachItemWithItsType()
    {
        // Two OIDs in one Get come back in the order asked, each with its own type. The first is
        // an octet string read as text; the second is time ticks read as an unsigned 32-bit
        // number.
        GXSNMPPacket packet = Agent.Packet(SnmpCommand.Get, "1.3.6.1.2.1.1.1.0", "1.3.6.1.2.1.1.3.0");
        List<GXSNMPDataItem> items = Agent.Send(packet);
        Assert.Equal(SnmpCommand.Response, packet.Command);
        Assert.Equal(new[] { "1.3.6.1.2.1.1.1.0", "1.3.6.1.2.1.1.3.0" }, items.Select(it => it.OID));
        Assert.Equal(SnmpType.OctetString, items[0].Type);
        Assert.StartsWith("Linux", (string)items[0].Data);
        Assert.Equal(SnmpType.TimeTicks, items[1].Type);
        Assert.IsType<uint>(items[1].Data);
    }

    [Fact]
    public void GetNextGivesTheNextObject()
    {
        // GetNext on ...1.1.0 gives the following object, ...1.2.0. Its value is itself an OID, so
        // it comes back as a dotted string.
        GXSNMPDataItem item = Agent.Send(Agent.Packet(SnmpCommand.GetNext, "1.3.6.1.2.1.1.1.0")).Single();
        Assert.Equal("1.3.6.1.2.1.1.2.0", item.OID);
        Assert.Equal(SnmpType.Identifier, item.Type);
        Assert.StartsWith("1.3.6.1.4.1.", (string)item.Data);
    }

    [Fact]
    public void SetIsReadBackByGet()
    {
        // A fresh Guid makes the value differ on each run, so a value left by an earlier run
        // cannot make the read-back pass. ErrorStatus 0 after the Set shows the agent accepted it.
        string contact = "tester " + Guid.NewGuid();
        GXSNMPPacket set = Agent.Packet(SnmpCommand.Set, "1.3.6.1.2.1.1.4.0");
        set.DataItems[0].Type = SnmpType.OctetString;
        set.DataItems[0].Data = contact;
        Agent.Send(set);
        Assert.Equal(0, set.ErrorStatus);
        Assert.Equal(contact, Agent.Send(Agent.Packet(SnmpCommand.Get, "1.3.6.1.2.1.1.4.0")).Single().Data);
    }

    [Fact]
    public void BulkGivesMaxRepetitionsItems()
    {
        GXSNMPPacket packet = Agent.Packet(SnmpCommand.Bulk, "1.3.6.1.2.1.1");
        // GetBulk needs SNMPv2c. In its PDU the error-status and error-index fields carry
        // non-repeaters and max-repetitions, so ErrorStatus 0 and ErrorIndex 3 ask for three
        // successors of 1.3.6.1.2.1.1, which gives its first three objects.
        packet.Version = SNMPVersion.Ver2;
        packet.ErrorIndex = 3;
        List<GXSNMPDataItem> items = Agent.Send(packet);
        Assert.Equal(new[] { "1.3.6.1.2.1.1.1.0", "1.3.6.1.2.1.1.2.0", "1.3.6.1.2.1.1.3.0" }, items.Select(it => it.OID));
    }

    [Fact]
    public void TrapGoesOutAndIsReadAsTheTrapPdu()
    {
        // The test plays the manager itself: the component sends the trap to it, and it echoes the
        // same bytes back, so the trap is checked both going out and being parsed on receipt.
        List<SnmpCommand> received = new List<SnmpCommand>();
        using (UdpClient manager = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        using (GXSNMP snmp = Agent.Open(((IPEndPoint)manager.Client.LocalEndPoint).Port))
        {
            snmp.OnReceived += (sender, packet, senderInfo) => received.Add(packet.Command);
            // No answer to a trap is awaited, so the wait is 1 ms and the result is not checked.
            snmp.SendSync(Agent.Packet(SnmpCommand.Trap, "1.3.6.1.2.1.1.3.0"), null, 1);
            IPEndPoint client = null;
            byte[] trap = manager.Receive(ref client);
            // 30 len, version 02 01 00, community 04 06 "public", then the PDU tag.
            Assert.Equal(0xA7, trap[13]);
            // The component's socket is connected to this endpoint, so the echoed datagram reaches
            // its receive path and raises OnReceived.
            manager.Send(trap, trap.Length, client);
            // Polls up to 50 times 100 ms, five seconds in all, because the event is raised on
            // another thread.
            for (int pos = 0; pos != 50 && received.Count == 0; ++pos)
            {
                System.Threading.Thread.Sleep(100);
            }
        }
        // Exactly one event is expected, the echoed trap.
        Assert.Equal(SnmpCommand.Trap, Assert.Single(received));
    }

    [Fact]
    public void UnknownObjectGivesTheAgentsError()
    {
        // The agent answers with an error reply, so the send itself succeeds. ErrorIndex 1 points
        // at the first and only item, and error status 2 reads as noSuchName.
        GXSNMPPacket packet = Agent.Packet(SnmpCommand.Get, "1.3.6.1.2.1.1.99.0");
        Agent.Send(packet);
        Assert.Equal(1, packet.ErrorIndex);
        Assert.Equal("noSuchName", packet.ErrorStatusAsString);
    }

    [Fact]
    public void NoAgentGivesFalseAtOnce()
    {
        using (GXSNMP snmp = Agent.Open(Agent.ClosedPort))
        {
            DateTime start = DateTime.Now;
            // The wait allows 30 s, but the test requires false within 10 s, so a refusal must end
            // the wait instead of letting it run out.
            Assert.False(snmp.SendSync(Agent.Packet(SnmpCommand.Get, "1.3.6.1.2.1.1.1.0"), null, 30000));
            Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(10));
        }
    }

    [Fact]
    public void CollectionIsAList()
    {
        // Trace: [1.1, 1.2]; Insert at 1 gives [1.1, 1.3, 1.2]; removing first gives [1.3, 1.2],
        // and a second Remove finds nothing. Then items[1] = first gives [1.3, 1.1], CopyTo at
        // offset 1 fills copy[1] and copy[2], and RemoveAt(0) leaves [1.1].
        GXSNMPDataItemCollection items = Agent.Packet(SnmpCommand.Get, "1.1", "1.2").DataItems;
        GXSNMPDataItem first = items[0], added = new GXSNMPDataItem();
        added.OID = "1.3";
        items.Insert(1, added);
        Assert.Equal(new[] { "1.1", "1.3", "1.2" }, items.Select(it => it.OID));
        Assert.Equal(1, items.IndexOf(added));
        Assert.True(items.Contains(first));
        Assert.True(items.Remove(first));
        Assert.False(items.Remove(first));
        items[1] = first;
        GXSNMPDataItem[] copy = new GXSNMPDataItem[3];
        items.CopyTo(copy, 1);
        Assert.Equal(new[] { "1.3", "1.1" }, copy.Skip(1).Select(it => it.OID));
        items.RemoveAt(0);
        Assert.Equal("1.1", items.Single().OID);
        items.Clear();
        Assert.Empty(items);
    }

    [Fact]
    public void GetOcxGivesTheEngineObjectUntilDisposed()
    {
        GXSNMP snmp = new GXSNMP();
        GXSNMPPacket packet = Agent.Packet(SnmpCommand.Get, "1.1");
        // The component, the packet, its collection and its first item each expose an engine
        // object. After Dispose, properties are expected to throw ObjectDisposedException rather
        // than reach a released object.
        foreach (IGXComponentHost it in new IGXComponentHost[] { snmp, packet, packet.DataItems, packet.DataItems[0] })
        {
            Assert.NotNull(it.GetOcx());
        }
        snmp.Dispose();
        packet.Dispose();
        Assert.Throws<ObjectDisposedException>(() => snmp.HostName);
        Assert.Throws<ObjectDisposedException>(() => packet.Command);
    }
}

public class EventTests
{
    [Fact]
    public void OnReceivedGivesEachMessageWithItsSender()
    {
        List<string> received = new List<string>();
        using (GXSNMP snmp = Agent.Open(Agent.Port))
        {
            // The handler is attached after Open. One event is expected, for the reply, carrying
            // the Response command, the OID asked for and the sender as host:port.
            snmp.OnReceived += (sender, packet, senderInfo) => received.Add(packet.Command + " " + packet.DataItems[0].OID + " " + senderInfo);
            Assert.True(snmp.SendSync(Agent.Packet(SnmpCommand.Get, "1.3.6.1.2.1.1.5.0"), null, 5000));
        }
        Assert.Equal(new[] { "Response 1.3.6.1.2.1.1.5.0 " + Agent.Host + ":" + Agent.Port }, received);
    }

    [Fact]
    public void OnErrorTellsOfARefusalOrAnUnreadableDatagram()
    {
        List<string> errors = new List<string>();
        using (GXSNMP snmp = Agent.Open(Agent.ClosedPort))
        {
            snmp.OnError += (sender, errorInfo) => errors.Add(errorInfo);
            // The refused port makes SendSync give false, and exactly one error whose text
            // mentions the refusal is expected.
            Assert.False(snmp.SendSync(Agent.Packet(SnmpCommand.Get, "1.3.6.1.2.1.1.1.0"), null, 5000));
        }
        Assert.Contains("refused", Assert.Single(errors));
        // A UdpClient plays the agent: it takes the request and answers with three bytes that are
        // not an SNMP message. The loop waits up to five seconds for a second error to follow the
        // first.
        using (UdpClient agent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        using (GXSNMP snmp = Agent.Open(((IPEndPoint)agent.Client.LocalEndPoint).Port))
        {
            snmp.OnError += (sender, errorInfo) => errors.Add(errorInfo);
            snmp.SendSync(Agent.Packet(SnmpCommand.Get, "1.3.6.1.2.1.1.1.0"), null, 1);
            IPEndPoint client = null;
            agent.Receive(ref client);
            agent.Send(new byte[] { 1, 2, 3 }, 3, client);
            for (int pos = 0; pos != 50 && errors.Count == 1; ++pos)
            {
                System.Threading.Thread.Sleep(100);
            }
        }
        Assert.Equal("Received data is not an SNMP message.", errors.Last());
    }

    [Fact]
    public void OnMediaStateChangeFollowsOpenAndClose()
    {
        List<MediaState> states = new List<MediaState>();
        using (GXSNMP snmp = new GXSNMP())
        {
            // No port is set. Opening a UDP session needs no answer from an agent, so Open and
            // Close give the four states in order.
            snmp.OnMediaStateChange += (sender, state) => states.Add(state);
            snmp.HostName = Agent.Host;
            snmp.Open();
            snmp.Close();
        }
        Assert.Equal(new[] { MediaState.Opening, MediaState.Open, MediaState.Closing, MediaState.Closed }, states.ToArray());
    }

    [Fact]
    public void NoHandlerIsCalledOnceTheLastIsRemoved()
    {
        int calls = 0;
        // Trace: after first is removed only second remains, so Opening and Open call it twice.
        // Once second is removed, Close calls nothing, giving 2.
        MediaStateChangeEventHandler first = (sender, state) => ++calls, second = (sender, state) => ++calls;
        using (GXSNMP snmp = new GXSNMP())
        {
            snmp.HostName = Agent.Host;
            snmp.OnMediaStateChange += first;
            snmp.OnMediaStateChange += second;
            snmp.OnMediaStateChange -= first;
            snmp.Open();
            snmp.OnMediaStateChange -= second;
            snmp.Close();
        }
        Assert.Equal(2, calls);
    }
}
