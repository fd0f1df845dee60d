/*
 * Drives the collector as its host would: sets the target host and port from the arguments, adds a
 * target for each NAME=OID argument, then collects three times, one second apart, printing the
 * first table's column names and rows, tab-separated.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using IxneLia;

/// <summary>
/// Does the host's part for the collector: Collector HOST PORT [NAME=OID ...]
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("Usage: Collector HOST PORT [NAME=OID ...]");
            return 1;
        }
        GXSNMPCollector collector = new GXSNMPCollector();
        collector.HostName = args[0];
        collector.Port = int.Parse(args[1]);
        // Starts from the collector's existing targets, so the ones given here are added to them.
        List<GXSNMPTarget> targets = new List<GXSNMPTarget>(collector.Targets);
        foreach (string it in args.Skip(2))
        {
            GXSNMPTarget target = new GXSNMPTarget();
            // Splits at the first '=', so "a=b=c" gives name "a" and OID "b=c"; an argument
            // without '=' makes IndexOf -1 and Substring throws.
            target.Name = it.Substring(0, it.IndexOf('='));
            target.OID = it.Substring(it.IndexOf('=') + 1);
            targets.Add(target);
        }
        collector.Targets = targets.ToArray();
        collector.InitializeDefault();
        for (int pos = 0; pos != 3; ++pos)
        {
            // No pause before the first collection.
            if (pos != 0)
            {
                Thread.Sleep(1000);
            }
            DataTable table = collector.CollectData(false).Tables[0];
            Console.WriteLine(string.Join("\t", table.Columns.Cast<DataColumn>().Select(it => it.ColumnName)));
            foreach (DataRow row in table.Rows)
            {
                Console.WriteLine(string.Join("\t", row.ItemArray));
            }
        }
        return 0;
    }
}
