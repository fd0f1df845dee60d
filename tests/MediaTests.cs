/*
 * Checks the SNMP media through its general media interface: settings that survive being passed
 * on, a synchronous request that returns its reply in the packet sent, state events in order, and
 * input checks. A second class places the component on design surfaces and checks the designer it
 * gets, and that a root other than a form is refused. Media builds each instance with only a host
 * and port, so each test starts from those two values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Gurux.Common;
using Gurux.SNMP;
using Xunit;

public class MediaTests
{
    private static IGXMedia2 Media(string host, int port)
    {
        GXSNMP snmp = new GXSNMP();
        snmp.HostName = host;
        snmp.SNMPPort = port;
        return snmp;
    }

    [Fact]
    public void SettingsGoRoundAsAString()
    {
        // The host has a space and angle brackets, so the text must survive whatever encoding the
        // settings use. It goes through three paths: a settings string, Copy, and SaveSettings
        // followed by LoadSettings under one key. Each path writes into a media built with an
        // empty host and port 0.
        IGXMedia2 media = Media("target <1>", 1161), copy = Media("", 0), loaded = Media("", 0), read = Media("", 0);
        read.SetSettings(media.GetSettings());
        copy.Copy(media);
        media.SaveSettings("Software\\GXSNMPTests", false);
        loaded.LoadSettings("Software\\GXSNMPTests", false);
        foreach (GXSNMP it in new[] { read, copy, loaded })
        {
            Assert.Equal("target <1>:1161", it.HostName + ":" + it.SNMPPort);
        }
    }

    [Fact]
    public void SendSyncHandsBackTheReply()
    {
        IGXMedia2 media = Media(Agent.Host, Agent.Port);
        // The handler is attached before OpenMedia so that Opening is recorded too.
        List<MediaState> states = new List<MediaState>();
        ((GXSNMP)media).OnMediaStateChange += (sender, state) => states.Add(state);
        GXSNMPPacket packet = Agent.Packet(SnmpCommand.Get, "1.3.6.1.2.1.1.1.0");
        object reply = null;
        media.OpenMedia();
        // Apart from the packet and the 5000 ms wait, the arguments are defaults or null. The
        // reply is expected to be the very packet sent, filled in place, so reply, GetReplyData
        // and the packet's first item all show the agent's answer.
        Assert.True(media.SendSync(packet, default(VariantType), null, null, 0, 5000, false, default(VariantType), ref reply));
        media.Close();
        Assert.Same(packet, reply);
        Assert.Same(packet, media.GetReplyData(default(VariantType)));
        Assert.StartsWith("Linux", (string)packet.DataItems[0].Data);
        Assert.Equal(new[] { MediaState.Opening, MediaState.Open, MediaState.Closing, MediaState.Closed }, states.ToArray());
    }

    [Fact]
    public void ValidateGivesAMessageAFailedCheck()
    {
        // Validate gives one message per check, empty when the check passes. A host with port 161
        // passes every check, and an empty host with port 0 fails every one. Port 65536, one past
        // the largest UDP port, fails the entry at index 1, so that entry holds the port check.
        Assert.All((string[])Media(Agent.Host, 161).Validate(), it => Assert.Empty(it));
        Assert.All((string[])Media("", 0).Validate(), it => Assert.NotEmpty(it));
        Assert.NotEmpty(((string[])Media(Agent.Host, 65536).Validate())[1]);
    }
}

public class DesignerTests
{
    [Fact]
    public void ComponentOnAFormGetsTheThreeVerbs()
    {
        using (DesignSurface surface = new DesignSurface(typeof(Form)))
        {
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            // On a Form root the component is expected to get a designer named GXDesigner that
            // offers exactly these three verbs, in this order.
            ComponentDesigner designer = (ComponentDesigner)host.GetDesigner(host.CreateComponent(typeof(GXSNMP)));
            Assert.Equal("GXDesigner", designer.GetType().Name);
            Assert.Equal(new[] { "About...", "Properties...", "Check for updates..." }, designer.Verbs.Cast<DesignerVerb>().Select(it => it.Text).ToArray());
        }
    }

    [Fact]
    public void RootThatIsNotAFormIsRefused()
    {
        using (DesignSurface surface = new DesignSurface(typeof(UserControl)))
        {
            IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
            // With a UserControl as root, creating the component is expected to throw.
            Assert.ThrowsAny<Exception>(() => host.CreateComponent(typeof(GXSNMP)));
        }
    }
}
