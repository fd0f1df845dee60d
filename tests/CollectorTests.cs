/*
 * Exercises the data collector against a live SNMP agent, building each collector through one
 * helper that points it at the agent and appends named targets before InitializeDefault lays out
 * its table. Column tests read the first table's column names, and polling tests call CollectData
 * and inspect the rows it returns. Failures are expected as exceptions whose message is either the
 * agent's error status name or a timeout text.
 */
using System;
using System.Data;
using System.Linq;
using Gurux.DataRefineryAddIn;
using IxneLia;
using Xunit;

public class CollectorTests
{
    /// <summary>
    /// Each target string is split at '=' into name and OID, so "Descr=1.3.6.1.2.1.1.1.0" gives the
    /// name Descr. The new targets go after those the collector already holds. InitializeDefault
    /// runs after Targets is set so that the table gets their columns.
    /// </summary>
    private static GXSNMPCollector Collector(int port, params string[] targets)
    {
        GXSNMPCollector collector = new GXSNMPCollector();
        collector.HostName = Agent.Host;
        collector.Port = port;
        collector.Targets = collector.Targets.Concat(targets.Select(it =>
        {
            GXSNMPTarget target = new GXSNMPTarget();
            target.Name = it.Split('=')[0];
            target.OID = it.Split('=')[1];
            return target;
        })).ToArray();
        collector.InitializeDefault();
        return collector;
    }

    private static string[] Columns(GXSNMPCollector collector)
    {
        return collector.Data.Tables[0].Columns.Cast<DataColumn>().Select(it => it.ColumnName).ToArray();
    }

    /// <summary>
    /// Uptime is passed although the collector already has a target of that name, and the test
    /// expects one column for it, not two. A fresh collector is also expected to default to
    /// localhost and port 161.
    /// </summary>
    [Fact]
    public void InitializeDefaultGivesOneColumnATargetName()
    {
        GXSNMPCollector collector = Collector(Agent.Port, "Uptime=1.3.6.1.2.1.1.3.0", "Descr=1.3.6.1.2.1.1.1.0");
        Assert.Equal(new[] { "TimeStamp", "Uptime", "Descr" }, Columns(collector));
        Assert.Equal("localhost:161", new GXSNMPCollector().HostName + ":" + new GXSNMPCollector().Port);
        Assert.Equal(ShownValues.Discrete, collector.DefaultValueType);
    }

    /// <summary>
    /// The first poll's result is dropped, yet the second call's table holds two rows, so each poll
    /// is expected to add a row to the same table. The uptime, which the agent sends as time ticks,
    /// is expected back as a TimeSpan.
    /// </summary>
    [Fact]
    public void CollectDataGivesARowAPoll()
    {
        GXSNMPCollector collector = Collector(Agent.Port, "Descr=1.3.6.1.2.1.1.1.0");
        collector.CollectData(false);
        DataTable table = collector.CollectData(false).Tables[0];
        Assert.Equal(2, table.Rows.Count);
        Assert.IsType<TimeSpan>(table.Rows[0]["Uptime"]);
        Assert.IsType<TimeSpan>(table.Rows[1]["Uptime"]);
        Assert.StartsWith("Linux", (string)table.Rows[1]["Descr"]);
        Assert.IsType<DateTime>(table.Rows[1]["TimeStamp"]);
    }

    /// <summary>
    /// Assigning Targets alone is not relied on to change the table. Updated brings the columns in
    /// line with the targets, adding Name after the default Uptime.
    /// </summary>
    [Fact]
    public void UpdatedAddsAColumnForANewTarget()
    {
        GXSNMPCollector collector = Collector(Agent.Port);
        GXSNMPTarget target = new GXSNMPTarget();
        target.Name = "Name";
        target.OID = "1.3.6.1.2.1.1.5.0";
        collector.Targets = collector.Targets.Concat(new[] { target }).ToArray();
        collector.Updated(collector);
        Assert.Equal(new[] { "TimeStamp", "Uptime", "Name" }, Columns(collector));
    }

    /// <summary>
    /// An unknown OID gives the agent's error status name as the message. A port where no agent
    /// answers gives the timeout text.
    /// </summary>
    [Fact]
    public void CollectDataThrowsTheAgentsErrorOrATimeout()
    {
        Assert.Equal("noSuchName", Assert.Throws<Exception>(() => Collector(Agent.Port, "X=1.3.6.1.2.1.1.99.0").CollectData(false)).Message);
        Assert.Equal("Timeout occurred.", Assert.Throws<Exception>(() => Collector(Agent.ClosedPort).CollectData(false)).Message);
    }
}
