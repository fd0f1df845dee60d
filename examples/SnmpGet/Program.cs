/*
 * Sends one SNMP Get for the OIDs given after host and port, waits up to five seconds, and prints
 * each returned item's OID, type and value, or the error status and the index of the item it
 * names.
 */
using System;
using Gurux.SNMP;

/// <summary>
/// Sends one Get: SnmpGet HOST PORT OID [OID ...]
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("Usage: SnmpGet HOST PORT OID [OID ...]");
            return 1;
        }
        using (GXSNMP snmp = new GXSNMP())
        {
            snmp.HostName = args[0];
            snmp.SNMPPort = int.Parse(args[1]);
            snmp.Open();
            GXSNMPPacket packet = new GXSNMPPacket();
            packet.Command = SnmpCommand.Get;
            for (int pos = 2; pos != args.Length; ++pos)
            {
                GXSNMPDataItem item = new GXSNMPDataItem();
                item.OID = args[pos];
                packet.DataItems.Add(item);
            }
            bool replied = snmp.SendSync(packet, null, 5000);
            // The reply is read after Close because SendSync has already written it into the
            // packet's command, error and items.
            snmp.Close();
            if (!replied)
            {
                Console.WriteLine("No reply.");
                return 1;
            }
            // ErrorIndex counts items from 1, so 0 means no item is in error.
            if (packet.ErrorIndex != 0)
            {
                Console.WriteLine("Error: " + packet.ErrorStatusAsString + " at item " + packet.ErrorIndex);
                return 1;
            }
            foreach (GXSNMPDataItem it in packet.DataItems)
            {
                Console.WriteLine(it.OID + " " + it.Type + " " + it.Data);
            }
        }
        return 0;
    }
}
